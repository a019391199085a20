namespace LandeRo.Types
{
    public enum AlgorithmGroupType : byte
    {
        AVERAGES,
        SHOT,
        DEPTH_SHOT,
        SIGNALS,
        MARKET_WATCHER,
        MARKET_SAVER,
    }
}
