/*
 * Encrypts a string into AES bytes and decrypts bytes back into a string with a key and IV the
 * caller supplies, using the AesManaged defaults of CBC mode and PKCS7 padding. The key must be
 * 16, 24 or 32 bytes and the IV 16 bytes. Decrypt needs the same pair that Encrypt used.
 */
using System.IO;
using System.Security.Cryptography;

using EFT_Proj.DAL.EFTModel;

namespace EFT_Proj.Utilities
{
    public class AESEncrypter
    {
        public static byte[] Encrypt(string plainText, byte[] Key, byte[] IV) {
            byte[] encrypted;
            using (AesManaged aesAlg = new AesManaged()) {
                ICryptoTransform encryptor = aesAlg.CreateEncryptor(Key, IV);

                using (MemoryStream msEncrypt = new MemoryStream()) {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write)) {
                        using (StreamWriter swEncrypt = new StreamWriter(csEncrypt)) {
                            // The text is written as UTF-8 and padded up to whole 16-byte blocks,
                            // so five ASCII characters become 16 bytes of ciphertext.
                            swEncrypt.Write(plainText);
                        }
                        // This read comes after the writer's using block, whose disposal closes
                        // the crypto stream and writes the final padded block; reading any earlier
                        // would leave that block out.
                        encrypted = msEncrypt.ToArray();
                    }
                }
            }

            return encrypted;
        }
        public static string  Decrypt(byte[] cipherText, byte[] Key, byte[] IV) {
            string plaintext = null;

            // Create an AesManaged object
            // with the specified key and IV.
            using (AesManaged aesAlg = new AesManaged()) {

                ICryptoTransform decryptor = aesAlg.CreateDecryptor(Key, IV);

                // Create the streams used for decryption.
                using (MemoryStream msDecrypt =
                    new MemoryStream(cipherText)) {
                    using (CryptoStream csDecrypt =
                        new CryptoStream(msDecrypt, decryptor,
                        CryptoStreamMode.Read)) {
                        using (StreamReader srDecrypt =
                            new StreamReader(csDecrypt)) {
                            // Read the decrypted bytes from the decrypting stream
                            // and place them in a string.
                            plaintext = srDecrypt.ReadToEnd();
                        }
                    }
                }

            }

            return plaintext;

        }
    }
}
