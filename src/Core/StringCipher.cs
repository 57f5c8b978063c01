using System;
using System.Security.Cryptography;
using System.Text;

namespace BELLERA.BRIRITRO.TaskFlow.Core
{
    /// <summary>
    /// Encrypts the secure application properties and the configuration file. The key and IV are
    /// derived from Constant.SALT, so the same text always gives the same output; secure
    /// properties are looked up by their encrypted key.
    /// </summary>
    public static class StringCipher
    {
        private const int Iterations = 1000;
        private static readonly byte[] _keyAndIv = Rfc2898DeriveBytes.Pbkdf2(Constant.SALT,
            Encoding.UTF8.GetBytes(Constant.PACKAGE_NAME), Iterations, HashAlgorithmName.SHA256, 48);

        /// <summary>
        /// Encrypts the text to Base64; null or empty text comes back unchanged.
        /// </summary>
        public static string Encrypt(string plainText)
        {
            if (string.IsNullOrEmpty(plainText)) return plainText;
            using (Aes aes = CreateAes())
            using (ICryptoTransform encryptor = aes.CreateEncryptor())
            {
                byte[] plainBytes = Encoding.UTF8.GetBytes(plainText);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(plainBytes, 0, plainBytes.Length));
            }
        }

        /// <summary>
        /// Decrypts text made by Encrypt; null or empty text comes back unchanged.
        /// </summary>
        public static string Decrypt(string cipherText)
        {
            if (string.IsNullOrEmpty(cipherText)) return cipherText;
            using (Aes aes = CreateAes())
            using (ICryptoTransform decryptor = aes.CreateDecryptor())
            {
                byte[] cipherBytes = Convert.FromBase64String(cipherText);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipherBytes, 0, cipherBytes.Length));
            }
        }

        private static Aes CreateAes()
        {
            Aes aes = Aes.Create();
            aes.Key = _keyAndIv.AsSpan(0, 32).ToArray();
            aes.IV = _keyAndIv.AsSpan(32, 16).ToArray();
            return aes;
        }
    }
}
