/*
 * Provides AES-CBC string encryption and salted SHA-1 hashing. Key and IV must both be set before
 * EncryptString or DecryptString, which turn UTF-8 text into ciphertext written as three-digit
 * decimal bytes and back. SHA1 puts its Salt in front of the text's UTF-8 bytes and returns the
 * hash in Base64.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace CryptoServices
{
    public class AES
    {
        private byte[] _key = null;
        private byte[] _iv = null;

        public byte[] Key { set { _key = value; } }
        public string IV { set { _iv = StringToByteArray(value); } }

        /// <summary>
        /// 32 bytes make an AES-256 key, and the 16-byte vector below matches the AES block size
        /// that EncryptCbc requires for its IV.
        /// </summary>
        public byte[] GenerateEncryptionKey()
        {
            return RandomNumberGenerator.GetBytes(32);
        }
        public byte[] GenerateEncryptionVector()
        {
            return RandomNumberGenerator.GetBytes(16);
        }
        public string EncryptString(string text)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = _key;
                return ByteArrayToString(aes.EncryptCbc(Encoding.UTF8.GetBytes(text), _iv));
            }
        }
        public string DecryptString(string text)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = _key;
                return Encoding.UTF8.GetString(aes.DecryptCbc(StringToByteArray(text), _iv));
            }
        }
        // each byte as three decimal digits, as in CyleBex.Utils
        public string ByteArrayToString(byte[] byteArr)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < byteArr.Length; i++)
            {
                sb.Append(byteArr[i].ToString("D3"));
            }
            return sb.ToString();
        }
        /// <summary>
        /// Reads str.Length / 3 bytes, so trailing digits are dropped: "0070421" gives {7, 42}. A
        /// group above 255 makes byte.Parse throw.
        /// </summary>
        private byte[] StringToByteArray(string str)
        {
            byte[] byteArr = new byte[str.Length / 3];
            for (int i = 0; i < byteArr.Length; i++)
            {
                byteArr[i] = byte.Parse(str.Substring(i * 3, 3));
            }
            return byteArr;
        }
    }

    public class SHA1
    {
        private byte[] _salt = null;

        public byte[] Salt { get { return _salt; } set { _salt = value; } }

        /// <summary>
        /// Returns the salt without storing it, so the caller must assign it to Salt before
        /// hashing.
        /// </summary>
        public byte[] newSalt()
        {
            return RandomNumberGenerator.GetBytes(4);
        }
        public string GenerateSHA1Hash(string text)
        {
            byte[] textBytes = Encoding.UTF8.GetBytes(text);
            byte[] salted = new byte[_salt.Length + textBytes.Length];
            _salt.CopyTo(salted, 0);
            textBytes.CopyTo(salted, _salt.Length);
            // Fully qualified because this class's own name hides the library SHA1. The 20 hash
            // bytes become 28 Base64 characters.
            return Convert.ToBase64String(System.Security.Cryptography.SHA1.HashData(salted));
        }
    }
}
