using System;
using System.IO;
using System.Security.Cryptography;

namespace pvkstore
{
    /// <summary>
    ///  The master key of the private key store: 32 random bytes (AES-256), made once
    ///  and kept in the key file pvkstore/mkey under the user's application data folder.
    /// </summary>
    public class mkey
    {
        private byte[] _key = null;

        public mkey()
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), "pvkstore");
            string file = Path.Combine(folder, "mkey");
            if (!File.Exists(file))
            {
                Directory.CreateDirectory(folder);
                File.WriteAllBytes(file, RandomNumberGenerator.GetBytes(32));
            }
            _key = File.ReadAllBytes(file);
        }

        public byte[] Key { get { return _key; } }
    }
}
