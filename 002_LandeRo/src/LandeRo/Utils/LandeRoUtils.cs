using System;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using LandeRo.Network;
using LandeRo.Types;

namespace LandeRo.Utils
{
    public static class LandeRoUtils
    {
        public static void MTLog(MTLogLevel logLevel, string message, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            MTLogger.Log(logLevel, null, message, memberName, sourceFilePath, sourceLineNumber);
        }

        public static string DecimalToString(decimal value)
        {
            return value.ToString("0.############################", CultureInfo.InvariantCulture);
        }

        public static string DoubleToString(double value, int digits = 15)
        {
            return value.ToString("0." + new string('#', digits), CultureInfo.InvariantCulture);
        }

        public static string DoubleToPercent(double value)
        {
            return value.ToString("0.00", CultureInfo.InvariantCulture);
        }

        public static bool IsOpen(OrderData order)
        {
            return order.status == OrderStatus.NEW
                   || order.status == OrderStatus.PARTIALLY_FILLED
                   || order.status == OrderStatus.PREORDER
                   || order.status == OrderStatus.MOVED;
        }

        public static bool IsClosed(OrderData order)
        {
            return order.status == OrderStatus.FILLED
                   || order.status == OrderStatus.CANCELED
                   || order.status == OrderStatus.REJECTED
                   || order.status == OrderStatus.EXPIRED
                   || order.status == OrderStatus.REMOVED
                   || order.status == OrderStatus.TRIGGERED;
        }

        public static void CreateDirectory(string path)
        {
            Directory.CreateDirectory(path);
        }

        public static bool CheckDirectoryWritability(string path, out Exception exception)
        {
            exception = null;
            try
            {
                var testFileName = Path.Combine(path, Path.GetRandomFileName());
                using (File.Create(testFileName, 1, FileOptions.DeleteOnClose))
                {
                }

                return true;
            }
            catch (Exception e)
            {
                exception = e;
                return false;
            }
        }

        // Closed intervals [from1, to1] and [from2, to2] have at least one point in common.
        public static bool Overlap(long from1, long to1, long from2, long to2)
        {
            return from1 <= to2 && from2 <= to1;
        }

        // Unix time in milliseconds -> UTC date and time.
        public static string ToDateTimeString(this long unixTimeMilliseconds, string format = "yyyy-MM-dd HH:mm:ss.fff")
        {
            return DateTimeOffset.FromUnixTimeMilliseconds(unixTimeMilliseconds).UtcDateTime.ToString(format, CultureInfo.InvariantCulture);
        }

        public static long ToUnixTimeMilliseconds(this DateTime dateTime)
        {
            return new DateTimeOffset(dateTime).ToUnixTimeMilliseconds();
        }

        /// <summary>
        /// Frames a packed NetworkMessage for sending: [message type][1 if encrypted, else 0][AES256EncryptorPool cipher text or the packed bytes].
        /// </summary>
        public static bool TryEncrypt(NetworkMessageType msgType, byte[] packed, byte[] key, out byte[] encrypted, bool isEncryptionNeeded = true)
        {
            try
            {
                var body = isEncryptionNeeded ? AES256EncryptorPool.Encrypt(packed, key) : packed;
                encrypted = new byte[body.Length + 2];
                encrypted[0] = (byte)msgType;
                encrypted[1] = isEncryptionNeeded ? (byte)1 : (byte)0;
                body.CopyTo(encrypted, 2);
                return true;
            }
            catch (Exception ex)
            {
                MTLog(MTLogLevel.ERROR, $"{msgType} encryption failed: {ex.Message}");
                encrypted = null;
                return false;
            }
        }

        /// <summary>
        /// Reads what follows the message type of a frame made by TryEncrypt.
        /// </summary>
        public static bool TryDecrypt(NetworkMessageType msgType, byte[] data, byte[] key, out byte[] decrypted)
        {
            try
            {
                decrypted = data[0] == 1 ? AES256EncryptorPool.Decrypt(data, 1, key) : data[1..];
                return true;
            }
            catch (Exception ex)
            {
                MTLog(MTLogLevel.ERROR, $"{msgType} decryption failed: {ex.Message}");
                decrypted = null;
                return false;
            }
        }
    }
}
