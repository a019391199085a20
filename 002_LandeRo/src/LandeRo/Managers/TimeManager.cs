/*
 * Tracks, for each market type, the offset between exchange time and local time and when that
 * offset was last refreshed. Both values live in arrays indexed by the enum's integer value. The
 * time-delta array doubles as a validity map, and every accessor checks the market against it
 * before reading. The class attribute marks any use of it as a build error.
 */
using System;
using System.Linq;
using LandeRo.Types;

namespace LandeRo.Utils
{
    [Obsolete("", true)]
    public class TimeManager
    {
        /// <summary>
        /// Sentinel stored in the time-delta slot of every market type not passed to the
        /// constructor.
        /// </summary>
        private const long InvalidMarket = long.MinValue;

        private readonly long[] _timeDelta;
        private readonly long[] _hostTime;

        [Obsolete("Use GetTimeDeltaFor(MarketType) instead", true)]
        public long TimeDelta => GetTimeDeltaFor(MarketType.SPOT);

        [Obsolete("Use GetLastUpdateTime(MarketType) instead", true)]
        public long LastUpdateTime => GetLastUpdateTime(MarketType.SPOT);

        public TimeManager(MarketType[] validMarkets)
        {
            // Arrays cover every enum value up to the largest valid market; for example, valid
            // markets with integer values 0 and 3 give size 4, with slots 1 and 2 left as the
            // sentinel. An empty array makes Max throw InvalidOperationException.
            var size = (int)validMarkets.Max() + 1;

            _timeDelta = new long[size];
            _hostTime = new long[size];

            Array.Fill(_timeDelta, InvalidMarket);

            foreach (var marketType in validMarkets)
            {
                _timeDelta[(int)marketType] = 0;
            }
        }

        public long GetTimeDeltaFor(MarketType marketType)
        {
            var idx = ValidIndexFrom(marketType);
            return _timeDelta[idx];
        }

        public long GetLastUpdateTime(MarketType marketType)
        {
            var idx = ValidIndexFrom(marketType);
            return _hostTime[idx];
        }

        private int ValidIndexFrom(MarketType marketType)
        {
            var idx = (int)marketType;

            // Rejects indexes past the arrays and market types still holding the sentinel; host
            // times are checked through the time-delta slot as well.
            if (idx >= _timeDelta.Length || InvalidMarket == _timeDelta[idx])
                throw new ArgumentOutOfRangeException($"Invalid marketType: {marketType} ({idx})");

            return idx;
        }

        private long UpdateHostTime(int index)
        {
            return _hostTime[index] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        public long UpdateTimeDelta(MarketType marketType, long exchangeTime)
        {
            var idx = ValidIndexFrom(marketType);
            // Host time is recorded before the exchange time is checked, so a failed update still
            // counts as the latest update.
            var hostTime = UpdateHostTime(idx);

            if (exchangeTime > 0)
            {
                // For example, exchange time 1,000,500 ms against host time 1,000,000 ms stores a
                // delta of 500; a zero or negative exchange time is treated as failure and resets
                // the delta to 0.
                return _timeDelta[idx] = exchangeTime - hostTime;
            }

            LandeRoUtils.MTLog(MTLogLevel.WARNING,
                $"Something went wrong during exchange {marketType} time update, time delta sets to 0.");

            _timeDelta[idx] = 0;
            return 0;
        }

        [Obsolete("Use UpdateTimeDelta(MarketType, ...) instead", true)]
        public void UpdateTimeDelta(long exchangeTime)
        {
            UpdateTimeDelta(MarketType.SPOT, exchangeTime);
        }

        public long GetHostTimePlusDelta(MarketType marketType)
        {
            var idx = ValidIndexFrom(marketType);

            var timeDelta = _timeDelta[idx];
            // Adding the stored delta to the current clock estimates exchange time now, not at the
            // last update.
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + timeDelta;
        }

        [Obsolete("Use GetHostTimePlusDelta(MarketType) instead", true)]
        public long GetHostTimePlusDelta()
        {
            return GetHostTimePlusDelta(MarketType.SPOT);
        }
    }
}
