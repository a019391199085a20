/*
 * Bundles summary figures and a list of ReportData for transfer. Deleted count, total and order
 * count come first, then the report count, then each report as a 16-bit length followed by its
 * bytes.
 */
using LandeRo.Types;
using LandeRo.Utils;
using System;
using System.Collections.Generic;
using System.IO;

namespace LandeRo.Network
{
    public class ReportListData : NetworkData
    {
        public int deletedCount;
        public double total;
        public long orderCount;
        public List<ReportData> reports;

        public ReportListData()
        {
            reports = new List<ReportData>();
        }

        /// <summary>
        /// On an exception, for example a report serializing to null, the error is logged and the
        /// bytes written so far are returned.
        /// </summary>
        public override byte[] Serialize()
        {
            using MemoryStream m = new MemoryStream();
            using BinaryWriter writer = new BinaryWriter(m);
            try
            {
                writer.Write(deletedCount);
                writer.Write(total);
                writer.Write(orderCount);

                writer.Write(reports.Count);
                for(int i=0; i<reports.Count; ++i)
                {
                    byte[] recData = reports[i].Serialize();
                    // Report lengths are 16-bit, so each serialized report must stay within 32767
                    // bytes.
                    writer.Write((Int16)recData.Length);
                    writer.Write(recData);
                }

                writer.Flush();
            }
            catch (Exception e)
            {
                LandeRoUtils.MTLog(MTLogLevel.ERROR, e.Message);
            }

            return m.ToArray();
        }

        public override bool Deserialize(byte[] data)
        {
            using MemoryStream m = new MemoryStream(data);
            using BinaryReader reader = new BinaryReader(m);

            // Incoming reports are appended to the existing list, which is not cleared first.
            if (reports == null)
            {
                reports = new List<ReportData>();
            }

            try
            {
                deletedCount = reader.ReadInt32();
                total = reader.ReadDouble();
                orderCount = reader.ReadInt64();

                int recCount = reader.ReadInt32();
                for (int i = 0; i < recCount; ++i)
                {
                    Int16 dataLength = reader.ReadInt16();
                    byte[] recData = reader.ReadBytes(dataLength);
                    ReportData rd = new ReportData();
                    rd.Deserialize(recData);
                    reports.Add(rd);
                }
            }
            catch (Exception e)
            {
                LandeRoUtils.MTLog(MTLogLevel.ERROR, e.Message);
                return false;
            }

            return true;
        }
    }
}
