namespace LandeRo.Types
{
    public enum OrderType : byte
    {
        UNKNOWN = 0,
        LIMIT,
        MARKET,
        STOP_LIMIT,
        STOP_MARKET,
        POST_ONLY,
        LIMIT_MAKER,
        LIQUIDATION,
        UNMANAGED,
    }
}
