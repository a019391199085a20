/*
 * Status report from the core: averaged latencies, CPU and memory figures, thread count,
 * per-market apiLoading and udsStatus maps, and, in the initial update only, license and build
 * details. The wire order is a bool flag, seven ints via Write7BEInt32, the ushort coreCPU, then
 * count-prefixed apiLoading entries (byte key, short) and udsStatus entries (byte key, bool). The
 * initial-only block comes last and depends on the flag. Deserialize adds into the existing
 * dictionaries instead of clearing them, so a reused instance keeps markets missing from the new
 * message.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using LandeRo.Types;
using LandeRo.Utils;

namespace LandeRo.Network
{
    public class CoreStatusData : NetworkData
    {
        /// <summary>
        /// Adds up to 12 bytes. Deserialize rejects shorter buffers before reading.
        /// </summary>
        public const int dataLength = 1 + 7 + sizeof(ushort) + 1 + 1;

        public bool isInitialUpdate;
        public int avgCoreExchageLatency;
        public int avgCorePeerLatency;
        public int avgCPU;
        public int avgMemory;
        public int freeMB;
        public int coreUsedMB;
        public int coreThreads;
        public ushort coreCPU;
        /// <summary>
        /// The instances are readonly and are updated in place, never replaced.
        /// </summary>
        public readonly ConcurrentDictionary<MarketType, short> apiLoading = new();   // API loading value per market
        public readonly ConcurrentDictionary<MarketType, bool> udsStatus = new();     // UDS status

        // Initial update only
        public long licenseID;
        public string licenseName;
        public string buildVersion;
        public string coreNameOS;
        public long startingTime;
        /// <summary>
        /// Kept unless an initial update supplies a value. Non-initial messages leave it untouched.
        /// </summary>
        public long licenseValidTill = 999999999999L;
        public long exchangeAPIKeysExpirationTime;
        public string licenseUserComment;

        /// <summary>
        /// isInitial defaults to true, so new CoreStatusData() writes and expects the license
        /// block.
        /// </summary>
        public CoreStatusData(bool isInitial = true)
        {
            isInitialUpdate = isInitial;
        }

        public override byte[] Serialize()
        {
            using var memoryStream = new MemoryStream();
            using var writer       = new BinaryWriter(memoryStream);

            try
            {
                writer.Write(isInitialUpdate);
                writer.Write7BEInt32(avgCoreExchageLatency);
                writer.Write7BEInt32(avgCorePeerLatency);
                writer.Write7BEInt32(avgCPU);
                writer.Write7BEInt32(avgMemory);
                writer.Write7BEInt32(freeMB);
                writer.Write7BEInt32(coreUsedMB);
                writer.Write7BEInt32(coreThreads);
                writer.Write(coreCPU);

                // The count comes first so the reader knows how many key/value pairs follow.
                writer.Write7BEInt32(apiLoading.Count);
                foreach (var entry in apiLoading)
                {
                    writer.Write((byte)entry.Key);
                    writer.Write(entry.Value);
                }

                writer.Write7BEInt32(udsStatus.Count);
                foreach (var entry in udsStatus)
                {
                    writer.Write((byte)entry.Key);
                    writer.Write(entry.Value);
                }

                // These strings have no empty-string fallback. In an initial update all four must
                // be set, or Write throws and Serialize returns null.
                if (isInitialUpdate)
                {
                    writer.Write7BEInt64(licenseID);
                    writer.Write(licenseName);
                    writer.Write(buildVersion);
                    writer.Write(coreNameOS);
                    writer.Write7BEInt64(startingTime);
                    writer.Write7BEInt64(licenseValidTill);
                    writer.Write7BEInt64(exchangeAPIKeysExpirationTime);
                    writer.Write(licenseUserComment);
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
            if (data.Length < CoreStatusData.dataLength)
                return false;    // Structural verification

            using var memoryStream = new MemoryStream(data);
            using var reader       = new BinaryReader(memoryStream);

            try
            {
                // The flag read here decides whether the trailing license block is read, matching
                // Serialize.
                isInitialUpdate       = reader.ReadBoolean();
                avgCoreExchageLatency = reader.Read7BEInt32();
                avgCorePeerLatency    = reader.Read7BEInt32();
                avgCPU                = reader.Read7BEInt32();
                avgMemory             = reader.Read7BEInt32();
                freeMB                = reader.Read7BEInt32();
                coreUsedMB            = reader.Read7BEInt32();
                coreThreads           = reader.Read7BEInt32();
                coreCPU               = reader.ReadUInt16();

                int dictCount = reader.Read7BEInt32();
                for (var dictCounter = 0; dictCounter < dictCount; dictCounter++)
                {
                    var market  = (MarketType) reader.ReadByte();
                    var loading = reader.ReadInt16();
                    // The indexer overwrites, so a repeated market keeps its last value.
                    apiLoading[market] = loading;
                }

                dictCount = reader.Read7BEInt32();
                for (var dictCounter = 0; dictCounter < dictCount; dictCounter++)
                {
                    var market  = (MarketType) reader.ReadByte();
                    var loading = reader.ReadBoolean();
                    // Despite its name, loading holds the bool status for this market.
                    udsStatus[market] = loading;
                }

                if (isInitialUpdate)
                {
                    licenseID            = reader.Read7BEInt64();
                    licenseName          = reader.ReadString();
                    buildVersion         = reader.ReadString();
                    coreNameOS           = reader.ReadString();
                    startingTime         = reader.Read7BEInt64();
                    licenseValidTill     = reader.Read7BEInt64();
                    exchangeAPIKeysExpirationTime = reader.Read7BEInt64();
                    licenseUserComment   = reader.ReadString();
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
