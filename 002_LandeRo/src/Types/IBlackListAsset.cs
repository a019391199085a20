namespace LandeRo.Types
{
    public interface IBlackListAsset
    {
        MarketType MarketType { get; }

        string Asset { get; }
    }
}
