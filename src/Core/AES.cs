/*
 * Keeps one app-wide AES key in the application properties and uses it to turn strings into a
 * "cipher;iv" text form and back. CreateKey must run before Encrypt or Decrypt, because both read
 * the key from the AES_KEY property, and an empty key cannot be assigned to Aes.Key. Each Encrypt
 * call lets its own Aes instance supply a random IV and appends that IV in Base64 after the
 * ciphertext. Decrypt splits on the first ';' to recover both halves. The private helpers do the
 * stream work with the key and IV passed in.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace BELLERA.BRIRITRO.TaskFlow.Core
{
    internal class AES
    {
        public static void CreateKey(int keyBytes = 32)
        {
            // An existing key is kept, so repeated calls never replace it and values encrypted
            // earlier stay readable.
            if (Properties.KeyExistInApplicationProperty(Constant.AES_KEY))
                return;
            var keyData = new byte[keyBytes];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(keyData);
            }
            // Each byte is cut to 7 bits so that it is a valid ASCII code. ASCII encoding turns
            // values above 0x7F into '?', so without this Encoding.ASCII.GetBytes in Encrypt and
            // Decrypt would not give back the same bytes. With the default 32 bytes, the stored
            // string yields a 32-byte AES-256 key.
            for (int i = 0; i < keyData.Length; i++)
                keyData[i] &= 0x7F;
            var strKey = Encoding.ASCII.GetString(keyData);
            Properties.SetApplicationProperty(Constant.AES_KEY, strKey);
        }
        public static string Encrypt(string clearValue)
        {
            // Null or empty input returns an empty string instead of reaching the helper, which
            // rejects empty text.
            if (string.IsNullOrEmpty(clearValue)) return string.Empty;
            using (var aesAlgorithm = Aes.Create())
            {
                var AESKey = System.Convert.ToString(Properties.GetApplicationProperty(Constant.AES_KEY));
                byte[] key = Encoding.ASCII.GetBytes(AESKey);

                aesAlgorithm.Key = key;
                // The IV is never set here, so it is the random one Aes.Create generated; it must
                // travel with the ciphertext for Decrypt to work.
                byte[] encrypted = AesEncryptStringToBytes(clearValue, aesAlgorithm.Key, aesAlgorithm.IV);

                // The output is Base64(ciphertext) + ";" + Base64(IV). ';' is not in the Base64
                // alphabet, so Decrypt can split on it.
                return System.Convert.ToBase64String(encrypted) + ";" + System.Convert.ToBase64String(aesAlgorithm.IV);

            }



        }
        public static string Decrypt(string encryptedValue)
        {
            string aesIVString = encryptedValue.Substring(encryptedValue.IndexOf(';') + 1, encryptedValue.Length - encryptedValue.IndexOf(';') - 1);
            if (encryptedValue.IndexOf(';') == -1)


                return null;
            // Keeps only the ciphertext part in front of the first ';'.
            encryptedValue = encryptedValue.Substring(0, encryptedValue.IndexOf(';'));

            var AESKey = System.Convert.ToString(Properties.GetApplicationProperty(Constant.AES_KEY));

            // The key string must be the same one Encrypt used, since its ASCII bytes are the AES
            // key itself.
            byte[] key = Encoding.ASCII.GetBytes(AESKey);
            return AesDecryptStringFromBytes(System.Convert.FromBase64String(encryptedValue), key
                , System.Convert.FromBase64String(aesIVString));

        }

        /// <summary>
        /// Writes the text through a CryptoStream into a memory buffer, using the default mode and
        /// padding of Aes and StreamWriter's default UTF-8 encoding. The buffer is read only after
        /// the writer and CryptoStream are disposed, because disposing flushes the final padded
        /// block.
        /// </summary>
        static byte[] AesEncryptStringToBytes(string plainText, byte[] key, byte[] iv)
        {
            if (plainText == null || plainText.Length <= 0)
                throw new System.ArgumentNullException("plainText");
            if (key == null || key.Length == 0)
                throw new System.ArgumentNullException("key");
            if (iv == null || iv.Length == 0)
                throw new System.ArgumentNullException("iv");
            byte[] encrypted;

            using (Aes aesAlg = Aes.Create())
            {
                aesAlg.Key = key;
                aesAlg.IV = iv;
                using (MemoryStream ms = new MemoryStream())
                {
                    using (ICryptoTransform encryptor = aesAlg.CreateEncryptor())
                    {
                        using (CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                        {
                            using (StreamWriter sw = new StreamWriter(cs))
                            {
                                sw.Write(plainText);
                            }
                        }
                    }

                    // ToArray still returns the bytes even though disposing the CryptoStream has
                    // already closed the MemoryStream.
                    encrypted = ms.ToArray();
                }
            }
            return encrypted;
        }

        /// <summary>
        /// Reverses AesEncryptStringToBytes. Key, IV and the Aes defaults must match the encrypting
        /// side, or reading throws on bad padding or returns garbled text.
        /// </summary>
        static string AesDecryptStringFromBytes(byte[] cipherText, byte[] key, byte[] iv)
        {
            if (cipherText == null || cipherText.Length == 0)
                throw new System.ArgumentNullException("cipherText");
            if (key == null || key.Length == 0)
                throw new System.ArgumentNullException("key");
            if (iv == null || iv.Length == 0)
                throw new System.ArgumentNullException("iv");

            string plaintext = null;

            using (Aes aesAlg = Aes.Create())
            {
                aesAlg.Key = key;
                aesAlg.IV = iv;

                using (MemoryStream msDecrypt = new MemoryStream(cipherText))
                {
                    using (ICryptoTransform decryptor = aesAlg.CreateDecryptor())
                    {

                        using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                        {
                            using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                            {

                                plaintext = srDecrypt.ReadToEnd();
                            }
                        }
                    }
                }

            }

            return plaintext;

        }

    }
}
