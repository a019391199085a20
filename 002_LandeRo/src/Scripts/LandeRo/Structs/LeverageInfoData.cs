/*
 * Stores per-symbol leverage settings, maximum leverage and risk limits in three concurrent
 * dictionaries. It packs them into LeverageInfoUpdateData, either for one market, symbol and
 * leverage type, or for everything. Leverage and risk limit entries are keyed by market, symbol
 * and leverage type, while maximum leverage has no leverage type in its key. Each setter
 * overwrites by key, so the last value set for a key wins.
 */
using System.Collections.Concurrent;
using LandeRo.Network;
using LandeRo.Types;

namespace LandeRo.Structs
{
    /*
     * leverages - (symbol,(type,leverageSetting))
     * maxLeverages - (symbol,maxLeverage)
     * riskLimits - (symbol,(type,riskLimitValue))
     */
    public class LeverageInfoData
    {
        private ConcurrentDictionary<LeverageDataKey, int> _leverages;
        private ConcurrentDictionary<MarketDataKey, int> _maxLeverages;
        private ConcurrentDictionary<LeverageDataKey, double> _riskLimits; 

        public LeverageInfoData()
        {
            _leverages = new ConcurrentDictionary<LeverageDataKey, int>();
            _maxLeverages = new ConcurrentDictionary<MarketDataKey, int>();
            _riskLimits = new ConcurrentDictionary<LeverageDataKey, double>();
        }

        public void AddOrUpdateLeverage(MarketType marketType, string symbol, LeverageType leverageType, int leverage)
        {
            // The enums are narrowed to byte to build the key. Every getter builds its key the
            // same way, so a setter and a getter given the same arguments reach the same entry.
            var key = LeverageDataKey.GetKey((byte)marketType, symbol, (byte)leverageType);
            _leverages[key] = leverage;
        }

        public void AddOrUpdateMaxLeverage(MarketType marketType, string symbol, int maxLeverage)
        {
            var key = MarketDataKey.GetKey((byte)marketType, symbol);
            _maxLeverages[key] = maxLeverage;
        }

        public void AddOrUpdateRiskLimit(MarketType marketType, string symbol, LeverageType leverageType, double limit)
        {
            var key = LeverageDataKey.GetKey((byte)marketType, symbol, (byte)leverageType);
            _riskLimits[key] = limit;
        }

        public bool TryGetLeverage(MarketType marketType, string symbol, LeverageType leverageType, out int leverage)
        {
            var key = LeverageDataKey.GetKey((byte)marketType, symbol, (byte)leverageType);
            if (_leverages.TryGetValue(key, out leverage))
            {
                return true;
            }

            // On a miss, leverage is set to 1, the same default that TryGetMaxLeverage uses, while
            // TryGetRiskLimit falls back to 0.
            leverage = 1;
            return false;
        }

        public bool TryGetRiskLimit(MarketType marketType, string symbol, LeverageType leverageType, out double limit)
        {
            var key = LeverageDataKey.GetKey((byte)marketType, symbol, (byte)leverageType);
            if (_riskLimits.TryGetValue(key, out limit))
            {
                return true;
            }

            limit = 0;
            return false;
        }

        public bool TryGetMaxLeverage(MarketType marketType, string symbol, out int maxLeverage)
        {
            var key = MarketDataKey.GetKey((byte)marketType, symbol);
            if (_maxLeverages.TryGetValue(key, out maxLeverage))
            {
                return true;
            }

            maxLeverage = 1;
            return false;
        }

        public bool TryGetLeverageInfoUpdateData(MarketType marketType, string symbol,
            LeverageType leverageType, out LeverageInfoUpdateData leverageInfoUpdateData)
        {
            var marketDataKey = MarketDataKey.GetKey((byte)marketType, symbol);
            var leverageDataKey = LeverageDataKey.GetKey((byte)marketType, symbol, (byte)leverageType);

            // A fresh object is always created, so the out value is never null, even on a false
            // return. By then it may already hold the max leverage and risk limit entries.
            leverageInfoUpdateData = new LeverageInfoUpdateData();
            
            if (!_maxLeverages.TryGetValue(marketDataKey, out var maxLeverage))
            {
                // return false if max leverage is not found
                return false;
            }

            leverageInfoUpdateData.maxLeverages[marketDataKey] = maxLeverage;
            
            // The risk limit is optional: it is copied when present but does not change the return
            // value.
            if (_riskLimits.TryGetValue(leverageDataKey, out var riskLimit))
            {
                leverageInfoUpdateData.riskLimits[leverageDataKey] = riskLimit;
            }
            
            // The result is true only when both the max leverage and the leverage exist. If the
            // max leverage is set but the leverage is not, false is returned after the max
            // leverage and any risk limit have already been filled in.
            if (_leverages.TryGetValue(leverageDataKey, out var leverage))
            {
                leverageInfoUpdateData.leverages[leverageDataKey] = leverage;
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Copies all three stores into one new update object. Enumerating a ConcurrentDictionary
        /// does not block writers, so an entry added or changed during the copy may or may not
        /// appear.
        /// </summary>
        public LeverageInfoUpdateData GetLeverageInfoUpdateData()
        {
            var leverageInfoUpdateData = new LeverageInfoUpdateData();

            foreach (var keyValue in _maxLeverages)
            {
                leverageInfoUpdateData.maxLeverages[keyValue.Key] = keyValue.Value;
            }
            
            foreach (var keyValue in _leverages)
            {
                leverageInfoUpdateData.leverages[keyValue.Key] = keyValue.Value;
            }
            
            foreach (var keyValue in _riskLimits)
            {
                leverageInfoUpdateData.riskLimits[keyValue.Key] = keyValue.Value;
            }

            return leverageInfoUpdateData;
        }
    }
}
