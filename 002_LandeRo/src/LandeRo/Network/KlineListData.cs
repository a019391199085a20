/*
 * Bundles the kline updates for one symbol and market, with a flag marking the initial batch, into
 * one message. Serialize writes the header fields and the kline count, then each KlineUpdateData
 * as a block prefixed by a 16-bit length. Deserialize reads the same layout and replaces the
 * klines list. AddKline appends one update to the list created by the constructor.
 */
using LandeRo.Types;
using LandeRo.Utils;
using System;
using System.Collections.Generic;
using System.IO;

namespace LandeRo.Network
{
    public class KlineListData : NetworkData
    {
        public bool isInitial;
        public MarketType marketType;
        public string symbol;
        public List<KlineUpdateData> klines;

        public KlineListData()
        {
            // Creating the list here lets Serialize read klines.Count and AddKline append without
            // a null check.
            klines = new List<KlineUpdateData>();
        }

        public override byte[] Serialize()
        {
            using var mStream = new MemoryStream();
            using var writer = new BinaryWriter(mStream);

            try
            {
                writer.Write(isInitial);
                writer.Write((byte)marketType);
                writer.Write(symbol ?? "");
                writer.Write(klines.Count);

                for (int i = 0; i < klines.Count; i++)
                {
                    var klineData = klines[i].Serialize();
                    // The block length is cast to short, so each serialized kline must stay under
                    // 32768 bytes for the reader's ReadInt16 to recover the right length.
                    writer.Write((short)klineData.Length);
                    writer.Write(klineData);
                }

                writer.Flush();
            }
            catch (Exception ex)
            {
                // On failure the error is only logged. Execution falls through and returns the
                // bytes written so far.
                LandeRoUtils.MTLog(MTLogLevel.ERROR, ex.Message);
            }

            return mStream.ToArray();
        }

        public override bool Deserialize(byte[] data)
        {
            using var mStream = new MemoryStream(data);
            using var reader = new BinaryReader(mStream);

            try
            {
                isInitial = reader.ReadBoolean();
                marketType = (MarketType)reader.ReadByte();
                symbol = reader.ReadString();
                int count = reader.ReadInt32();
                // The count presets the list capacity. A negative count throws in the List
                // constructor and yields false.
                klines = new List<KlineUpdateData>(count);

                for (int i = 0; i < count; i++)
                {
                    KlineUpdateData kline = new();
                    short klineDataLen = reader.ReadInt16();
                    // The length prefix limits the read to one kline's bytes, keeping the stream
                    // aligned for the next kline.
                    kline.Deserialize(reader.ReadBytes(klineDataLen));
                    klines.Add(kline);
                }
            }
            catch (Exception ex)
            {
                LandeRoUtils.MTLog(MTLogLevel.ERROR, ex.Message);
                return false;
            }

            return true;
        }

        public void AddKline(KlineUpdateData klineUpdate)
        {
            klines.Add(klineUpdate);
        }
    }
}
