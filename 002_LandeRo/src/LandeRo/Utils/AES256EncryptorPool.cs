using System;
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;

namespace LandeRo.Utils
{
    /// <summary>
    /// AES-256 (CBC, PKCS7, a random IV before each cipher text, an HMAC-SHA256 of both after them) with pooled Aes instances.
    /// </summary>
    public static class AES256EncryptorPool
    {
        private const int IV_SIZE = 16;
        private const int MAC_SIZE = 32;

        private static readonly ConcurrentBag<Aes> _pool = new();

        /// <summary>
        /// Both sides derive the key from the connection-key seed alone; the LiteNetLib connection key is another hash of the seed, from which the key can't be had.
        /// </summary>
        public static byte[] GenerateCryptoKey(string connectionKeySeed, out string connectionKey)
        {
            connectionKey = Convert.ToHexString(HMACSHA256.HashData(Encoding.UTF8.GetBytes(connectionKeySeed), Encoding.UTF8.GetBytes("connection")));
            return SHA256.HashData(Encoding.UTF8.GetBytes(connectionKeySeed));
        }

        public static byte[] Encrypt(byte[] data, byte[] key)
        {
            var aes = Claim(key);
            try
            {
                var iv = RandomNumberGenerator.GetBytes(IV_SIZE);
                var cipher = aes.EncryptCbc(data, iv);
                var result = new byte[IV_SIZE + cipher.Length + MAC_SIZE];
                iv.CopyTo(result, 0);
                cipher.CopyTo(result, IV_SIZE);
                HMACSHA256.HashData(MacKey(key), result.AsSpan(0, IV_SIZE + cipher.Length), result.AsSpan(IV_SIZE + cipher.Length));
                return result;
            }
            finally
            {
                _pool.Add(aes);
            }
        }

        public static byte[] Decrypt(byte[] data, int offset, byte[] key)
        {
            var aes = Claim(key);
            try
            {
                var body = data.AsSpan(offset, data.Length - offset - MAC_SIZE);
                if (!CryptographicOperations.FixedTimeEquals(HMACSHA256.HashData(MacKey(key), body), data.AsSpan(data.Length - MAC_SIZE)))
                {
                    throw new CryptographicException("The message authentication code does not match");
                }

                return aes.DecryptCbc(body[IV_SIZE..], body[..IV_SIZE]);
            }
            finally
            {
                _pool.Add(aes);
            }
        }

        private static byte[] MacKey(byte[] key)
        {
            return HMACSHA256.HashData(key, Encoding.UTF8.GetBytes("mac"));
        }

        private static Aes Claim(byte[] key)
        {
            if (!_pool.TryTake(out var aes))
            {
                aes = Aes.Create();
            }

            aes.Key = key;
            return aes;
        }
    }
}
