/*
 * Encodes an incremental order-book update compactly: the event time, core time and the counts of
 * bid and ask levels go through the Write7BE and Read7BE helpers. The initial flag rides in the
 * lowest bit of the event time. Prices stay doubles and volumes shrink to floats. Each side's
 * prices are written as one block followed by that side's volumes, and Deserialize rebuilds the
 * pairs by reading the prices first and filling in the volumes in a second pass. Serialize also
 * replaces null lists with empty ones and sorts both lists in place by volume before writing, so
 * callers see their lists reordered.
 */
using LandeRo.Types;
using LandeRo.Utils;
using System;
using System.Collections.Generic;
using System.IO;

namespace LandeRo.Network
{
    public class DepthUpdateData : NetworkData
    {
        public const int minDataLength = 14;

        public bool isInitial;
        public long eventTime;
        public long coreTime;
        public List<double[]> bids;
        public List<double[]> asks;

        /// <summary>
        /// These comparers for List.Sort use Math.Sign of the difference at index [0] or [1]. For
        /// example, volumes 2.5 and 1.0 give +1, so the larger one sorts after the smaller.
        /// </summary>
        private static int SortByPrice(double[] a, double[] b) => Math.Sign(a[0] - b[0]);
        private static int SortByVolume(double[] a, double[] b) => Math.Sign(a[1] - b[1]);

        // Don't send or receive symbol name, it already transfers in the message header
        public override byte[] Serialize()
        {
            // Null lists become new empty lists stored back into the fields, so the counts written
            // below are 0 instead of throwing.
            bids ??= new();
            asks ??= new();

            // Sorting runs before the try block and reorders the caller's lists in place,
            // ascending by volume.
            bids.Sort(SortByVolume);
            asks.Sort(SortByVolume);

            using (var mStream = new MemoryStream())
            {
                using (var writer = new BinaryWriter(mStream))
                {
                    try
                    {
                        // The event time is shifted left one bit and the flag is placed in bit 0.
                        // For example, eventTime 1000 with isInitial set gives 2001. The highest
                        // bit of eventTime is lost in the shift.
                        long packedTime = eventTime << 1;
                        if (isInitial)
                            packedTime |= 1;

                        writer.Write7BEInt64(packedTime);
                        writer.Write7BEInt64(coreTime);
                        writer.Write7BEInt32(bids.Count);
                        writer.Write7BEInt32(asks.Count);

                        for (int i = 0; i < bids.Count; i++)
                        {
                            writer.Write(bids[i][0]);                           
                        }

                        for (int i = 0; i < bids.Count; i++)
                        {
                            // Volumes are narrowed to float, so they come back with single
                            // precision; for example, 0.1 returns as about 0.100000001.
                            writer.Write((float)bids[i][1]);
                        }

                        for (int i = 0; i < asks.Count; i++)
                        {
                            writer.Write(asks[i][0]);
                        }

                        for (int i = 0; i < asks.Count; i++)
                        {
                            writer.Write((float)asks[i][1]);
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
            // Input shorter than minDataLength is logged at debug level and rejected before
            // anything is read.
            if (data.Length < minDataLength)
            {
                LandeRoUtils.MTLog(MTLogLevel.DEBUG, $"Data len: {data.Length}");
                return false;
            }

            using (var mStream = new MemoryStream(data))
            {
                using (var reader = new BinaryReader(mStream))
                {
                    try
                    {
                        // This undoes the packing: bit 0 gives isInitial and the right shift
                        // restores the time. For example, 2001 yields isInitial and 1000.
                        eventTime = reader.Read7BEInt64();
                        if ((eventTime & 1) == 1)
                            isInitial = true;
                        eventTime >>= 1;
                        coreTime = reader.Read7BEInt64();

                        int bidsCount = reader.Read7BEInt32();
                        int asksCount = reader.Read7BEInt32();

                        bids = new List<double[]>(bidsCount);

                        // Сначала все цены, потом все объёмы
                        for (int i = 0; i < bidsCount; i++)
                        {
                            // The volume slot is set to 0 here and overwritten in the next loop,
                            // because the stream holds all of a side's prices before its volumes.
                            bids.Add(new double[] { reader.ReadDouble(), 0 });
                        }

                        for (int i = 0; i < bidsCount; i++)
                        {                            
                            bids[i][1] = reader.ReadSingle();                            
                        }

                        asks = new List<double[]>(asksCount);

                        for (int i = 0; i < asksCount; i++)
                        {
                            asks.Add(new double[] { reader.ReadDouble(), 0 });
                        }

                        for (int i = 0; i < asksCount; i++)
                        {
                            // Ask volumes come last in the stream, after all ask prices, in the
                            // same order as the prices.
                            asks[i][1] = reader.ReadSingle();                            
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
