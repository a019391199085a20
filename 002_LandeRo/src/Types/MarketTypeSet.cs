/*
 * Stores a set of market types as bits of one int, with bit n standing for the enum value n. Every
 * change returns a new set. Any path that computes a mask through GetMaskFor throws on UNKNOWN.
 * Count and the enumerator both begin at bit 1, so bit 0 is never counted or yielded.
 * default(MarketTypeSet) is the empty set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace LandeRo.Types
{
    /// <summary>
    /// Immutable set of MarketType values
    /// </summary>
    public readonly struct MarketTypeSet : IEnumerable<MarketType>
    {
        private readonly int _setMask;

        public MarketTypeSet(MarketType marketType)
        {
            _setMask = GetMaskFor(marketType);
        }

        /// <summary>
        /// Возвращает набор, отличающийся от текущего добавлением элемента marketType.
        /// Если элемент присутствует в других наборах, он будет включён и в новый набор.
        /// </summary>
        public MarketTypeSet Plus(MarketType marketType)
        {
            return new MarketTypeSet(_setMask | GetMaskFor(marketType));
        }

        /// <summary>
        /// Возвращает набор, отличающийся от текущего отсутствием элемента marketType и содержащий
        /// остальные элементы.
        /// Если элемент присутствует в других наборах, это на результат операции не повлияет.
        /// </summary>
        public MarketTypeSet Minus(MarketType marketType)
        {
            return new MarketTypeSet(_setMask & ~GetMaskFor(marketType));
        }

        /// <summary>
        /// An empty array gives an empty set, and duplicate values fold into one bit.
        /// </summary>
        public MarketTypeSet(params MarketType[] marketTypes)
        {
            var setMask = 0;
            foreach (var marketType in marketTypes)
            {
                setMask |= GetMaskFor(marketType);
            }

            _setMask = setMask;
        }

        public MarketTypeSet(IEnumerable<MarketType> marketTypes)
        {
            var setMask = 0;
            foreach (MarketType marketType in marketTypes)
            {
                setMask |= GetMaskFor(marketType);
            }

            _setMask = setMask;
        }

        /// <summary>
        /// Used by Plus and Minus to wrap a mask that is already computed.
        /// </summary>
        private MarketTypeSet(int setMask)
        {
            _setMask = setMask;
        }

        public bool IsEmpty => _setMask == 0;

        public int Count
        {
            get
            {
                var count = 0;
                // For example, mask 0b1010 counts bits 1 and 3 and returns 2.
                for (var mask = _setMask >> 1; mask != 0; mask >>= 1)
                {
                    if ((mask & 1) == 1)
                    {
                        ++count;
                    }
                }
                return count;
            }
        }

        public bool Contains(MarketType marketType) => (_setMask & GetMaskFor(marketType)) != 0;

        /// <summary>
        /// Walks the whole set. When the count is not 1, the out value is UNKNOWN for an empty set,
        /// or the last element for larger sets.
        /// </summary>
        public bool ContainsSingle(out MarketType marketType)
        {
            var count = 0;
            var first = MarketType.UNKNOWN;
            foreach (var mt in this)
            {
                ++count;
                first = mt;
            }

            marketType = first;
            return count == 1;
        }

        private static int GetMaskFor(MarketType marketType)
        {
            if (marketType == MarketType.UNKNOWN)
            {
                throw new InvalidOperationException($"Invalid {nameof(marketType)} value: {marketType}");
            }

            // For example, a value of 3 gives the mask 8.
            return 1 << (byte)marketType;
        }

        #region IEnumerable<MarketType>

        public IEnumerator<MarketType> GetEnumerator() => new MarketTypesEnumerator(_setMask);
        IEnumerator IEnumerable.GetEnumerator() => new MarketTypesEnumerator(_setMask);

        private struct MarketTypesEnumerator : IEnumerator<MarketType>
        {
            private readonly int _setMask;
            /// <summary>
            /// This is 0 before the first MoveNext call. Each call advances it to the next set bit.
            /// </summary>
            private int _index;  // in fact, it is MarketType

            internal MarketTypesEnumerator(int setMask)
            {
                _setMask = setMask;
                _index = 0;
            }

            public MarketType Current => (MarketType)_index;
            object IEnumerator.Current => Current;

            public bool MoveNext()
            {
                // Trace with mask 0b1010. The first call shifts by 1 and stops at index 1. The
                // second call shifts by 2, passes index 2 and stops at index 3.
                for (var mask = _setMask >> (_index + 1); mask != 0; mask >>= 1)
                {
                    ++_index;
                    if ((mask & 1) == 1)
                    {
                        return true;
                    }
                }

                // special case for empty set or set containing (or equal) UNKNOWN
                if (_setMask >> _index == 0 && _index != 0)
                {
                    return false;
                }

                ++_index;
                return false;
            }

            public void Reset()
            {
                _index = 0;
            }

            public void Dispose() { /* nothing to do */ }
        }

        #endregion IEnumerable<MarketType>

        #region Interchange with string & C# implicit conversions

        /// <summary>
        /// Produces enum names separated by ", ", for example "A, B". An empty set gives an empty
        /// string.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            foreach (var marketType in this)
            {
                if (sb.Length > 0)
                {
                    sb.Append(", ");
                }

                sb.Append(marketType);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Converting UNKNOWN throws, like the matching constructor.
        /// </summary>
        public static implicit operator MarketTypeSet(MarketType marketType) => new MarketTypeSet(marketType);

        #endregion Interchange with string & C# implicit conversions
    }
}
