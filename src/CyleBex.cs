/*
 * Encrypts and decrypts text with AES and holds the settings for sending mail. AppCredentials is a
 * plain holder for those mail settings and a key. Utils keeps three pieces of state between calls:
 * the text set through Payload, an optional key in pskey, and the result read from Output. Callers
 * set Payload, may set pskey, then call Encrypt or Decrypt and read Output. CryptoOperation does
 * the work for both calls, and the public helpers convert between Base64, UTF-8 and three-digit
 * decimal byte strings.
 */
using System;
using System.Text;
using pvkstore;

namespace CyleBex
{
    public class AppCredentials
    {
        private string _server;       
        private string _smtpusername;
        private string _smtppassword;
        private string _displayname;
        private string _fromaddress;
        private byte[] _pskey;

        public string Server { get => _server; set => _server = value; }      
        public string SMTPUsername { get => _smtpusername; set => _smtpusername = value; }
        public string SMTPPassword { get => _smtppassword; set => _smtppassword = value; }
        public string DisplayName { get => _displayname; set => _displayname = value; }
        public string FromAddress { get => _fromaddress; set => _fromaddress = value; }
        public byte[] PSKey { get => _pskey; set => _pskey = value; }
        
        /// <summary>
        /// Server, SMTPUsername and SMTPPassword start as empty strings, while DisplayName,
        /// FromAddress and PSKey stay null until set.
        /// </summary>
        public AppCredentials()
        {
            _server = string.Empty;          
            _smtpusername = string.Empty;
            _smtppassword = string.Empty;
        }
    }

    /// <summary>
    /// The instance keeps its payload and key between calls, so one Utils object can encrypt a
    /// value and later decrypt it if the same pskey is set.
    /// </summary>
    public class Utils
    {
        private byte[] _masterKey = null; // cannot store cryptographic secrets in a string
        private string _payload = null;  // the user input
        private string _output = null;
        private mkey _mk = null;
        private byte[] _pskey = null; 

        public Utils()
        {
            _mk = new mkey();
            _masterKey = _mk.Key; // can only use the master key privately
            _pskey = null;
        }

        /// <summary>
        /// When this is null, Encrypt and Decrypt use the Key of a new mkey instance; a key from
        /// GeneratePSKey can be assigned here instead.
        /// </summary>
        public byte[] pskey { get { return _pskey; } set { _pskey = value; } }

        public string Output
        {
            get
            {
                return _output;
            }
        }
        public string Payload
        {
            set
            {
                _payload = value;
            }
        }

