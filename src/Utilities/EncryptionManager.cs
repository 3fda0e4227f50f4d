using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace EFT_Proj.Utilities
{
    public class EncryptionManager
    {
        /// <summary>
        /// Uses the default PKCS7 padding, so the output is the input rounded up to the next 16
        /// bytes: 10 bytes give 16, and 16 bytes give 32. keySize 256 yields a 32-byte key. The IV
        /// must be 16 ASCII bytes to match the 128-bit block.
        /// </summary>
        static byte[] Encrypt(byte[] plainText, string passPhrase, string saltValue, string hashAlgorithm, int passwordIterations, string initVector, int keySize)
        {
            // Convert strings defining encryption key characteristics into byte
            // arrays. Let us assume that strings only contain ASCII values.
            // If strings include Unicode characters, use Unicode, UTF7, or UTF8
            // encoding.
            byte[] initVectorBytes = System.Text.Encoding.ASCII.GetBytes(initVector);
            // Decrypt must use the same salt, passphrase, algorithm and iteration count, or
            // PasswordDeriveBytes yields a different key.
            byte[] saltValueBytes = System.Text.Encoding.ASCII.GetBytes(saltValue);

            // Convert our plaintext into a byte array.
            // Let us assume that plaintext contains UTF8-encoded characters.
            byte[] plainTextBytes = plainText;

            // First, we must create a password, from which the key will be derived.
            // This password will be generated from the specified passphrase and 
            // salt value. The password will be created using the specified hash 
            // algorithm. Password creation can be done in several iterations.
            PasswordDeriveBytes password = new PasswordDeriveBytes(passPhrase, saltValueBytes, hashAlgorithm, passwordIterations);

            // Use the password to generate pseudo-random bytes for the encryption
            // key. Specify the size of the key in bytes (instead of bits).
            byte[] keyBytes = password.GetBytes(keySize / 8);

            // Create uninitialized Rijndael encryption object.
            RijndaelManaged symmetricKey = new RijndaelManaged();

            // It is reasonable to set encryption mode to Cipher Block Chaining
            // (CBC). Use default options for other symmetric key parameters.
            symmetricKey.Mode = CipherMode.CBC;

            // Generate encryptor from the existing key bytes and initialization 
            // vector. Key size will be defined based on the number of the key 
            // bytes.
            ICryptoTransform encryptor = symmetricKey.CreateEncryptor(keyBytes,
                                                             initVectorBytes);

            // Define memory stream which will be used to hold encrypted data.
            MemoryStream memoryStream = new MemoryStream();

            // Define cryptographic stream (always use Write mode for encryption).
            CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor,
                                                         CryptoStreamMode.Write);
            // Start encrypting.
            cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);

            // Finish encrypting.
            cryptoStream.FlushFinalBlock();

            // Read only after FlushFinalBlock, which writes the final padded block.
            byte[] cipherText = memoryStream.ToArray();

            // Close both streams.
            memoryStream.Close();
            cryptoStream.Close();

            // Return encrypted bytes.
            return cipherText;
        }
        protected static byte[] Decrypt(byte[] cipherText,string passPhrase, string saltValue, string hashAlgorithm, int passwordIterations, string initVector, int keySize)
        {
            // Convert strings into byte arrays.
            // Let us assume that strings only contain ASCII codes.
            // If strings include Unicode characters, use Unicode, UTF7, or UTF8 
            // encoding.
            byte[] initVectorBytes = System.Text.Encoding.ASCII.GetBytes(initVector);
            byte[] saltValueBytes = System.Text.Encoding.ASCII.GetBytes(saltValue);

            // Convert our ciphertext into a byte array.
            byte[] cipherTextBytes = cipherText;

            // First, we must create a password, from which the key will be 
            // derived. This password will be generated from the specified 
            // passphrase and salt value. The password will be created using
            // the specified hash algorithm. Password creation can be done in
            // several iterations.
            PasswordDeriveBytes password = new PasswordDeriveBytes(passPhrase, saltValueBytes, hashAlgorithm, passwordIterations);

            // Use the password to generate pseudo-random bytes for the encryption
            // key. Specify the size of the key in bytes (instead of bits).
            byte[] keyBytes = password.GetBytes(keySize / 8);

            // Create uninitialized Rijndael encryption object.
            RijndaelManaged symmetricKey = new RijndaelManaged();

            // It is reasonable to set encryption mode to Cipher Block Chaining
            // (CBC). Use default options for other symmetric key parameters.
            symmetricKey.Mode = CipherMode.CBC;

            // Generate decryptor from the existing key bytes and initialization 
            // vector. Key size will be defined based on the number of the key 
            // bytes.
            ICryptoTransform decryptor = symmetricKey.CreateDecryptor(keyBytes,initVectorBytes);

            // Define memory stream which will be used to hold encrypted data.
            MemoryStream memoryStream = new MemoryStream(cipherTextBytes);

            // Define cryptographic stream (always use Read mode for decryption).
            CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor,CryptoStreamMode.Read);

            // Since at this point we don't know what the size of decrypted data
            // will be, allocate the buffer long enough to hold ciphertext;
            // plaintext is never longer than ciphertext.
            byte[] plainTextBytes = new byte[cipherTextBytes.Length];

            // Start decrypting.
            int decryptedByteCount = 0;
            int bytesRead;
            // Read may return fewer bytes than requested, so the loop runs until it returns 0. A
            // wrong key or damaged input usually throws CryptographicException while the padding
            // is removed.
            while ((bytesRead = cryptoStream.Read(plainTextBytes, decryptedByteCount, plainTextBytes.Length - decryptedByteCount)) > 0)
            {
                decryptedByteCount += bytesRead;
            }
            // Trims the buffer, which was sized to the ciphertext, down to the bytes actually
            // decrypted.
            byte[] plainTextBytes2 = new byte[decryptedByteCount];
            // Close both streams.
            memoryStream.Close();
            cryptoStream.Close();
            Array.Copy(plainTextBytes,plainTextBytes2, decryptedByteCount);
            return plainTextBytes2;
        }

        public static byte[] EncryptText(string plainText)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            return Encrypt(encoding.GetBytes(plainText), EncryptionParametre.passPhrase, EncryptionParametre.saltValue, EncryptionParametre.hashAlgorithm, EncryptionParametre.passwordIterations, EncryptionParametre.initVector, EncryptionParametre.keySize);
        }
        public static byte[] EncryptText(byte[] plainText)
        {
            byte[] encryptedValue = Encrypt(plainText, EncryptionParametre.passPhrase, EncryptionParametre.saltValue, EncryptionParametre.hashAlgorithm, EncryptionParametre.passwordIterations, EncryptionParametre.initVector, EncryptionParametre.keySize);
            return encryptedValue;
        }

        public static byte[] DecryptText(byte[] cipherText)
        {
            byte[] decryptedValue = Decrypt(cipherText, EncryptionParametre.passPhrase, EncryptionParametre.saltValue, EncryptionParametre.hashAlgorithm, EncryptionParametre.passwordIterations, EncryptionParametre.initVector, EncryptionParametre.keySize);
            return decryptedValue;
        }

        /// <summary>
        /// Returns "" for null input or any encryption failure.
        /// </summary>
        public static string Encrypt(string input)
        {
            try
            {
                UTF8Encoding encoding = new UTF8Encoding();
                byte[] encryptedValue = EncryptText(encoding.GetBytes(input));
                return Convert.ToBase64String(encryptedValue);
            }
            catch { }
            return "";
        }


        /// <summary>
        /// Returns "" both on failure (bad Base64, wrong key) and for an encrypted empty string, so
        /// callers cannot tell the two apart.
        /// </summary>
        public static string Decrypt(string input)
        {
            try
            {
                UTF8Encoding encoding = new UTF8Encoding();
                byte[] decryptedValue = DecryptText(Convert.FromBase64String(input));
                return encoding.GetString(decryptedValue);
            }
            catch { }
            return "";
        }
    }
    /// <summary>
    /// Key and IV come from these values, so changing any of them makes previously stored
    /// ciphertexts undecryptable.
    /// </summary>
    class EncryptionParametre
    {
        public static string passPhrase = "<passphrase>";        // can be any string
        public static string saltValue = "<salt-value>";        // can be any string
        public static string hashAlgorithm = "SHA1";             // can be "MD5"
        public static int passwordIterations = 2;                 // can be any number
        public static string initVector = "<init-vector-16>"; // must be 16 bytes
        public static int keySize = 256;  
    }
}
