namespace LandeRo.Utils
{
    public enum WorkingScheduleType : byte
    {
        WEEKLY = 0,
        DAILY = 1,
    }
}
