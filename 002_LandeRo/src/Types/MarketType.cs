namespace LandeRo.Types
{
    public enum MarketType : byte
    {
        UNKNOWN = 0,
        SPOT,
        MARGIN,
        FUTURES,
        DELIVERY,
        ALL,
    }
}
