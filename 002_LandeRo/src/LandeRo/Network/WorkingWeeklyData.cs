/*
 * Holds a weekly schedule as a list of active days plus one shared list of time frames that
 * applies to every listed day. Serialize writes the day count and day bytes, then the frame count
 * and each length-prefixed frame. Deserialize clears both lists and rebuilds them from that
 * layout. CompareTo orders instances by days and then by frames.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LandeRo.Utils;

namespace LandeRo.Network
{
    public class WorkingWeeklyData : NetworkData, IComparable, IComparable<WorkingWeeklyData>
    {
        public readonly List<DayOfWeek> days = new List<DayOfWeek>();
        public readonly List<WorkingTimeFrame> timeFrames = new List<WorkingTimeFrame>();

        public override bool Deserialize(byte[] data)
        {
            using (MemoryStream memory = new MemoryStream(data))
            {
                using (BinaryReader reader = new BinaryReader(memory))
                {
                    try
                    {
                        // Clearing first means a second Deserialize replaces the contents instead
                        // of appending. If reading fails partway, the lists keep only what was
                        // read before the failure.
                        days.Clear();
                        timeFrames.Clear();
                        var count = reader.ReadInt32();
                        for (int idx = 0; idx < count; idx++)
                        {
                            var day = (DayOfWeek)reader.ReadByte();
                            days.Add(day);
                        }

                        // Each frame is an int32 byte length followed by that many bytes, which
                        // are passed to a fresh WorkingTimeFrame. That object's own success flag
                        // is not checked here.
                        count = reader.ReadInt32();
                        for (int idx = 0; idx < count; idx++)
                        {
                            var length = reader.ReadInt32();
                            var dayrangeData = reader.ReadBytes(length);
                            WorkingTimeFrame dayRange = new WorkingTimeFrame();
                            dayRange.Deserialize(dayrangeData);
                            timeFrames.Add(dayRange);
                        }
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
                        // Each DayOfWeek is stored as one byte cast from its enum value, with
                        // Sunday as 0 and Saturday as 6.
                        writer.Write(days.Count);
                        for (int idx = 0; idx < days.Count; idx++)
                        {
                            writer.Write((byte)days[idx]);
                        }

                        // For the Default schedule, 7 days and one frame give 4 + 7 + 4 + (4 + 16)
                        // = 35 bytes.
                        writer.Write(timeFrames.Count);
                        for (int idx = 0; idx < timeFrames.Count; idx++)
                        {
                            var timeFrame = timeFrames[idx].Serialize();
                            writer.Write(timeFrame.Length);
                            writer.Write(timeFrame);
                        }

                        writer.Flush();
                    }
                    catch (Exception ex)
                    {
                        MTLogger.Error(ex.Message, "Serialize");
                    }

                    return memory.ToArray();
                }
            }
        }

        public int CompareTo(object obj)
        {
            if (!(obj is WorkingWeeklyData w)) return 1;
            return CompareTo(w);
        }

        /// <summary>
        /// The day lists decide first; the frame lists are compared only when the days compare
        /// equal.
        /// </summary>
        public int CompareTo(WorkingWeeklyData other)
        {
            var res = CollectionComparer.CompareLists(days, other.days);
            if (res != 0) return res;
            return CollectionComparer.CompareLists(timeFrames, other.timeFrames);
        }
    }
}
