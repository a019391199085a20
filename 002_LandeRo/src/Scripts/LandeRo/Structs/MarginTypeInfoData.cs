using System.Collections.Concurrent;
using LandeRo.Network;
using LandeRo.Types;

namespace LandeRo.Structs
{
    public class MarginTypeInfoData
    {
        private ConcurrentDictionary<MarketDataKey, MarginType> _marginTypes;

        public MarginTypeInfoData()
        {
            _marginTypes = new ConcurrentDictionary<MarketDataKey, MarginType>();
        }

        public void AddOrUpdate(MarketType marketType, string symbol, MarginType marginType)
        {
            var key = MarketDataKey.GetKey((byte)marketType, symbol);
            _marginTypes[key] = marginType;
        }

        public bool TryGetValue(MarketType marketType, string symbol, out MarginType marginType)
        {
            var key = MarketDataKey.GetKey((byte)marketType, symbol);
            return _marginTypes.TryGetValue(key, out marginType);
        }

        public bool TryGetMarginTypeInfoUpdateData(MarketType marketType, string symbol,
            out MarginTypeInfoUpdateData marginTypeInfoUpdateData)
        {
            var key = MarketDataKey.GetKey((byte)marketType, symbol);

            marginTypeInfoUpdateData = new MarginTypeInfoUpdateData();

            if (!_marginTypes.TryGetValue(key, out var marginType))
            {
                return false;
            }

            marginTypeInfoUpdateData.marginTypes[key] = marginType;
            return true;
        }

        public MarginTypeInfoUpdateData GetMarginTypeInfoUpdateData()
        {
            var marginTypeInfoUpdateData = new MarginTypeInfoUpdateData();

            foreach (var keyValue in _marginTypes)
            {
                marginTypeInfoUpdateData.marginTypes[keyValue.Key] = keyValue.Value;
            }

            return marginTypeInfoUpdateData;
        }
    }
}
