namespace LandeRo.Types
{
    public enum BlackListFilterType
    {
        MARKET,
        QUOTE,
        SYMBOL,
    }
}
