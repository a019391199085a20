namespace LandeRo.Utils
{
    public enum PacketsOverloadLevel
    {
        MEDIUM = 0,
        HIGH = 1,
    }
}
