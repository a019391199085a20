namespace LandeRo.Types
{
    public enum PositionStatus : byte
    {
        UNKNOWN = 0,
        OPEN,
        CLOSED,
    }
}
