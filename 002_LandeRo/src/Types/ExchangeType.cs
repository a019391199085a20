namespace LandeRo.Types
{
    public enum ExchangeType : byte
    {
        NONE = 0,
        BINANCE,
        BYBIT,
        OKX,
        SPOT,
        DEMO,
        GATE_IO,
        Mexc,
        Bitget,
        BINANCE_FUTURES,
    }
}
