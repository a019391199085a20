/*
 * Subscribes to exchange information for one exchange, sent as a single byte holding the
 * ExchangeType value. Deserialize refuses data shorter than _dataLength before reading, otherwise
 * takes the first byte and ignores any that follow. Failures are logged and reported as null or
 * false.
 */
using LandeRo.Types;
using LandeRo.Utils;
using System;
using System.IO;

namespace LandeRo.Network
{
    public class ExchangeInfoSubscribeData : NetworkData
    {
        private const int _dataLength = 1;

        public ExchangeType exchangeType;

        public override byte[] Serialize()
        {
            using (var mStream = new MemoryStream())
            {
                using (var writer = new BinaryWriter(mStream))
                {
                    try
                    {
                        // The enum is cast to one byte, so only values 0 to 255 survive the round
                        // trip.
                        writer.Write((byte)exchangeType);

                        writer.Flush();
                    }
                    catch (Exception ex)
                    {
                        LandeRoUtils.MTLog(MTLogLevel.ERROR, ex.Message);
                        return null;
                    }
                }

                return mStream.ToArray();
            }
        }

        public override bool Deserialize(byte[] data)
        {
            // An empty array is rejected here without logging. A null array throws on Length,
            // since this check is outside the try block.
            if (data.Length < _dataLength)
            {
                return false;
            }

            using (var mStream = new MemoryStream(data))
            {
                using (var reader = new BinaryReader(mStream))
                {
                    try
                    {
                        exchangeType = (ExchangeType)reader.ReadByte();
                    }
                    catch (Exception ex)
                    {
                        LandeRoUtils.MTLog(MTLogLevel.ERROR, ex.Message);
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
