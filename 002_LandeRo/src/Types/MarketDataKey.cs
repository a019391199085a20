namespace LandeRo.Types
{
    public readonly struct MarketDataKey
    {
        public readonly byte marketType;
        public readonly string symbol;

        private readonly int _hash;

        public static MarketDataKey GetKey(byte marketType, string symbol)
        {
            return new MarketDataKey(marketType, symbol ?? "");
        }

        private MarketDataKey(byte marketType, string symbol)
        {
            this.marketType = marketType;
            this.symbol = symbol;
            _hash = ((marketType << 5) + marketType) ^ symbol.GetHashCode();
        }

        #region Equality methods

        public override int GetHashCode()
        {
            return _hash;
        }

        public override bool Equals(object that)
        {
            return that is MarketDataKey key && Equals(key);
        }

        public bool Equals(MarketDataKey obj)
        {
            return obj.marketType == marketType && obj.symbol == symbol;
        }

        public static bool operator ==(MarketDataKey a, MarketDataKey b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(MarketDataKey a, MarketDataKey b)
        {
            return !a.Equals(b);
        }

        #endregion

        public override string ToString()
        {
            return $"MarketDataKey[{(MarketType)marketType}, '{symbol}']";
        }
    }
}
