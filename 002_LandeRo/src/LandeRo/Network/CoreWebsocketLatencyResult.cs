/*
 * Latency measurements in ushort, keyed by SourceKey. Serialize writes an int count and then, for
 * each entry, the key's messageType, marketType, symbol and arg, followed by the latency.
 * Deserialize reads the key fields as byte, byte, string and short and rebuilds keys with
 * SourceKey.GetSourceKey. Serialize's writes must produce those same widths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LandeRo.Utils;

namespace LandeRo.Network
{
    public class CoreWebsocketLatencyResult : NetworkData
    {
        /// <summary>
        /// Four bytes covers just the entry count, so an empty result is exactly 4 bytes long.
        /// </summary>
        public const int dataLength = sizeof(int);

        public Dictionary<SourceKey, ushort> latencyResult;   // SourceKey, latency

        public CoreWebsocketLatencyResult()
        {
            // Created once. Deserialize adds into it, so keys already present make Add throw.
            latencyResult = new Dictionary<SourceKey, ushort>();
        }

        public override byte[] Serialize()
        {
            using var memoryStream = new MemoryStream();
            using var writer       = new BinaryWriter(memoryStream);

            try
            {
                writer.Write(latencyResult.Count);
                foreach (var entry in latencyResult)
                {
                    writer.Write(entry.Key.messageType);
                    writer.Write(entry.Key.marketType);
                    writer.Write(entry.Key.symbol);
                    writer.Write(entry.Key.arg);
                    writer.Write(entry.Value);
                }

                writer.Flush();
            }
            catch (Exception ex)
            {
                LandeRoUtils.MTLog(MTLogLevel.ERROR, ex.Message);
                return null;
            }
            return memoryStream.ToArray();
        }

        public override bool Deserialize(byte[] data)
        {
            if (data.Length < CoreWebsocketLatencyResult.dataLength)
                return false;    // Structural verification

            using var memoryStream = new MemoryStream(data);
            using var reader       = new BinaryReader(memoryStream);

            try
            {
                int dictCount = reader.ReadInt32();
                for (int i = 0; i < dictCount; i++)
                {
                    // C# evaluates arguments left to right, so the reads happen in wire order. A
                    // duplicate key makes Add throw, and the method returns false with the earlier
                    // entries already added.
                    latencyResult.Add(
                        SourceKey.GetSourceKey(
                            reader.ReadByte(), reader.ReadByte(),
                            reader.ReadString(), reader.ReadInt16()),
                        reader.ReadUInt16());
                }
            }
            catch (Exception ex)
            {
                LandeRoUtils.MTLog(MTLogLevel.ERROR, ex.Message);
                return false;
            }
            return true;
        }
    }
}
