/*
 * Holds an order-book snapshot: the last update id plus bid and ask levels, each level a
 * two-element double array. It converts this to a flat binary layout of the id, the bid count, the
 * ask count, then every bid pair and every ask pair as doubles. Deserialize reads both counts
 * first and rebuilds the two lists, so both methods must agree on this order. Failures are logged
 * and give null or false.
 */
using LandeRo.Types;
using LandeRo.Utils;
using System;
using System.Collections.Generic;
using System.IO;

namespace LandeRo.Network
{
    public class DepthSnapshotData : NetworkData
    {
        public ulong lastUpdateId;
        public List<double[]> bids;
        public List<double[]> asks;

        public const int dataLength = 24;

        // Don't send or receive symbol name, it already transfers in the message header
        public override byte[] Serialize()
        {
            using (var mStream = new MemoryStream())
            {
                using (var writer = new BinaryWriter(mStream))
                {
                    try
                    {
                        // Both counts are written before any level so the reader can size its
                        // lists. bids and asks must be non-null here, otherwise the exception
                        // handler returns null.
                        writer.Write(lastUpdateId);

                        writer.Write(bids.Count);
                        writer.Write(asks.Count);

                        for (int i = 0; i < bids.Count; i++)
                        {
                            // Only elements [0] and [1] of each level are written, 16 bytes per
                            // level. For example, 3 bids and 2 asks add 80 bytes after the 16-byte
                            // id-and-counts header.
                            writer.Write(bids[i][0]);
                            writer.Write(bids[i][1]);
                        }

                        for (int i = 0; i < asks.Count; i++)
                        {
                            writer.Write(asks[i][0]);
                            writer.Write(asks[i][1]);
                        }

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
            // Input shorter than dataLength is refused before anything is read.
            if (data.Length < dataLength)
            {
                return false;
            }

            using (var mStream = new MemoryStream(data))
            {
                using (var reader = new BinaryReader(mStream))
                {
                    try
                    {
                        lastUpdateId = reader.ReadUInt64();

                        int bidsCount = reader.ReadInt32();
                        int asksCount = reader.ReadInt32();

                        // The count comes straight from the data and presets the list capacity. A
                        // negative count makes the List constructor throw, and the handler turns
                        // that into false.
                        bids = new List<double[]>(bidsCount);

                        for (int i = 0; i < bidsCount; i++)
                        {
                            // Array initializer elements are evaluated left to right, so the first
                            // double read becomes [0] and the second becomes [1], matching the
                            // write order.
                            bids.Add(new double[] { reader.ReadDouble(), reader.ReadDouble() });
                        }

                        asks = new List<double[]>(asksCount);

                        for (int i = 0; i < asksCount; i++)
                        {
                            asks.Add(new double[] { reader.ReadDouble(), reader.ReadDouble() });
                        }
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
