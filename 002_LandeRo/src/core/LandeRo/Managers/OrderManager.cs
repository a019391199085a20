/*
 * Holds the orders of each market in OrderListData maps and keeps running counts of them by
 * market, emulation flag and status, plus counts and USDT totals for the orders that the
 * IsLicenseLimitOrder predicate selects. AddOrUpdateOrder is the write path: under a mutex it
 * drops updates that IsEqual_Internal judges stale or unchanged, swaps the order's old
 * contribution out of the counters and the new one in, now and then purges finished orders of that
 * market, updates the per-symbol OrderCountData and raises the events. Reset, called by the
 * constructor, replaces all state and sizes the counter arrays. Readers such as GetOrdersBy and
 * TryGetOrder do not take the mutex.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using LandeRo.Network;
using LandeRo.Structs;
using LandeRo.Types;
using LandeRo.Utils;

namespace LandeRo.Managers
{
    public class OrderManager
    {
        /// <summary>
        /// The GetOrdersBy overloads return this shared empty array when nothing matches, so no
        /// list is allocated for an empty result.
        /// </summary>
        private static readonly OrderData[] EMPTY_ORDERS = new OrderData[0];

        private bool _watchDogMode;
        /// <summary>
        /// Optional predicate. While it is null, no order counts toward the license-limit counters
        /// or amounts.
        /// </summary>
        internal Func<OrderData, bool> IsLicenseLimitOrder;

        /// <summary>
        /// Indexed as [market + (isEmulated ? _marketsCount : 0), status]. The first _marketsCount
        /// rows hold real orders and the next _marketsCount rows hold emulated ones. For example,
        /// with _marketsCount 3, an emulated order of market 1 lands in row 4.
        /// </summary>
        private int[,] _orderCounters;
        private int[,] _licenseLimitOrderCounters;
        /// <summary>
        /// Sum of estimatedValueUSDT for license-limit orders, with the same indexing. It is
        /// changed through Interlocked_Add because Interlocked has no add for double.
        /// </summary>
        private double[,] _licenseLimitOrderAmounts;
        private Dictionary<MarketType, OrderListData> _orderListData;
        private ConcurrentDictionary<MarketType, OrderLatency> _orderLatency;
        private ExchangeType _exchangeType;
        /// <summary>
        /// A Mutex must be released on the thread that acquired it, which the try/finally blocks in
        /// AddOrUpdateOrder and IsEqual ensure.
        /// </summary>
        private Mutex _mutex;

        /// <summary>
        /// Unix time in ms of the last cleanup. The next add triggers a cleanup once
        /// _checkCleanupPeriod has passed since this time.
        /// </summary>
        private long _lastCleanup;

        private long _orderLifeTime;
        private long _tpslLifeTime;
        private int _checkCleanupPeriod;
        private int _marketsCount;

        /// <summary>
        /// Per market-and-symbol counts. This plain Dictionary is written only from
        /// AddOrUpdateOrder while the mutex is held.
        /// </summary>
        private readonly Dictionary<MarketDataKey, OrderCountData> _orderCountsByKey = new Dictionary<MarketDataKey, OrderCountData>();

        public event Action<OrderData> onOrderUpdate;
        public event Action<ExchangeType, OrderData> onOrderUpdateExchange;
        public event Action<OrderCountData> onOrderUpdateCounts;

        public OrderManager(ExchangeType exchangeType, IEnumerable<MarketType> markets)
        {
            Reset(exchangeType, markets);
        }

        public void Reset(ExchangeType exchangeType, IEnumerable<MarketType> markets, bool watchDogMode = false)
        {
            _exchangeType = exchangeType;
            _watchDogMode = watchDogMode;
            _mutex = new Mutex();
            // In watchdog mode both lifetimes and the cleanup period are zero, so a cleanup runs
            // whenever the clock has moved since the last one and may drop any finished order.
            // Otherwise finished orders live 1 hour (3600000 ms), TP/SL orders live 24 hours, and
            // a cleanup check runs at most once a minute.
            _orderLifeTime = _watchDogMode ? 0 : 3600000;
            _tpslLifeTime = _watchDogMode ? 0 : 86400000;
            _checkCleanupPeriod = _watchDogMode ? 0 : 60000;

            _orderListData = new Dictionary<MarketType, OrderListData>();
            _orderLatency = new ConcurrentDictionary<MarketType, OrderLatency>();
            _lastCleanup = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

            // The arrays are indexed by the market's enum value, so they are sized by the highest
            // value and not by the number of markets. For example, markets 0 and 5 give a
            // _marketsCount of 6.
            byte maxMarket = 0;
            foreach (var m in markets)
            {
                _orderListData[m] = new OrderListData(m);
                _orderLatency[m] = new OrderLatency();

                if ((byte)m > maxMarket)
                {
                    maxMarket = (byte)m;
                }
            }
            _marketsCount = maxMarket + 1;

            // Gives one column per OrderStatus value up to the largest one, with each value taken
            // as a byte.
            int maxStatus = (byte)Enum.GetValues(typeof(OrderStatus)).Cast<OrderStatus>().Max() + 1;

            _licenseLimitOrderCounters = new int[_marketsCount * 2, maxStatus];
            _orderCounters = new int[_marketsCount * 2, maxStatus];
            _licenseLimitOrderAmounts = new double[_marketsCount * 2, maxStatus];
        }

        public OrderListData GetOrderListData(MarketType marketType)
        {
            if (_orderListData.TryGetValue(marketType, out var data))
            {
                return data;
            }

            throw new ArgumentException($"{nameof(marketType)} = {marketType}");
        }

        public bool Exists(Func<OrderData, bool> predicate, MarketType marketType)
        {
            if (_orderListData.TryGetValue(marketType, out var data))
            {
                foreach (var order in data.orders.Values)
                {
                    if (predicate(order))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public IDictionary<string, OrderData> GetOrdersBy(MarketType marketType)
        {
            if (_orderListData.TryGetValue(marketType, out var data))
            {
                // This is a read-only wrapper over the live dictionary, not a snapshot, so later
                // adds and removals show through it.
                return new System.Collections.ObjectModel.ReadOnlyDictionary<string, OrderData>(data.orders);
            }
            throw new ArgumentException($"{nameof(marketType)} = {marketType}");
        }

        public IEnumerable<OrderData> GetOrdersBy(MarketType marketType, Func<OrderData, bool> predicate)
        {
            if (!_orderListData.TryGetValue(marketType, out var data))
            {
                throw new ArgumentException($"Unsupported {nameof(marketType)}: {marketType}");
            }

            if (predicate == null)
            {
                throw new ArgumentNullException(nameof(predicate));
            }

            // The list is created only on the first match.
            List<OrderData> result = null;

            foreach (var (_, order) in data.orders)
            {
                if (predicate(order))
                {
                    (result ?? (result = new List<OrderData>())).Add(order);
                }
            }

            return result ?? (IEnumerable<OrderData>)EMPTY_ORDERS;
        }

        public IEnumerable<OrderData> GetOrdersBy(MarketTypeSet marketTypes, Func<OrderData, bool> predicate)
        {
            if (predicate == null)
            {
                throw new ArgumentNullException(nameof(predicate));
            }

            List<OrderData> result = null;

            foreach (var marketType in marketTypes)
            {
                if (!_orderListData.TryGetValue(marketType, out var data))
                {
                    // A market that Reset did not register aborts the whole call, even if earlier
                    // markets have already matched orders.
                    throw new ArgumentException($"Unsupported item ({marketType}) in {nameof(marketTypes)} = [{marketTypes}]");
                }

                foreach (var (_, order) in data.orders)
                {
                    if (predicate(order))
                    {
                        (result ?? (result = new List<OrderData>())).Add(order);
                    }
                }
            }
            return result ?? (IEnumerable<OrderData>)EMPTY_ORDERS;
        }

        public IEnumerable<OrderData> GetOrdersBy(MarketType marketType, string symbol)
        {
            if (!_orderListData.TryGetValue(marketType, out var data))
            {
                throw new ArgumentException($"Unsupported {nameof(marketType)}: {marketType}");
            }

            // A null symbol and an empty symbol raise different exception types.
            if (string.IsNullOrEmpty(symbol))
            {
                throw symbol == null
                    ? new ArgumentNullException(nameof(symbol))
                    : new ArgumentException("Empty string passed", nameof(symbol));
            }

            List<OrderData> result = null;

            foreach (var (_, order) in data.orders)
            {
                if (order.symbol == symbol)
                {
                    (result ?? (result = new List<OrderData>())).Add(order);
                }
            }
            return result ?? (IEnumerable<OrderData>)EMPTY_ORDERS;
        }

        public bool AddOrUpdateOrder(OrderData orderData)
        {
            // An unregistered market leaves localOrderList null. The method returns false only
            // when the update is judged stale or unchanged, and true otherwise, including when a
            // step inside the try throws and the exception is logged.
            _orderListData.TryGetValue(orderData.marketType, out var localOrderList);

            _mutex.WaitOne();

            try
            {
                // Stale or repeated updates are dropped before any counter or event is touched.
                if (IsEqual_Internal(orderData))
                {
                    return false;
                }

                AddOrUpdateInternal(orderData, localOrderList);

                var utcNowMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                // Only this order's market is cleaned. For example, with the default 60000 ms
                // period and a last cleanup at t=1000, the first add after t=61000 runs a cleanup.
                if (_lastCleanup + _checkCleanupPeriod < utcNowMs)
                {
                    CleanOldOrders(utcNowMs, localOrderList);
                }

                UpdateOrderCountsByKey(orderData);

                // Events are raised while the mutex is held, so handlers run on the writer's
                // thread and other writers wait until the handlers return.
                onOrderUpdate?.Invoke(orderData);
                onOrderUpdateExchange?.Invoke(_exchangeType, orderData);
            }
            catch (Exception ex)
            {
                MTLogger.Error(ex, $"failed: {ex}");
            }
            finally
            {
                _mutex.ReleaseMutex();
            }

            return true;
        }

        /// <summary>
        /// Creates the OrderCountData for a market and symbol the first time they are seen, and
        /// raises onOrderUpdateCounts only when TryUpdate reports a change.
        /// </summary>
        private void UpdateOrderCountsByKey(OrderData orderData)
        {
            var key = MarketDataKey.GetKey((byte)orderData.marketType, orderData.symbol);

            if (!_orderCountsByKey.TryGetValue(key, out var orderCounts))
            {
                orderCounts = new OrderCountData(orderData.marketType, orderData.symbol);
                _orderCountsByKey[key] = orderCounts;
            }

            if (orderCounts.TryUpdate(orderData))
            {
                onOrderUpdateCounts?.Invoke(_orderCountsByKey[key]);
            }
        }

        /// <summary>
        /// Sets isArchived on each of the caller's order objects, then sends each one through the
        /// normal add path, which takes the mutex once per order.
        /// </summary>
        public void AddOrUpdateArchivedOrders(OrderListData data)
        {
            foreach (var pair in data.orders)
            {
                var order = pair.Value;
                order.isArchived = true;
                AddOrUpdateOrder(order);
            }
        }

        // NOTE: thread safe only if data.AddOrUpdateOrder() has thread protection!
        private void AddOrUpdateInternal(OrderData order, OrderListData data)
        {
            // The previous version's contribution is removed under its old market, emulation flag
            // and status before the new version is counted. This keeps each stored order counted
            // once in the counters.
            if (data.TryGetOrder(order.clientOrderId, out var lastOrder))
            {
                int m = (byte)lastOrder.marketType;
                int s = (byte)lastOrder.status;
                System.Threading.Interlocked.Decrement(ref _orderCounters[m + (lastOrder.isEmulated ? _marketsCount : 0), s]);
                if (IsLicenseLimitOrder?.Invoke(lastOrder) ?? false)
                {
                    System.Threading.Interlocked.Decrement(ref _licenseLimitOrderCounters[m + (lastOrder.isEmulated ? _marketsCount : 0), s]);
                    Interlocked_Add(ref _licenseLimitOrderAmounts[m + (lastOrder.isEmulated ? _marketsCount : 0), s], lastOrder.estimatedValueUSDT, false);
                }
            }

            data.AddOrUpdateOrder(order);

            int marketType = (byte)order.marketType;
            int status = (byte)order.status;
            System.Threading.Interlocked.Increment(ref _orderCounters[marketType + (order.isEmulated ? _marketsCount : 0), status]);
            if (IsLicenseLimitOrder?.Invoke(order) ?? false)
            {
                System.Threading.Interlocked.Increment(ref _licenseLimitOrderCounters[marketType + (order.isEmulated ? _marketsCount : 0), status]);
                Interlocked_Add(ref _licenseLimitOrderAmounts[marketType + (order.isEmulated ? _marketsCount : 0), status], order.estimatedValueUSDT, true);
            }
        }

        /// <summary>
        /// Adds value to a double, or subtracts it when doAdd is false, by retrying CompareExchange
        /// until no other thread changed the variable between the read and the write. For example,
        /// a total of 100 with value 25 and doAdd false becomes 75. A value of zero returns at
        /// once.
        /// </summary>
        private static void Interlocked_Add(ref double variable, uint value, bool doAdd = true)
        {
            if (value == 0)
            {
                return;
            }
            double valueToAdd = value;
            if (!doAdd)
            {
                valueToAdd = -valueToAdd;
            }
            double oldValue = Thread.VolatileRead(ref variable);
            double start;
            do
            {
                start = oldValue;
                double expected = start + valueToAdd;
                oldValue = Interlocked.CompareExchange(ref variable, expected, start);
            } while (oldValue != start);
        }

        // NOTE: thread safe only if - AddOrUpdateOrder() has thread protection!
        private void CleanOldOrders(long utcNowMs, OrderListData data)
        {
            LandeRoUtils.MTLog(MTLogLevel.DEBUG, $"Processing {data.marketType} orders clean up, orders to check: {data.orders.Count}");

            var cleanupOrders = ListPool<string>.Claim();

            // An order is old enough when its transactTime is at or before these cutoffs. For
            // example, at now=10,000,000 with the 1-hour lifetime, the order cutoff is 6,400,000.
            var orderMinimalLifeTimeMs = utcNowMs - _orderLifeTime;
            var tpslMinimalLifeTimeMs = utcNowMs - _tpslLifeTime;

            foreach (var pair in data.orders)
            {
                var order = pair.Value;

                var orderStatus = order.status;
                // An order counts as TP/SL if it is a take-profit or stop-loss order itself, or if
                // it is neither but has take-profit or stop-loss settings switched on.
                var isTpSl = order.isTakeProfit || order.isStopLoss || (!order.isTakeProfit && !order.isStopLoss && (order.takeProfitSettings.isOn || order.stopLossSettings.isOn));

                // Orders that are NEW, MOVED, PARTIALLY_FILLED or PREORDER are never cleaned.
                // Every other order must first be older than the order lifetime.
                if (orderStatus != OrderStatus.NEW
                    && orderStatus != OrderStatus.MOVED
                    && orderStatus != OrderStatus.PARTIALLY_FILLED
                    && orderStatus != OrderStatus.PREORDER
                    && orderMinimalLifeTimeMs >= order.transactTime)
                {
                    // A non-TP/SL order whose status is not one of REMOVED, FILLED, REJECTED,
                    // EXPIRED or TRIGGERED goes as soon as it passes the order lifetime. TP/SL
                    // orders, and orders in one of those five statuses, must also be older than
                    // the TP/SL lifetime.
                    if ((!isTpSl && orderStatus != OrderStatus.REMOVED && orderStatus != OrderStatus.FILLED
                        && orderStatus != OrderStatus.REJECTED && orderStatus != OrderStatus.EXPIRED
                        && orderStatus != OrderStatus.TRIGGERED) || tpslMinimalLifeTimeMs >= order.transactTime)
                    {
                        cleanupOrders.Add(order.clientOrderId);
                    }
                }
            }

            // Ids are collected first and removed in this second pass. Each removal decrements the
            // counters under the removed order's own market, emulation flag and status.
            foreach (var clientOrderId in cleanupOrders)
            {
                if (data.TryRemoveOrder(clientOrderId, out var order))
                {
                    int marketType = (byte)order.marketType;
                    int status = (byte)order.status;
                    System.Threading.Interlocked.Decrement(ref _orderCounters[marketType + (order.isEmulated ? _marketsCount : 0), status]);
                    if (IsLicenseLimitOrder?.Invoke(order) ?? false)
                    {
                        System.Threading.Interlocked.Decrement(ref _licenseLimitOrderCounters[marketType + (order.isEmulated ? _marketsCount : 0), status]);
                        Interlocked_Add(ref _licenseLimitOrderAmounts[marketType + (order.isEmulated ? _marketsCount : 0), status], order.estimatedValueUSDT, false);
                    }
                }
            }

            LandeRoUtils.MTLog(MTLogLevel.DEBUG, $"{data.marketType} clean up complete, orders: {data.orders.Count}");

            // The pooled list goes back for reuse and must not be touched after Release.
            ListPool<string>.Release(cleanupOrders);

            // The same _lastCleanup serves every market, so cleaning one market also delays the
            // next cleanup check for all the others.
            _lastCleanup = utcNowMs;
        }

        /// <summary>
        /// Removes the archived orders of one symbol and takes them out of the counters. It runs
        /// without the mutex and returns without doing anything for an unregistered market.
        /// </summary>
        public void CleanArchivedOrders(MarketType marketType, string symbol)
        {
            if (!_orderListData.TryGetValue(marketType, out var data))
            {
                return;
            }

            var cleanupOrders = ListPool<string>.Claim();

            foreach (var pair in data.orders)
            {
                var order = pair.Value;
                if (order.isArchived && order.symbol == symbol)
                {
                    cleanupOrders.Add(order.clientOrderId);
                }
            }

            foreach (var clientOrderId in cleanupOrders)
            {
                if (data.TryRemoveOrder(clientOrderId, out var order))
                {
                    int marketType_ = (byte)order.marketType;
                    int status = (byte)order.status;
                    System.Threading.Interlocked.Decrement(ref _orderCounters[marketType_ + (order.isEmulated ? _marketsCount : 0), status]);
                    if (IsLicenseLimitOrder?.Invoke(order) ?? false)
                    {
                        System.Threading.Interlocked.Decrement(ref _licenseLimitOrderCounters[marketType_ + (order.isEmulated ? _marketsCount : 0), status]);
                        Interlocked_Add(ref _licenseLimitOrderAmounts[marketType_ + (order.isEmulated ? _marketsCount : 0), status], order.estimatedValueUSDT, false);
                    }
                }
            }
            ListPool<string>.Release(cleanupOrders);
        }

        public OrderData GetOrderCopy(MarketType marketType, string clientOrderId)
        {
            // Returns new OrderData(order) built from the stored order. A missing order yields a
            // default new OrderData() and never null.
            if (_orderListData.TryGetValue(marketType, out var data) && data.TryGetOrder(clientOrderId, out var order) && order != null)
            {
                return new OrderData(order);
            }

            return new OrderData();
        }

        public bool TryGetOrder(OrderData orderData, out OrderData result)
        {
            if (_orderListData.TryGetValue(orderData.marketType, out var data) && data.TryGetOrder(orderData.clientOrderId, out result))
            {
                return true;
            }

            result = null;

            return false;
        }

        public bool TryGetOrder(MarketType marketType, string clientOrderId, out OrderData result)
        {
            if (_orderListData.TryGetValue(marketType, out var data) && data.TryGetOrder(clientOrderId, out result))
            {
                return true;
            }

            result = null;
            return false;
        }

        public bool TryGetOrderCounts(MarketType marketType, string symbol, out OrderCountData result)
        {
            var key = MarketDataKey.GetKey((byte)marketType, symbol);

            if (_orderCountsByKey.TryGetValue(key, out result))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// An order is open when it is NEW or PARTIALLY_FILLED. Emulated orders sit _marketsCount
        /// rows further down and are added only when includeEmulated is true.
        /// </summary>
        public int GetOpenOrdersCount(MarketType marketType, bool includeEmulated = false)
        {
            return includeEmulated
                ? _orderCounters[(int)marketType, (byte)OrderStatus.NEW] + _orderCounters[(int)marketType, (byte)OrderStatus.PARTIALLY_FILLED]
                    + _orderCounters[(int)marketType + _marketsCount, (byte)OrderStatus.NEW] + _orderCounters[(int)marketType + _marketsCount, (byte)OrderStatus.PARTIALLY_FILLED]
                : _orderCounters[(int)marketType, (byte)OrderStatus.NEW] + _orderCounters[(int)marketType, (byte)OrderStatus.PARTIALLY_FILLED];
        }

        /// <summary>
        /// Reads only the non-emulated rows of the license-limit counters.
        /// </summary>
        internal int GetOrdersCountNewPartial(MarketType marketType)
        {
            return _licenseLimitOrderCounters[(int)marketType, (byte)OrderStatus.NEW] + _licenseLimitOrderCounters[(int)marketType, (byte)OrderStatus.PARTIALLY_FILLED];
        }

        internal double GetOrdersValueNewPartial(MarketType market)
        {
            return _licenseLimitOrderAmounts[(int)market, (byte)OrderStatus.NEW] + _licenseLimitOrderAmounts[(int)market, (byte)OrderStatus.PARTIALLY_FILLED];
        }

        private bool IsEqual_Internal(OrderData newOrder)
        {
            // When no order is stored, or the stored one has no clientOrderId, the new order is
            // never treated as equal, so it is always stored.
            if (!TryGetOrder(newOrder, out var lastOrder) || string.IsNullOrEmpty(lastOrder.clientOrderId))
            {
                return false;
            }

            // An update is allowed when the new status has a greater enum value than the stored
            // one, or when a stored EXPIRED order comes back as NEW.
            bool isUpdateAllowed = newOrder.status > lastOrder.status
                                   || newOrder.status == OrderStatus.NEW
                                   && lastOrder.status == OrderStatus.EXPIRED;

            // An executedQty larger than the stored one makes the orders unequal, so that update
            // is accepted.
            bool isExecutedQtyValid = lastOrder.executedQty >= newOrder.executedQty;

            // The update is dropped only when the identity fields match, executedQty has not grown
            // and the status change is not allowed. So a repeat with the same status and a move
            // back to a lower status are both ignored when the other fields match.
            return lastOrder.parentClientOrderId == newOrder.parentClientOrderId
                && lastOrder.marketType == newOrder.marketType
                && lastOrder.symbol == newOrder.symbol
                && lastOrder.clientOrderId == newOrder.clientOrderId
                && isExecutedQtyValid
                && lastOrder.isArchived == newOrder.isArchived
                && lastOrder.orderType == newOrder.orderType
                && !isUpdateAllowed;
        }

        public bool IsEqual(OrderData newOrder)
        {
            _mutex.WaitOne();

            try
            {
                return IsEqual_Internal(newOrder);
            }
            finally
            {
                _mutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// Changes the stored order object in place, without the mutex, and only while its status
        /// is NEW.
        /// </summary>
        public bool UpdateTpslSettings(MarketType marketType, string clientOrderId, TakeProfitSettings takeProfitSettings, StopLossSettings stopLossSettings)
        {
            var order = GetOrderCopy(marketType, clientOrderId);
            if (order != null && TryGetOrder(order, out var storedOrder) && storedOrder.status == OrderStatus.NEW)
            {
                storedOrder.takeProfitSettings = takeProfitSettings;
                storedOrder.stopLossSettings = stopLossSettings;
                return true;
            }

            return false;
        }

        public double GetOrderLatency(MarketType marketType)
        {
            return _orderLatency.TryGetValue(marketType, out var result) ? result.Latency : 0;
        }

        public void AddOrderTimings(MarketType marketType, long eventTime, long requestTime, long requestElapsedMilliseconds, OrderStatus orderStatus)
        {
            if (_orderLatency.TryGetValue(marketType, out var latency))
            {
                latency.AddValue(requestElapsedMilliseconds, requestTime);
                // RTT and L3 are only logged. The latency tracker itself receives only the elapsed
                // time and the request time.
                var RTT = (requestElapsedMilliseconds - eventTime) + requestTime; // request latency
                var L3 = requestElapsedMilliseconds - (2 * RTT); // "T3 - T0" - Latency3(L3) = (Elapsed_Milliseconds - 2 * RTT)
                LandeRoUtils.MTLog(MTLogLevel.DEBUG, $"Order Latency (DEBUG): {marketType} | et {eventTime} | rt {requestTime} | rem {requestElapsedMilliseconds} | L3 {L3} | ntp {TimeOffset.CorrectionOffset} | orderStatus {orderStatus}");
            }
        }

        /// <summary>
        /// This check and HasOpenedOrders read the per-symbol counts kept by
        /// UpdateOrderCountsByKey. A key that has never been seen gives false.
        /// </summary>
        public bool HasTpSlOrders(MarketDataKey key)
        {
            return _orderCountsByKey.TryGetValue(key, out var value) && value.TpSlCount > 0;
        }

        public bool HasOpenedOrders(MarketDataKey key)
        {
            return _orderCountsByKey.TryGetValue(key, out var value) && value.NonTpSlCount > 0;
        }
    }
}
