using LandeRo.Types;
using System;

namespace LandeRo.Structs
{
    /// <summary>
    /// Per-exchange dust settings: whether dust is recognised or converted, the single market type
    /// it applies to, the target asset and how often conversion may run.
    /// </summary>
    public class DustSettings
    {
        public bool IsDustRecognitionSupported;

        public bool IsDustConvertSupported;

        public MarketType DustMarketType;

        public string ConvertToAsset;

        public string[] MainQuoteAssets;

        public int ConvertTimesPerInterval;

        public TimeSpan ConvertInterval;

        public bool IsDustSupportedByMarketType(MarketType marketType)
        {
            return marketType == DustMarketType;
        }

        public bool IsConvertToAsset(string asset)
        {
            // The comparison is ordinal and ignores case. Two nulls count as equal.
            return String.Equals(asset, ConvertToAsset, StringComparison.OrdinalIgnoreCase);
        }
    }
}
