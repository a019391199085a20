/*
 * Collects order-book depth changes between sends, so that many updates leave only the latest
 * quantity per price. The caller feeds updates through ApplyUpdate. It polls ShouldSendData
 * against a stopwatch, then takes a snapshot with GetDepthUpdateData and uses Clear and Restart to
 * begin the next window. SetPacketsOveloadLevel stretches the send interval under heavy load.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using LandeRo.Network;
using LandeRo.Utils;

namespace LandeRo.Structs
{
    public class DepthUpdateBuffer
    {
        private const long HIGH_PACKETS_OVERLOAD_LEVEL_SEND_TIME_PERIOD = 1000;
        private const long MEDIUM_PACKETS_OVERLOAD_LEVEL_SEND_TIME_PERIOD = 500;
        private const long PACKETS_OVERLOAD_LEVEL_CHECK_TIME_PERIOD = 10000;

        /// <summary>
        /// Keyed by exact double price. A later update for the same price replaces the earlier
        /// quantity, and a zero quantity is stored like any other value.
        /// </summary>
        private readonly Dictionary<double, double> _asks = new Dictionary<double, double>();
        private readonly Dictionary<double, double> _bids = new Dictionary<double, double>();

        private Stopwatch _sw = new Stopwatch();

        private long _eventTime;

        /// <summary>
        /// Starts at 500 ms and becomes 1000 ms only when the level is HIGH.
        /// </summary>
        private long _sendTimePeriod = 500;
        
        public bool IsBuffering { get; private set; }

        public bool ShouldSendData => _sw.ElapsedMilliseconds >= _sendTimePeriod;

        public bool ShouldCheckPacketsOverloadLevel
        {
            get
            {
                // This is true before the stopwatch has run, or within the first millisecond after
                // Restart, and again once 10 seconds have passed.
                return _sw.ElapsedMilliseconds == 0 || _sw.ElapsedMilliseconds >= PACKETS_OVERLOAD_LEVEL_CHECK_TIME_PERIOD;
            }
        }

        public PacketsOverloadLevel PacketsOverloadLevel { get; private set; }

        public void Start()
        {
            IsBuffering = true;
            _sw.Start();
        }

        /// <summary>
        /// Resets the elapsed time to zero and keeps it running. The buffered levels stay until
        /// Clear is called.
        /// </summary>
        public void Restart()
        {
            _sw.Restart();
        }

        /// <summary>
        /// Pauses without resetting, so a later Start resumes the elapsed count.
        /// </summary>
        public void Stop()
        {
            IsBuffering = false;
            _sw.Stop();
        }

        /// <summary>
        /// Each entry is read as [price, quantity], and an entry with fewer than two elements
        /// throws. Only the most recent eventTime is kept.
        /// </summary>
        public void ApplyUpdate(List<double[]> asks, List<double[]> bids, long eventTime)
        {
            _eventTime = eventTime;

            foreach (var priceLvlInfo in asks)
            {
                var price = priceLvlInfo[0];
                var qty = priceLvlInfo[1];

                _asks[price] = qty;
            }

            foreach (var priceLvlInfo in bids)
            {
                var price = priceLvlInfo[0];
                var qty = priceLvlInfo[1];

                _bids[price] = qty;
            }
        }

        /// <summary>
        /// Copies the dictionaries into new lists in dictionary enumeration order, without sorting
        /// by price. The buffer itself is left unchanged.
        /// </summary>
        public DepthUpdateData GetDepthUpdateData()
        {
            var asks = new List<double[]>(_asks.Count);

            foreach (var updateData in _asks)
            {
                asks.Add(new[] { updateData.Key, updateData.Value });
            }

            var bids = new List<double[]>(_bids.Count);

            foreach (var updateData in _bids)
            {
                bids.Add(new[] { updateData.Key, updateData.Value });
            }

            return new DepthUpdateData
            {
                isInitial = false,
                eventTime = _eventTime,
                coreTime = TimeOffset.UtcNow,
                asks = asks,
                bids = bids
            };
        }

        public void Clear()
        {
            _asks.Clear();
            _bids.Clear();
        }

        public void SetPacketsOveloadLevel(PacketsOverloadLevel overloadLevel)
        {
            PacketsOverloadLevel = overloadLevel;
            _sendTimePeriod = overloadLevel == PacketsOverloadLevel.HIGH ? HIGH_PACKETS_OVERLOAD_LEVEL_SEND_TIME_PERIOD : MEDIUM_PACKETS_OVERLOAD_LEVEL_SEND_TIME_PERIOD;
        }
    }
}
