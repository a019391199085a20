using System;
using LandeRo.Types;

namespace LandeRo.Network {
    /// <summary>
    /// TradingPerformanceKey is a struct designed to house traditionally non-derivetive information regarding a TradingPerformance
    /// MarketType, symbol, and algorithmId are considered Identifiers of the Performance
    /// </summary>
    public readonly struct TradingPerformanceKey {
        public readonly byte marketType;
        public readonly string symbol;
        public readonly long algorithmId;
        /// <summary>
        /// The hash is computed once, which is valid because every field is readonly.
        /// </summary>
        private readonly int _hash;

    	public static TradingPerformanceKey GetKey(byte marketType, string symbol, long algorithm)
    	{
            // Lowercasing here, the only path to the constructor, makes keys match regardless of
            // symbol case. A null symbol throws at this point.
            return new TradingPerformanceKey(marketType,symbol.ToLower(),algorithm);
    	}

        /// <summary>
        /// Constructor needs to include marketType within hash in case there are two symbols with the same name between spot and futures
        /// </summary>
        private TradingPerformanceKey(byte marketType, string symbol, long algorithm) {
            this.marketType = marketType;
            this.symbol = symbol;
            this.algorithmId = algorithm;
            // Precedence makes this (marketType * 33) ^ symbolHash, because + binds tighter than
            // ^. For example, marketType 2 gives 66 before the XOR. The result is multiplied by 33
            // again and XORed with the algorithm hash.
            int hash1 = (marketType << 5) + marketType ^ ((symbol != null) ? symbol.GetHashCode() : 0);
            this._hash = ((hash1 << 5) + hash1) ^ algorithm.GetHashCode();
        }

        public override int GetHashCode() {
            return this._hash;
        }

    	public override bool Equals(object that) {
    		return that is TradingPerformanceKey key && marketType == (key).marketType && symbol == (key).symbol && algorithmId == (key).algorithmId;
    	}

        public bool Equals(TradingPerformanceKey obj) {
            return this.marketType == obj.marketType && this.symbol == obj.symbol && this.algorithmId == obj.algorithmId;
    	}

        public static bool operator ==(TradingPerformanceKey a, TradingPerformanceKey b) {
            return a.Equals(b);
        }

        public static bool operator !=(TradingPerformanceKey a, TradingPerformanceKey b) {
            return !a.Equals(b);
        }
        public override string ToString() {
            return string.Format("[{0}, '{1}', {2}]", (MarketType)marketType,symbol.ToUpper(),algorithmId);
        }
    }
}
