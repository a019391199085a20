namespace LandeRo.Types
{
    public enum TradeRequestCommand : byte
    {
        GetTrades,
        GetTradesBatch,
        Cancel,
        GetData,
    }
}
