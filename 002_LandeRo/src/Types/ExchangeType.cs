namespace LandeRo.Types
{
    public enum ExchangeType : byte
    {
        NONE = 0,
        BINANCE,
        BYBIT,
        OKX,
    }
}
