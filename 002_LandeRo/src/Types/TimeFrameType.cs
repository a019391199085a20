namespace LandeRo.Types
{
    public enum TimeFrameType
    {
        SEC,
        MIN,
        HOUR,
    }
}
