namespace LandeRo.Types
{
    public enum PositionModeType : byte
    {
        ONE_WAY,
    }
}
