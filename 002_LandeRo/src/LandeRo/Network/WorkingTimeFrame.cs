/*
 * Represents a from/to pair of time-of-day values as a fixed 16-byte record, each TimeSpan stored
 * as its 64-bit tick count. The weekly and daily schedules serialize each frame separately and
 * store it with a length prefix. CompareTo orders frames by start and then by end.
 */
using System;
using System.IO;
using LandeRo.Utils;

namespace LandeRo.Network
{
    public class WorkingTimeFrame : NetworkData, IComparable, IComparable<WorkingTimeFrame>
    {
        public TimeSpan from;
        public TimeSpan to;

        public override bool Deserialize(byte[] data)
        {
            using (MemoryStream memory = new MemoryStream(data))
            {
                using (BinaryReader reader = new BinaryReader(memory))
                {
                    try
                    {
                        // Ticks restore the TimeSpan exactly, including a value of 24:00 such as
                        // the day-end bound set by WorkingHoursData.SetWorkingTime.
                        from = TimeSpan.FromTicks(reader.ReadInt64());
                        to = TimeSpan.FromTicks(reader.ReadInt64());
                    }
                    catch (Exception ex)
                    {
                        MTLogger.Error(ex.Message, "Deserialize");
                        return false;
                    }

                    return true;
                }
            }
        }

        public override byte[] Serialize()
        {
            using (MemoryStream memory = new MemoryStream())
            {
                using (BinaryWriter writer = new BinaryWriter(memory))
                {
                    try
                    {
                        // Two little-endian int64 values, so Serialize always yields 16 bytes
                        // unless the write fails.
                        writer.Write(from.Ticks);
                        writer.Write(to.Ticks);

                        writer.Flush();
                    }
                    catch (Exception ex)
                    {
                        MTLogger.Error(ex.Message, "Serialize");
                    }

                    // After a logged failure the partial buffer is returned rather than null.
                    return memory.ToArray();
                }
            }
        }

        public int CompareTo(object obj)
        {
            if (!(obj is WorkingTimeFrame w)) return 1;
            return CompareTo(w);
        }

        /// <summary>
        /// Example: 09:00–12:00 against 09:00–23:00 has equal starts, so the ends decide, and the
        /// result is negative.
        /// </summary>
        public int CompareTo(WorkingTimeFrame other)
        {
            var res = from.CompareTo(other.from);
            return res != 0 ? res : to.CompareTo(other.to);
        }
    }
}
