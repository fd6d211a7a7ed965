using System.Security.Cryptography;
using System.Text;

namespace AIO_App.Helpers
{
    /// <summary>
    /// Symmetric encryption of the app's licence fields and encrypted entry texts with a key
    /// string. AES-256-CBC with a random IV, then an HMAC-SHA256 over IV and ciphertext; both keys
    /// are the two halves of SHA-512 of the key string (UTF-8). The text form is
    /// base64(IV | ciphertext | HMAC); the plain text is UTF-8. Encrypting the same text twice
    /// gives different ciphertexts, so ciphertexts must be decrypted, never compared.
    /// </summary>
    public static class Crypto
    {
        private const int IvSize = 16;
        private const int MacSize = 32;

        public static string Encrypt(string plainText, string key)
        {
            DeriveKeys(key, out var encKey, out var macKey);
            var iv = RandomNumberGenerator.GetBytes(IvSize);

            byte[] cipher;
            using (var aes = Aes.Create())
            {
                aes.Key = encKey;
                cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), iv);
            }

            var result = new byte[IvSize + cipher.Length + MacSize];
            iv.CopyTo(result, 0);
            cipher.CopyTo(result, IvSize);
            HMACSHA256.HashData(macKey, result.AsSpan(0, IvSize + cipher.Length)).CopyTo(result, IvSize + cipher.Length);

            return Convert.ToBase64String(result);
        }

        /// <summary>
        /// Throws CryptographicException when the key is wrong or the text was not made by
        /// Encrypt, and FormatException when it is not base64.
        /// </summary>
        public static string Decrypt(string cipherText, string key)
        {
            DeriveKeys(key, out var encKey, out var macKey);
            var data = Convert.FromBase64String(cipherText);

            if (data.Length < IvSize + 16 + MacSize)
                throw new CryptographicException("The encrypted text is too short.");

            var signed = data.AsSpan(0, data.Length - MacSize);
            if (!CryptographicOperations.FixedTimeEquals(HMACSHA256.HashData(macKey, signed), data.AsSpan(data.Length - MacSize)))
                throw new CryptographicException("Wrong key or damaged encrypted text.");

            using (var aes = Aes.Create())
            {
                aes.Key = encKey;
                return Encoding.UTF8.GetString(aes.DecryptCbc(signed.Slice(IvSize), signed.Slice(0, IvSize)));
            }
        }

        private static void DeriveKeys(string key, out byte[] encKey, out byte[] macKey)
        {
            var hash = SHA512.HashData(Encoding.UTF8.GetBytes(key));
            encKey = hash[..32];
            macKey = hash[32..];
        }
    }
}
