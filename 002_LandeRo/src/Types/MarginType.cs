namespace LandeRo.Types
{
    public enum MarginType : byte
    {
        UNKNOWN = 0,
        CROSS,
        ISOLATED,
    }
}
