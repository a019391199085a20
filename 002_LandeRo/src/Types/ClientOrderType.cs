namespace LandeRo.Types
{
    public enum ClientOrderType : byte
    {
        UNKNOWN = 0,
        LIMIT,
        MARKET,
        STOP_LIMIT,
        STOP_MARKET,
        POST_ONLY,
        OCO,
    }
}
