/*
 * Holds a working-hours schedule (weekly or per-day time frames plus two flags) and converts it to
 * and from a length-prefixed binary form and JSON. Default builds an all-week 9:00–23:00 schedule,
 * and SetWorkingTime adds a window that starts now and lasts a given number of milliseconds.
 * Serialize and Deserialize must keep the same field order, because the weekly and daily parts are
 * read back using the length written before each. CompareTo orders instances by filter flag,
 * schedule type, then the weekly and daily data.
 */
using System;
using System.IO;
using LandeRo.Utils;
using Newtonsoft.Json;

namespace LandeRo.Network
{
    /// <summary>
    /// Comparison ignores stopIfOutOfWorkingTime, so two instances differing only in that flag
    /// compare as 0.
    /// </summary>
    public class WorkingHoursData : NetworkData, IComparable, IComparable<WorkingHoursData>
    {
        public readonly WorkingWeeklyData weeklyData = new WorkingWeeklyData();
        public readonly WorkingDailyData dailyData = new WorkingDailyData();

        public bool useFilter;
        public WorkingScheduleType scheduleType;

        public bool stopIfOutOfWorkingTime;

        /// <summary>
        /// A new instance is built on each get, so callers can change the result freely; useFilter
        /// is left false.
        /// </summary>
        public static WorkingHoursData Default
        {
            get
            {
                WorkingHoursData data = new WorkingHoursData
                {
                    scheduleType = WorkingScheduleType.WEEKLY
                };

                data.weeklyData.days.AddRange(new[]
                {
                    DayOfWeek.Monday,
                    DayOfWeek.Tuesday,
                    DayOfWeek.Wednesday,
                    DayOfWeek.Thursday,
                    DayOfWeek.Friday,
                    DayOfWeek.Saturday,
                    DayOfWeek.Sunday
                });

                data.dailyData.days.AddRange(new[]
                {
                    DayOfWeek.Monday,
                    DayOfWeek.Tuesday,
                    DayOfWeek.Wednesday,
                    DayOfWeek.Thursday,
                    DayOfWeek.Friday,
                    DayOfWeek.Saturday,
                    DayOfWeek.Sunday
                });

                data.weeklyData.timeFrames.Add(new WorkingTimeFrame() {from = new TimeSpan(9, 0, 0), to = new TimeSpan(23, 0, 0)});

                // Adds the same 9:00–23:00 frame to every list the daily data already holds.
                foreach (var frame in data.dailyData.timeFrames.Values)
                {
                    frame.Add(new WorkingTimeFrame() {from = new TimeSpan(9, 0, 0), to = new TimeSpan(23, 0, 0)});
                }

                return data;
            }
        }

        /// <summary>
        /// workingTime is in milliseconds, added to TimeOffset.UtcNow and read as Unix time, so
        /// weekdays and times are UTC. It adds to the existing daily days and frames rather than
        /// replacing them.
        /// </summary>
        public void SetWorkingTime(long workingTime)
        {
            useFilter = true;
            scheduleType = WorkingScheduleType.DAILY;
            long utcNow = TimeOffset.UtcNow;
            var fromTime = DateTimeOffset.FromUnixTimeMilliseconds(utcNow);
            var toTime = DateTimeOffset.FromUnixTimeMilliseconds(utcNow + workingTime);
            var dayFrom = fromTime.DayOfWeek;
            var dayTo = toTime.DayOfWeek;
            // Example of the split: now Monday 22:00, workingTime 14,400,000 (4 h) ends Tuesday
            // 02:00, giving Monday 22:00–24:00 and Tuesday 0:00–2:00. Monday 10:00 plus 2 h stays
            // on one day as 10:00–12:00.
            if (dayFrom == dayTo)
            {
                dailyData.days.AddRange(new[]
                {
                    dayFrom
                });
                dailyData.timeFrames[dayFrom].Add(new WorkingTimeFrame() { from = fromTime.TimeOfDay, to = toTime.TimeOfDay });
            }
            else
            {
                dailyData.days.AddRange(new[]
                {
                    dayFrom,
                    dayTo
                });

                dailyData.timeFrames[dayFrom].Add(new WorkingTimeFrame() { from = fromTime.TimeOfDay, to = new TimeSpan(24, 0, 0) });
                dailyData.timeFrames[dayTo].Add(new WorkingTimeFrame() { from = new TimeSpan(0, 0, 0), to = toTime.TimeOfDay });
            }
            
        }

        /// <summary>
        /// Reads: bool filter flag, schedule byte, Int32 length and weekly bytes, Int32 length and
        /// daily bytes, bool stop flag. On any exception it logs and returns false, but fields read
        /// before the failure keep their new values.
        /// </summary>
        public override bool Deserialize(byte[] data)
        {
            using (MemoryStream memory = new MemoryStream(data))
            {
                using (BinaryReader reader = new BinaryReader(memory))
                {
                    try
                    {
                        useFilter = reader.ReadBoolean();
                        scheduleType = (WorkingScheduleType)reader.ReadByte();
                        var length = reader.ReadInt32();
                        var weeklyData = reader.ReadBytes(length);
                        this.weeklyData.Deserialize(weeklyData);
                        length = reader.ReadInt32();
                        var dailyData = reader.ReadBytes(length);
                        this.dailyData.Deserialize(dailyData);
                        stopIfOutOfWorkingTime = reader.ReadBoolean();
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

        /// <summary>
        /// Writes the same layout that Deserialize reads. If an exception occurs it is logged and
        /// the bytes written so far are still returned.
        /// </summary>
        public override byte[] Serialize()
        {
            using (MemoryStream memory = new MemoryStream())
            {
                using (BinaryWriter writer = new BinaryWriter(memory))
                {
                    try
                    {
                        writer.Write(useFilter);
                        writer.Write((byte)scheduleType);
                        var weeklyData = this.weeklyData.Serialize();
                        writer.Write(weeklyData.Length);
                        writer.Write(weeklyData);
                        // The variable is reused here and now holds the daily data bytes.
                        weeklyData = this.dailyData.Serialize();
                        writer.Write(weeklyData.Length);
                        writer.Write(weeklyData);
                        writer.Write(stopIfOutOfWorkingTime);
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

        public static WorkingHoursData FromJson(string json)
        {
            return JsonConvert.DeserializeObject<WorkingHoursData>(json);
        }

        /// <summary>
        /// Anything that is not a WorkingHoursData, null included, makes this instance sort after
        /// it.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (!(obj is WorkingHoursData w)) return 1;
            return CompareTo(w);
        }

        /// <summary>
        /// other must not be null. Order is useFilter (false first), then the schedule type's enum
        /// value, then weekly data, then daily data; the first non-zero result decides.
        /// </summary>
        public int CompareTo(WorkingHoursData other)
        {
            var res = useFilter.CompareTo(other.useFilter);
            if (res != 0) return res;
            res = scheduleType.CompareTo(other.scheduleType);
            if (res != 0) return res;
            res = weeklyData.CompareTo(other.weeklyData);
            if (res != 0) return res;
            return dailyData.CompareTo(other.dailyData);
        }
    }
}
