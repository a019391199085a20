using System;
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;

namespace LandeRo.Utils
{
    /// <summary>
    /// AES-256 (CBC, PKCS7, a random IV before each cipher text) with pooled Aes instances.
    /// </summary>
    public static class AES256EncryptorPool
    {
        private const int IV_SIZE = 16;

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
                var result = new byte[IV_SIZE + cipher.Length];
                iv.CopyTo(result, 0);
                cipher.CopyTo(result, IV_SIZE);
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
                return aes.DecryptCbc(data.AsSpan(offset + IV_SIZE), data.AsSpan(offset, IV_SIZE));
            }
            finally
            {
                _pool.Add(aes);
            }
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
