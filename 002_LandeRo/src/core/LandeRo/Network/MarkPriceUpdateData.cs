/*
 * Holds a mark price with its funding rate, next funding time and event time, and converts it to
 * and from a fixed 32-byte layout. The layout is two doubles then two longs, 8 bytes each, in
 * field order.
 */
using System;
using System.IO;
using LandeRo.Types;
using LandeRo.Utils;

namespace LandeRo.Network
{
    public class MarkPriceUpdateData : NetworkData
    {
        /// <summary>
        /// Deserialize returns false without logging for arrays shorter than this. A read that runs
        /// past the end of a longer array is caught and logged instead.
        /// </summary>
        public const int dataLength = 24;

        public double price;
        public double fundingRate;
        public long fundingNextTime;

        public long eventTime;

        public override byte[] Serialize()
        {
            using (MemoryStream ms = new MemoryStream())
            using (BinaryWriter memWriter = new BinaryWriter(ms))
            {
                try
                {
                    // This order must match the reads in Deserialize.
                    memWriter.Write(price);
                    memWriter.Write(fundingRate);
                    memWriter.Write(fundingNextTime);
                    memWriter.Write(eventTime);
                    memWriter.Flush();
                }
                catch (Exception exception)
                {
                    LandeRoUtils.MTLog(MTLogLevel.ERROR, exception.Message);
                    return null;
                }

                return ms.ToArray();
            }
        }

        public override bool Deserialize(byte[] data)
        {
            // data must be non-null, because this check runs before any try.
            if (data.Length < dataLength)
            {
                return false;
            }

            using (MemoryStream ms = new MemoryStream(data))
            using (BinaryReader dataReader = new BinaryReader(ms))
            {
                try
                {
                    price            = dataReader.ReadDouble();
                    fundingRate      = dataReader.ReadDouble();
                    fundingNextTime  = dataReader.ReadInt64();
                    eventTime        = dataReader.ReadInt64();
                }
                catch (Exception e)
                {
                    LandeRoUtils.MTLog(MTLogLevel.ERROR, e.Message);
                    return false;
                }
            }

            return true;
        }
    }
}
