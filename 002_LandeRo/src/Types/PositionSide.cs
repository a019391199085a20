namespace LandeRo.Types
{
    public enum PositionSide : byte
    {
        UNKNOWN = 0,
        BOTH,
        LONG,
        SHORT,
    }
}
