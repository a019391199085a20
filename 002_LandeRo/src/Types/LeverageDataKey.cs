namespace LandeRo.Types
{
    public readonly struct LeverageDataKey
    {
        public readonly byte marketType;
        public readonly string symbol;
        public readonly byte leverageType;

        private readonly int _hash;

        public static LeverageDataKey GetKey(byte marketType, string symbol, byte leverageType)
        {
            return new LeverageDataKey(marketType, symbol ?? "", leverageType);
        }

        private LeverageDataKey(byte marketType, string symbol, byte leverageType)
        {
            this.marketType = marketType;
            this.symbol = symbol;
            this.leverageType = leverageType;
            int hash1 = ((marketType << 5) + marketType) ^ symbol.GetHashCode();
            _hash = ((hash1 << 5) + hash1) ^ leverageType;
        }

        #region Equality methods

        public override int GetHashCode()
        {
            return _hash;
        }

        public override bool Equals(object that)
        {
            return that is LeverageDataKey key && Equals(key);
        }

        public bool Equals(LeverageDataKey obj)
        {
            return obj.marketType == marketType && obj.symbol == symbol && obj.leverageType == leverageType;
        }

        public static bool operator ==(LeverageDataKey a, LeverageDataKey b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(LeverageDataKey a, LeverageDataKey b)
        {
            return !a.Equals(b);
        }

        #endregion

        public override string ToString()
        {
            return $"LeverageDataKey[{(MarketType)marketType}, '{symbol}', {(LeverageType)leverageType}]";
        }
    }
}
