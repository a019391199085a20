/*
 * Stores a per-weekday schedule: a list of active days and, for each of the seven weekdays, its
 * own list of time frames. Serialize writes the day list and then one length-prefixed frame block
 * per dictionary entry. Deserialize clears and refills the same structures in the same order.
 * CompareTo orders instances by the day list first and then by the frame dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LandeRo.Utils;

namespace LandeRo.Network
{
    public class WorkingDailyData : NetworkData, IComparable, IComparable<WorkingDailyData>
    {
        /// <summary>
        /// The day list is held apart from the dictionary keys, so a day can have frames without
        /// being listed, and the reverse.
        /// </summary>
        public readonly List<DayOfWeek> days = new List<DayOfWeek>();
        /// <summary>
        /// All seven keys exist from construction. Callers such as WorkingHoursData.SetWorkingTime
        /// can index any weekday without checking first, and the serialized form always holds seven
        /// frame blocks.
        /// </summary>
        public readonly Dictionary<DayOfWeek, List<WorkingTimeFrame>> timeFrames = new Dictionary<DayOfWeek, List<WorkingTimeFrame>>
        {
            {DayOfWeek.Monday, new List<WorkingTimeFrame>()},
            {DayOfWeek.Tuesday, new List<WorkingTimeFrame>()},
            {DayOfWeek.Wednesday, new List<WorkingTimeFrame>()},
            {DayOfWeek.Thursday, new List<WorkingTimeFrame>()},
            {DayOfWeek.Friday, new List<WorkingTimeFrame>()},
            {DayOfWeek.Saturday, new List<WorkingTimeFrame>()},
            {DayOfWeek.Sunday, new List<WorkingTimeFrame>()}
        };

        public override byte[] Serialize()
        {
            using (MemoryStream memory = new MemoryStream())
            {
                using (BinaryWriter writer = new BinaryWriter(memory))
                {
                    try
                    {
                        // Layout: an int32 day count, then one byte per day. The Default schedule
                        // with seven days uses 4 + 7 = 11 bytes for this part.
                        writer.Write(days.Count);
                        foreach (var day in days)
                        {
                            writer.Write((byte)day);
                        }

                        // Each of the seven blocks is an int32 frame count followed by
                        // length-prefixed frames. With one 16-byte frame per day this is 7 × (4 +
                        // 4 + 16) = 168 bytes, making 179 bytes in all.
                        foreach (KeyValuePair<DayOfWeek, List<WorkingTimeFrame>> entry in timeFrames)
                        {
                            writer.Write(entry.Value.Count);
                            entry.Value.ForEach(item =>
                            {
                                var itemData = item.Serialize();
                                writer.Write(itemData.Length);
                                writer.Write(itemData);
                            });
                        }

                        writer.Flush();
                    }
                    catch (Exception ex)
                    {
                        MTLogger.Error(ex.Message, "Serialize");
                    }

                    // This return sits outside the try, so after a logged exception the caller
                    // still gets whatever bytes were written before the failure.
                    return memory.ToArray();
                }
            }
        }

        public override bool Deserialize(byte[] data)
        {
            using (MemoryStream memory = new MemoryStream(data))
            {
                using (BinaryReader reader = new BinaryReader(memory))
                {
                    try
                    {
                        days.Clear();
                        var count = reader.ReadInt32();
                        for (int idx = 0; idx < count; idx++)
                        {
                            var day = (DayOfWeek)reader.ReadByte();
                            days.Add(day);
                        }


                        // The blocks are matched to weekdays only by dictionary enumeration order,
                        // the same order Serialize walks. Reading fills whichever list comes next,
                        // not a key stored in the data.
                        foreach (List<WorkingTimeFrame> frame in timeFrames.Values)
                        {
                            frame.Clear();
                            count = reader.ReadInt32();
                            for (int idx = 0; idx < count; idx++)
                            {
                                var length = reader.ReadInt32();
                                var dayrangeData = reader.ReadBytes(length);
                                WorkingTimeFrame dayRange = new WorkingTimeFrame();
                                dayRange.Deserialize(dayrangeData);
                                frame.Add(dayRange);
                            }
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

        public int CompareTo(object obj)
        {
            // Null or any other type compares as greater than nothing, returning 1.
            if (!(obj is WorkingDailyData w)) return 1;
            return CompareTo(w);
        }

        public int CompareTo(WorkingDailyData other)
        {
            var res = CollectionComparer.CompareLists(days, other.days);
            if (res != 0) return res;
            return CollectionComparer.CompareDictionaries(timeFrames, other.timeFrames);
        }
    }
}
