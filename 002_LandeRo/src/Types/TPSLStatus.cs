namespace LandeRo.Types
{
    public enum TPSLStatus : byte
    {
        REAL,
        VIRTUAL,
    }
}
