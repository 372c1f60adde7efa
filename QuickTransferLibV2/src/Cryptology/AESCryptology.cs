/*
 * Turns a string into Base64 AES ciphertext and back, with the key and IV both derived from the
 * caller's password by PBKDF2 and a fixed salt. Encrypt and Decrypt repeat the same derivation in
 * the same order, which is what lets one read the other's output under the same password.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using QuickTransferLibV2.Logs;

namespace QuickTransferLibV2.Cryptology
{
    public class AESCryptology
    {
        private const string SaltKey = "EncryptionSalt";
        private static string Salt = "{872B8446-4191-4897-9049-780BE6D71EDF}";

        public static string Encrypt(string data, string password)
        {
            var dataBytes = Encoding.UTF8.GetBytes(data);
            var saltBytes = Encoding.UTF8.GetBytes(Salt);

            using (var cryptoProvider = new AesManaged())
            {
                var pdb = new Rfc2898DeriveBytes(password, saltBytes);
                // For AES these maxima are a 128-bit block and a 256-bit key, so 32 key bytes and
                // 16 IV bytes are taken below.
                cryptoProvider.BlockSize = cryptoProvider.LegalBlockSizes[0].MaxSize;
                cryptoProvider.KeySize = cryptoProvider.LegalKeySizes[0].MaxSize;
                cryptoProvider.Key = pdb.GetBytes(cryptoProvider.KeySize / 8);
                // GetBytes continues one derived stream, so the IV is the 16 bytes after the key;
                // Decrypt must take them in this same order.
                cryptoProvider.IV = pdb.GetBytes(cryptoProvider.BlockSize / 8);

                var transform = cryptoProvider.CreateEncryptor();

                using (var memoryStream = new System.IO.MemoryStream())
                {
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write))
                    {
                        cryptoStream.Write(dataBytes, 0, dataBytes.Length);
                        cryptoStream.Flush();
                        // Close writes the final padded block, so ToArray must follow it; with the
                        // default PKCS7 padding a 5-byte input becomes 16 bytes, or 24 Base64
                        // characters.
                        cryptoStream.Close();

                        byte[] temp = memoryStream.ToArray();
                        string transString = Convert.ToBase64String(temp);
                        return transString;

                    }
                }
            }
        }

        public static string Decrypt(string data, string password)
        {
            // Input that is not Base64 throws FormatException here.
            var dataBytes = Convert.FromBase64String(data);
            var saltBytes = Encoding.UTF8.GetBytes(Salt);

            using (var cryptoProvider = new AesManaged())
            {
                var pdb = new Rfc2898DeriveBytes(password, saltBytes);
                cryptoProvider.BlockSize = cryptoProvider.LegalBlockSizes[0].MaxSize;
                cryptoProvider.KeySize = cryptoProvider.LegalKeySizes[0].MaxSize;
                cryptoProvider.Key = pdb.GetBytes(cryptoProvider.KeySize / 8);
                cryptoProvider.IV = pdb.GetBytes(cryptoProvider.BlockSize / 8);

                var transform = cryptoProvider.CreateDecryptor();

                using (var memoryStream = new System.IO.MemoryStream())
                {
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write))
                    {
                        cryptoStream.Write(dataBytes, 0, dataBytes.Length);
                        cryptoStream.Flush();
                        // Close processes the last block and removes its padding, so the plaintext
                        // is complete only afterwards.
                        cryptoStream.Close();

                        byte[] temp = memoryStream.ToArray();
                        string transString = Encoding.UTF8.GetString(temp, 0, temp.Length);
                        return transString;
                    }
                }
            }
        }
    }
}
