namespace LandeRo.Types
{
    public enum LeverageType : byte
    {
        UNKNOWN = 0,
    }
}
