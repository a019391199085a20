namespace LandeRo.Types
{
    public enum TradingPerformanceTimeFrame : long
    {
        H1 = 3600000,
        BASE_LINE = long.MaxValue,
    }
}
