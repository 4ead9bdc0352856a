namespace FennoLin.VMux.Infrastructure.Validation
{
    using System;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;

    /// <summary>
    /// String encryption and decryption class
    /// </summary>
    public static class StringEnDeCrypter
    {
        /// <summary>
        /// Encrypt string method
        /// </summary>
        /// <param name="ausgangsString">Input string</param>
        /// <param name="passwort">Password</param>
        /// <returns>Returns encrypted string.</returns>
        public static string EncryptString(string ausgangsString, string passwort)
        {
            // Encryption and decryption must use identical IV bytes and key derivation, or
            // existing license files can no longer be decrypted. The IV must be 16 bytes; UTF-8
            // here and ASCII in DecryptString give the same bytes only for ASCII text.
            byte[] initVectorBytes = Encoding.UTF8.GetBytes("IV_PLACEHOLDER_1");

            byte[] inputBytes = Encoding.UTF8.GetBytes(ausgangsString);

            // 32 bytes select a 256-bit key; with a null salt the same password always derives the
            // same key.
            byte[] keyBytes = new PasswordDeriveBytes(passwort, null).GetBytes(32);

            var symKey = new RijndaelManaged { Mode = CipherMode.CBC };

            ICryptoTransform encryptor = symKey.CreateEncryptor(keyBytes, initVectorBytes);

            MemoryStream memoryStream = new MemoryStream();

            CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write);

            cryptoStream.Write(inputBytes, 0, inputBytes.Length);
            // FlushFinalBlock writes the padded last block; without it the ciphertext would be cut
            // short.
            cryptoStream.FlushFinalBlock();

            var cipherTextBytes = memoryStream.ToArray();

            cryptoStream.Close();
            memoryStream.Close();

            // Base64 keeps the ciphertext on one text line, the form LicensefileReadback reads.
            return Convert.ToBase64String(cipherTextBytes);
        }

        /// <summary>
        /// Decrypt string method
        /// </summary>
        /// <param name="chiffrierter">Encrypted string</param>
        /// <param name="passwort">Password</param>
        /// <returns>Returns decrypted string.</returns>
        public static string DecryptString(string chiffrierter, string passwort)
        {
            byte[] initVectorBytes = Encoding.ASCII.GetBytes("IV_PLACEHOLDER_1");

            // Invalid Base64 throws FormatException here; a wrong password typically fails padding
            // removal with CryptographicException.
            byte[] cipherTextBytes = Convert.FromBase64String(chiffrierter);

            byte[] keyBytes = new PasswordDeriveBytes(passwort, null).GetBytes(32);

            var symKey = new RijndaelManaged { Mode = CipherMode.CBC };

            ICryptoTransform decryptor = symKey.CreateDecryptor(keyBytes, initVectorBytes);

            var memoryStream = new MemoryStream(cipherTextBytes);

            var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read);

            // Plaintext is never longer than the ciphertext, so this buffer is large enough, and
            // decryptedByteCount drops the unused tail.
            byte[] plainTextBytes = new byte[cipherTextBytes.Length];

            int decryptedByteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);

            cryptoStream.Close();
            memoryStream.Close();

            return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
        }
    }
}
