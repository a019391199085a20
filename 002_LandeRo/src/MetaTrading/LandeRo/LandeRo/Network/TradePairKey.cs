/*
 * Identifies a pair of asset names so it can serve as a key in hash-based collections. The factory
 * turns null names into empty strings, the constructor computes the hash once, and equality
 * compares both names with ordinal string comparison.
 */
namespace LandeRo.Network
{
    public readonly struct TradePairKey
    {
        public readonly string baseAsset, quoteAsset;

        /// <summary>
        /// Caching hash value lets us have faster <see cref="Equals(LandeRo.Network.TradePairKey)"/> and
        /// <see cref="Equals(object)"/> implementations.
        /// </summary>
        private readonly int _hash;

        public static TradePairKey GetTradePairKey(string baseAsset, string quoteAsset)
        {
            // A null name becomes an empty one, so null and "" give equal keys and the constructor
            // never hashes null.
            return new TradePairKey(baseAsset ?? "", quoteAsset ?? "");
        }

        private TradePairKey(string baseAsset, string quoteAsset)
        {
            this.baseAsset = baseAsset;
            this.quoteAsset = quoteAsset;
            long num = baseAsset.GetHashCode();
            // Multiplies the base hash by 33 (shift by 5, plus itself) in 64 bits, truncates to
            // int, then XORs the quote hash; e.g. hashes 1 and 2 give 33 ^ 2 = 35.
            _hash = (int)((num << 5) + num) ^ quoteAsset.GetHashCode();
        }

        #region Equality methods

        public override int GetHashCode()
        {
            return _hash;
        }

        public override bool Equals(object that)
        {
            if (that == null)
                return false;
            if (that is TradePairKey)
                return ((TradePairKey)that).baseAsset == baseAsset && ((TradePairKey)that).quoteAsset == quoteAsset;
            return false;
        }

        public bool Equals(TradePairKey obj)
        {
            // Only the names are compared, not the cached hash; a default-constructed key has null
            // names and so equals only another default key.
            return obj.baseAsset == baseAsset && obj.quoteAsset == quoteAsset;
        }

        public static bool operator ==(TradePairKey a, TradePairKey b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(TradePairKey a, TradePairKey b)
        {
            return !a.Equals(b);
        }

        #endregion

        public override string ToString()
        {
            return $"TradePairKey['{baseAsset}', '{quoteAsset}']";
        }
    }
}
