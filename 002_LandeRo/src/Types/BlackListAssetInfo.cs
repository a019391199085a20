/*
 * Two value types implementing blacklist interfaces. One pairs a market type and asset with a time
 * range, and the other omits the range.
 */
using LandeRo.Types;

namespace LandeRo.Structs
{
    public struct BlackListAssetInfo : IBlackListAssetInfo
    {
        public MarketType MarketType { get; set; }

        public string Asset { get; set; }

        public long FromTimeStamp { get; set; }

        public long ToTimeStamp { get; set; }
    }

    public struct BlackListAsset : IBlackListAsset
    {
        public MarketType MarketType { get; set; }
        public string Asset { get; set; }
    }
}
