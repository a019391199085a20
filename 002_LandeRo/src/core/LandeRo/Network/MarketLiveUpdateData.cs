/*
 * A legacy update of twelve ticker, 24-hour, 60-minute and 15-minute figures, held as doubles in
 * memory but written and read as 4-byte floats in field order. The Obsolete attribute with error
 * set to true makes any reference to this type a compile error.
 */
using System;
using System.IO;
using LandeRo.Types;
using LandeRo.Utils;

namespace LandeRo.Network
{
    [Obsolete("Legacy", true)]
    public class MarketLiveUpdateData : NetworkData
    {
        /// <summary>
        /// Twelve fields of 8 bytes each give 96, but the wire form uses floats, 12 × 4 = 48 bytes,
        /// so Deserialize checks against dataLength / 2.
        /// </summary>
        public const int dataLength = 96;

        public double tickerPrice;
        public double h24BaseTradedVolume;
        public double h24QuoteTradedVolume;
        public double h24High;
        public double h24Low;
        public double h24Delta;
        public double min60High;
        public double min60Low;
        public double min60Delta;
        public double min15High;
        public double min15Low;
        public double min15Delta;

        public override byte[] Serialize()
        {
            using (MemoryStream ms = new MemoryStream())
            using (BinaryWriter memWriter = new BinaryWriter(ms))
            {
                try
                {
                    // Every field is narrowed to float, keeping only about 7 significant digits,
                    // and this order must match Deserialize.
                    memWriter.Write((float)tickerPrice);
                    memWriter.Write((float)h24BaseTradedVolume);
                    memWriter.Write((float)h24QuoteTradedVolume);
                    memWriter.Write((float)h24High);
                    memWriter.Write((float)h24Low);
                    memWriter.Write((float)h24Delta);
                    memWriter.Write((float)min60High);
                    memWriter.Write((float)min60Low);
                    memWriter.Write((float)min60Delta);
                    memWriter.Write((float)min15High);
                    memWriter.Write((float)min15Low);
                    memWriter.Write((float)min15Delta);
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

        /// <summary>
        /// data must be non-null. Arrays under 48 bytes return false without logging, and any bytes
        /// past the first 48 are ignored.
        /// </summary>
        public override bool Deserialize(byte[] data)
        {
            if (data.Length < dataLength / 2)
            {
                return false;
            }

            using (MemoryStream ms = new MemoryStream(data))
            using (BinaryReader dataReader = new BinaryReader(ms))
            {
                try
                {
                    // Each ReadSingle result is widened back to double but keeps only float
                    // precision.
                    tickerPrice            = dataReader.ReadSingle();
                    h24BaseTradedVolume    = dataReader.ReadSingle();
                    h24QuoteTradedVolume = dataReader.ReadSingle();
                    h24High            = dataReader.ReadSingle();
                    h24Low             = dataReader.ReadSingle();
                    h24Delta           = dataReader.ReadSingle();
                    min60High          = dataReader.ReadSingle();
                    min60Low           = dataReader.ReadSingle();
                    min60Delta         = dataReader.ReadSingle();
                    min15High          = dataReader.ReadSingle();
                    min15Low           = dataReader.ReadSingle();
                    min15Delta         = dataReader.ReadSingle();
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