        ///<summary>
        ///  The deal with cyptographic masterkey is that the client cannot 
        ///  call it directly; it is not a parameter passed in to an object. So
        ///  the options for use are to use the default encrypt condition, or handle
        ///  the encryption on the client side.
        /// </summary>
        public void Encrypt()
        {
            _output = null; // no result of an earlier call stands for this one
            // With a null or empty payload Output stays null, so callers must check for null
            // before using it.
            if (string.IsNullOrEmpty(_payload)) return;

            if (_pskey == null) //default to the masterkey
            {
                CryptoOperation("encrypt", _payload, null);
            }
            else
            {
                CryptoOperation("encrypt", _payload, _pskey);
            }
        }
        public void Decrypt()
        {
            _output = null;
            if (string.IsNullOrEmpty(_payload)) return;
            if (_pskey == null) //default to the masterkey
            {
                CryptoOperation("decrypt", _payload, null);
            }
            else
            {
                CryptoOperation("decrypt", _payload, _pskey);
            }
        }
        /// <summary>
        /// The operation is chosen by string, and Output is overwritten at the end of every call;
        /// an unknown operation prints a message and leaves Output as an empty string.
        /// </summary>
        private void CryptoOperation(string strOp, string payload, byte[] encryptionKey = null)
        {
            string strEV = string.Empty;    // encryption vector
            string strRawText = payload;            // input string
            string strCipherText = string.Empty;    // cipher text
            string strOutput = string.Empty;
            mkey mks = new mkey();
                                     
            switch (strOp)
            {
                case "encrypt":
                    CryptoServices.AES aesenc = new CryptoServices.AES();   
                    byte[] encvector = aesenc.GenerateEncryptionVector();
                    if(encryptionKey == null)
                    {
                        aesenc.Key = mks.Key;
                    }
                    else
                    {
                        aesenc.Key = encryptionKey;
                    }
                   
                    // The random vector becomes the IV as a string, and the same string is placed
                    // in front of the ciphertext so that decryption can recover it.
                    strEV = aesenc.ByteArrayToString(encvector);
                    aesenc.IV = strEV;
                    // Output is Base64 over the UTF-8 bytes of the vector string followed by the
                    // encrypted string, so the result is one self-contained value.
                    strOutput = Base64Encode(strEV + aesenc.EncryptString(strRawText));
                    
                    aesenc = null;
                    break;
                case "decrypt":
                    CryptoServices.AES aesdec = new CryptoServices.AES();
                    if(encryptionKey == null)
                    {
                        aesdec.Key= mks.Key;
                    }
                    else
                    {
                        aesdec.Key = encryptionKey;
                    }

                    // This undoes the Base64 wrapper from encryption, treats the first 48
                    // characters as the vector string and the rest as ciphertext; input shorter
                    // than 48 characters after decoding makes Substring throw.
                    strRawText = Base64Decode(strRawText);
                    strEV = strRawText.Substring(0, 48);
                    strCipherText = strRawText.Substring(48, strRawText.Length - 48);
                    aesdec.IV = strEV;

                    strOutput = aesdec.DecryptString(strCipherText);
                    break;
                case "hash":
                    CryptoServices.SHA1 sha1 = new CryptoServices.SHA1();
                    sha1.Salt = sha1.newSalt();
                    string h = sha1.GenerateSHA1Hash(strRawText);
                    // The stored form is the first six Base64 characters of the new salt followed
                    // by the hash, so the salt can be read back from the front of the value.
                    strOutput = Convert.ToBase64String(sha1.Salt).Substring(0,6) + h;
                    break;
                case "checkhash":
                    byte[]bhash = Convert.FromBase64String(strCipherText.Substring(6));
                    byte[] bsalt = Convert.FromBase64String(strCipherText.Substring(0, 6)+ "==");

                    CryptoServices.SHA1 sha1check = new CryptoServices.SHA1();
                    sha1check.Salt = bsalt;
                    bool comparehash = (sha1check.GenerateSHA1Hash(strRawText) == strCipherText.Substring(6));

                    strOutput = "Hashed Value:\n " + strCipherText.Substring(6);
                    break;
                default:
                    Console.WriteLine("No operation specified.");
                    break;

            }
            _output = strOutput;
        }
        /// <summary>
        /// Each call makes a new random key, which is not stored; assign it to pskey and keep it,
        /// or the encrypted output cannot be decrypted later.
        /// </summary>
        public byte[] GeneratePSKey()
        {
            return new CryptoServices.AES().GenerateEncryptionKey();
            
        }
        public string Base64Encode(string plainText)
        {
            return Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(plainText));
        }
        public string Base64Decode(string base64EncodedData)
        {
            var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData);
            return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
        }
        /// <summary>
        /// Each byte becomes exactly three decimal digits, padded with zeros, so {7, 42, 255} gives
        /// "007042255" and the length is always three times the byte count.
        /// </summary>
        public string ByteArrayToString(byte[] byteArr)
        {
            byte oneByte;
            string retString = "";
            for (int i = 0; i <= byteArr.GetUpperBound(0); i++)
            {
                oneByte = (byte)byteArr.GetValue(i);
                if (oneByte < 10)
                {
                    retString += "00" + oneByte.ToString();
                }
                else
                {
                    if (oneByte < 100)
                    {
                        retString += "0" + oneByte.ToString();
                    }
                    else
                    {
                        retString += oneByte.ToString();
                    }
                }
            }
            return retString;
        }
        /// <summary>
        /// This is the reverse of ByteArrayToString, so "007042255" gives {7, 42, 255}; an empty
        /// string throws instead of returning an empty array.
        /// </summary>
        public byte[] StringToByteArray(string str)
        {
            if (str.Length == 0)
                throw new Exception("Invalid string value in StrToByteArray");

            byte val;
            byte[] byteArr = new byte[str.Length / 3];
            int i = 0;
            int j = 0;
            do
            {
                // byte.Parse throws on a group such as "256" or a group that is not a number,
                // because each three-character group must fit in 0 to 255.
                val = byte.Parse(str.Substring(i, 3));
                byteArr[j++] = val;
                i += 3;
            }
            while (i < str.Length);
            return byteArr;
        }
    }
}
