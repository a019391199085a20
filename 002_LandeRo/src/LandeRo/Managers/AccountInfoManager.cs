/*
 * Keeps per-market account state for one exchange and raises events when it changes. That state
 * covers balances, positions, position modes and the multi-asset flag, plus leverage, risk-limit,
 * margin-type and funding data. InitOrUpdate stores a market's data, recomputes availability from
 * canTrade and wakes any threads blocked in WaitInitialized. Balance writes go through
 * BeginUpdateBalances/EndUpdateBalances. These take the shared _lockObject and collect each
 * changed balance into a pooled list, so onBalanceUpdate fires per balance inside the lock and one
 * onBalancesUpdate fires after the outermost update releases it. Balance reads are gated by
 * IsAvailableByMarket, and for OKX and Bybit they are redirected to the SPOT entry.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using LandeRo.Network;
using LandeRo.Structs;
using LandeRo.Types;
using LandeRo.Utils;
using Newtonsoft.Json;

namespace LandeRo.Managers
{
    /// <summary>
    /// Markets registered in the constructor or through InitOrUpdate can be queried; for other
    /// markets the TryGet-style members return false, while members that index _accountInfoData
    /// directly throw KeyNotFoundException.
    /// </summary>
    public class AccountInfoManager
    {
        private readonly TradePairManager _tradePairsManager;
        private readonly ExchangeType _exchangeType;

        /// <summary>
        /// Nesting depth of BeginUpdateBalances on the thread holding _lockObject; Monitor is
        /// reentrant, so a handler that updates balances again raises it to 2, and only the 0→1
        /// step claims a batch list.
        /// </summary>
        private volatile int _updateBalancesLockCounter;
        /// <summary>
        /// Pooled list collecting every balance reported during the outermost balance update; null
        /// outside an update, and swapped to null by EndUpdateBalances before it is published and
        /// returned to ListPool.
        /// </summary>
        private volatile List<BalanceData> _updatedBalances;

        public event Action<BalanceData> onBalanceUpdate;
        public event Action<MarketType, IEnumerable<BalanceData>> onBalancesUpdate;
        public event Action<PositionListData> onPositionsUpdate;
        public event Action<AccountInfoData> onAccountInfoUpdate;
        public event Action<LeverageInfoUpdateData> onLeverageInfoUpdate;
        public event Action<MarginTypeInfoUpdateData> onMarginTypeInfoUpdate;
        public event Action<FundingAccountData> onFundingAccountUpdate;
        public event Action<PositionModeInfoData> onPositionModesInfoUpdate;

        /// <summary>
        /// Guards account data, the balance batch and the leverage and margin-type stores; it is
        /// taken both with lock and with Monitor.Enter, and both are reentrant on the same thread.
        /// </summary>
        private readonly object _lockObject = new object();
        private readonly ConcurrentDictionary<MarketType, AccountInfoData> _accountInfoData = new ConcurrentDictionary<MarketType, AccountInfoData>();
        /// <summary>
        /// Mirrors each market's canTrade as of the last UpdateAPIAvailableMarkets; balance reads
        /// and writes refuse markets marked false here.
        /// </summary>
        private readonly ConcurrentDictionary<MarketType, bool> _isAvailable = new ConcurrentDictionary<MarketType, bool>();
        private readonly ConcurrentDictionary<MarketType, bool> _isInitialized = new ConcurrentDictionary<MarketType, bool>();
        /// <summary>
        /// Created lazily by waiters in GetIsInitializedEvent, then removed, set and disposed once
        /// the market is marked initialized.
        /// </summary>
        private readonly ConcurrentDictionary<MarketType, ManualResetEventSlim> _initializedWaitHandlers = new ConcurrentDictionary<MarketType, ManualResetEventSlim>();

        private readonly LeverageInfoData _leverageInfoData = new LeverageInfoData();
        private readonly MarginTypeInfoData _marginTypeInfoData = new MarginTypeInfoData();
        
        /// <summary>
        /// A single long-lived instance handed out by GetFundingAccount; UpdateFundingBalances
        /// replaces its balances reference wholesale.
        /// </summary>
        private readonly FundingAccountData _fundingAccountData = new FundingAccountData();

        /// <summary>
        /// Every market starts with an empty AccountInfoData, unavailable and uninitialized; a
        /// market listed twice just overwrites its own entries.
        /// </summary>
        public AccountInfoManager(ExchangeType exchangeType, IEnumerable<MarketType> markets, TradePairManager tradePairsManager)
        {
            _tradePairsManager = tradePairsManager;
            _exchangeType = exchangeType;
            foreach (var marketType in markets)
            {
                _accountInfoData[marketType] = new AccountInfoData(marketType);
                _isAvailable[marketType] = false;
                _isInitialized[marketType] = false;
            }
        }

        /// <summary>
        /// Marked obsolete as an error, so no caller compiles against it; unlike SetIsInitialized
        /// it would not wake WaitInitialized callers.
        /// </summary>
        [Obsolete("Use SetIsInitialized() instead", true)]
        public void SetMarketState(MarketType marketType, bool state)
        {
            _isInitialized[marketType] = state;
        }

        /// <summary>
        /// Setting true wakes waiters; setting false only clears the flag, and any existing wait
        /// handle stays until the next true.
        /// </summary>
        public void SetIsInitialized(MarketType marketType, bool value)
        {
            void SetWaitHandlerState(MarketType _marketType)
            {
                try
                {
                    // Removing before setting means each handle is signalled and disposed by one
                    // caller only; a waiter that reaches Wait after disposal gets
                    // ObjectDisposedException, which WaitInitialized swallows before rechecking
                    // the flag.
                    if (_initializedWaitHandlers.TryRemove(_marketType, out ManualResetEventSlim value))
                    {
                        value.Set();
                        value.Dispose();
                    }
                }
                catch (Exception e)
                {
                    Achtung.Crash(
                        e,
                        $"_initializedWaitHandlers.Set() failed  // marketType: {_marketType}"
                    );
                }
            }  // void SetWaitHandlerState(MarketType _marketType)

            // The flag is written before signalling so a woken waiter's IsInitialized recheck
            // already sees true.
            _isInitialized[marketType] = value;

            if (value) { SetWaitHandlerState(marketType); }
        }

        public void UpdateAPIAvailableMarkets()
        {
            // Covers every stored market, including ones first added by InitOrUpdate.
            foreach (var (marketType, accountInfo) in _accountInfoData)
            {
                _isAvailable[marketType] = accountInfo.canTrade;
            }
        }

        public bool UpdateBalance
        (
            BalanceData balance,
            IExchangeUtils exchangeUtils
        )
        {
            // Wraps the single balance into the batch path under its own market type, so both
            // onBalanceUpdate and onBalancesUpdate fire if it changes.
            return UpdateBalances(balance.marketType, new[] { balance }, exchangeUtils);
        }

        /// <summary>
        /// Replaces the market's whole AccountInfoData rather than merging. Availability is
        /// recomputed before waiters are woken, so a released thread already sees the new canTrade
        /// value. Both events then run on the caller's thread while _lockObject is still held.
        /// </summary>
        public void InitOrUpdate(AccountInfoData accountInfoData)
        {
            lock (_lockObject)
            {
                var marketType = accountInfoData.marketType;
                _accountInfoData[marketType] = accountInfoData;
                UpdateAPIAvailableMarkets();
                SetIsInitialized(marketType, true);

                // Fires with the new position list on every call, whether or not any position
                // differs from before.
                onPositionsUpdate?.Invoke(accountInfoData.positionList);
                if (onAccountInfoUpdate == null) return;
                onAccountInfoUpdate(accountInfoData);
            }
        }  // void InitOrUpdate(AccountInfoData accountInfoData)

        public bool IsInitialized(MarketType marketType)
        {
            return _isInitialized.TryGetValue(marketType, out var value) && value;
        }

        /// <summary>
        /// The result is always the flag rechecked after waiting, not Wait's return value. A
        /// timeout therefore returns false unless the market became initialized meanwhile.
        /// Cancellation during the wait surfaces as OperationCanceledException, since only
        /// ObjectDisposedException is caught.
        /// </summary>
        public bool WaitInitialized(MarketType marketType, TimeSpan waitTime, CancellationToken cancellation = default)
        {
            if (IsInitialized(marketType)) return true;
            // A zero wait or an already-cancelled token returns false without creating a wait
            // handle.
            if (waitTime == TimeSpan.Zero || cancellation.IsCancellationRequested) return false;

            try
            {
                GetIsInitializedEvent(marketType).Wait(waitTime, cancellation);
            }
            catch (ObjectDisposedException)
            {
            }
            return IsInitialized(marketType);
        }

        private ManualResetEventSlim GetIsInitializedEvent(MarketType marketType)
        {
            // GetOrAdd makes concurrent waiters for one market share a single handle.
            return _initializedWaitHandlers.GetOrAdd(marketType, _ => new ManualResetEventSlim());
        }

        public bool UpdateBalances
        (
            AccountInfoData accountInfoData,
            IExchangeUtils exchangeUtils
        )
        {
            return UpdateBalances(accountInfoData.marketType, accountInfoData.balances.Values, exchangeUtils);
        }

        /// <summary>
        /// Returns false without taking the lock when balances is null or the market is unknown or
        /// unavailable. Otherwise it returns true if at least one balance changed. An empty
        /// sequence still claims and releases a batch list, but no batch event fires.
        /// </summary>
        public bool UpdateBalances
        (
            MarketType marketType,
            IEnumerable<BalanceData> balances,
            IExchangeUtils exchangeUtils
        )
        {
            if (balances == null || !TryGetAccountInfoBy(marketType, out var accountInfo)) return false;

            bool updated = false;
            // Passed by ref into Monitor.Enter so the finally block exits the lock only if it was
            // actually taken.
            bool enterLock = false;
            try
            {
                BeginUpdateBalances(ref enterLock);

                foreach (var balance in balances)
                {
                    if (UpdateBalanceInternal(accountInfo, balance, exchangeUtils)) updated = true;
                }
            }
            finally
            {
                if (enterLock) EndUpdateBalances(marketType);
            }
            return updated;
        }

        /// <summary>
        /// Unlike UpdateBalances, this raises onBalanceUpdate for the merged result of
        /// AddBalanceDelta whatever it returns. It returns true whenever the market is available,
        /// and balance receives that merged value.
        /// </summary>
        public bool TryAddBalanceDelta
        (
            BalanceData delta,
            [MaybeNullWhen(false)] out BalanceData balance,
            IExchangeUtils exchangeUtils
        )
        {
            MarketType marketType = delta.marketType;
            if (!TryGetAccountInfoBy(marketType, out AccountInfoData accountInfo))
            {
                balance = null;
                return false;
            }

            bool enterLock = false;
            try
            {
                BeginUpdateBalances(ref enterLock);

            	balance = accountInfo.AddBalanceDelta(delta, _tradePairsManager, exchangeUtils);
                PerformBalanceUpdateEvent(balance);
            }
            finally
            {
                if(enterLock) EndUpdateBalances(marketType);
            }
        	return true;
        }

        /// <summary>
        /// Availability is checked first and without the lock; an unavailable or unregistered
        /// market is reported as a bug and yields false.
        /// </summary>
        private bool TryGetAccountInfoBy
        (
            MarketType marketType,
            [MaybeNullWhen(false)] out AccountInfoData accountInfo
        )
        {
            {
                if (!IsAvailableByMarket(marketType))
                {
                    Achtung.Bug($"MarketType is not available // marketType: {marketType}");
                    accountInfo = null;
                    return false;
                }
                if (!_accountInfoData.TryGetValue(marketType, out accountInfo))
                {
                    Achtung.Bug($"No accountInfoData found // marketType: {marketType}");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The lock is entered before the counter moves, so the counter and _updatedBalances only
        /// change under _lockObject; a nested call from a subscriber raises the count to 2 and
        /// reuses the same list.
        /// </summary>
        private void BeginUpdateBalances(ref bool isLockTaken)
        {
        	Monitor.Enter(_lockObject, ref isLockTaken);
            if (Interlocked.Increment(ref _updateBalancesLockCounter) == 1)
            {
                _updatedBalances = ListPool<BalanceData>.Claim();
            }
        }

        /// <summary>
        /// Adds to the batch before notifying. A handler exception is reported through
        /// Achtung.Crash and not rethrown, so the remaining balances in the loop are still applied.
        /// Outside a Begin/End pair the list is null, which is reported, but the event still fires.
        /// </summary>
        private void PerformBalanceUpdateEvent(BalanceData balance)
        {
            if (_updatedBalances is { } result) result.Add(balance);
            else Achtung.Bug($"{nameof(_updatedBalances)} is null");
        	try
        	{
        		onBalanceUpdate?.Invoke(balance);
        	}
        	catch (Exception e)
        	{
        		Achtung.Crash(e, $"{nameof(onBalanceUpdate)}({balance?.ToString() ?? "<null>"}) failed with exception");
        	}
        }

        /// <summary>
        /// A balance whose market differs from the account is rejected; only changes that
        /// AddOrUpdateBalance reports are published, so unchanged balances never enter the batch.
        /// </summary>
        private bool UpdateBalanceInternal
        (
            AccountInfoData accountInfo,
            BalanceData balance,
            IExchangeUtils exchangeUtils
        )
        {
            if (accountInfo.marketType != balance.marketType)
            {
            	Achtung.Bug($"Balance doesn't correspond with accountInfo // accountInfo = {accountInfo.marketType}, balance: {balance}");
                return false;
            }
            
            if (accountInfo.AddOrUpdateBalance(balance, _tradePairsManager, exchangeUtils))
            {
                PerformBalanceUpdateEvent(balance);
                return true;
            }
            return false;
        }

        public BalanceListData GetAllBalances(MarketType marketType)
        {
            // For OKX and Bybit every market type is read from the SPOT entry.
            if (_exchangeType is ExchangeType.OKX or ExchangeType.BYBIT) marketType = MarketType.SPOT;

            bool marketIsAvailable;

            lock (_lockObject)
            {
                marketIsAvailable = IsAvailableByMarket(marketType);
                if (marketIsAvailable && _accountInfoData.TryGetValue(marketType, out var accountInfoData) &&
                    accountInfoData.TryGetBalances(out BalanceListData balances))
                {
                    return balances;
                }
            }

            // On any miss an empty BalanceListData is returned, never null; the error is logged
            // only when the market is unavailable, not when TryGetBalances fails.
            if (!marketIsAvailable)
            {
                LandeRoUtils.MTLog(MTLogLevel.ERROR, $"AccountInfoManager.cs | {marketType} account info is not available");
            }
            return new BalanceListData();
        }

        /// <summary>
        /// Hands out the stored balances object itself, so the caller sees later updates and reads
        /// it outside _lockObject; unlike GetAllBalances, nothing is logged on failure.
        /// </summary>
        public bool TryGetAllBalances
        (
            MarketType marketType,
            [MaybeNullWhen(false)] out BalanceListData balances
        )
        {
            if (_exchangeType is ExchangeType.OKX or ExchangeType.BYBIT) marketType = MarketType.SPOT;

            lock (_lockObject)
            {
                if (!IsAvailableByMarket(marketType))
                {
                    balances = null;
                    return false;
                }
                if (!_accountInfoData.TryGetValue(marketType, out var accountInfo))
                {
                    balances = null;
                    return false;
                }
                balances = accountInfo.balances;
            }
            return true;
        }

        public BalanceData GetBalanceData
        (
            MarketType marketType,
            string asset,
            IExchangeUtils exchangeUtils
        )
        {
            if (_exchangeType is ExchangeType.OKX or ExchangeType.BYBIT) marketType = MarketType.SPOT;

            bool marketIsAvailable;

            lock (_lockObject)
            {
                marketIsAvailable = IsAvailableByMarket(marketType);
                if (marketIsAvailable && _accountInfoData.TryGetValue(marketType, out var accountInfoData) &&
                    accountInfoData.TryGetBalance(asset, out BalanceData balance, exchangeUtils))
                {
                    return balance;
                }
            }
            if (!marketIsAvailable)
            {
                LandeRoUtils.MTLog(MTLogLevel.ERROR, $"AccountInfoManager.cs | {marketType} account info is not available");
            }
            // Never returns null: on a miss the caller gets a fresh BalanceData carrying only the
            // asset and the possibly remapped market type.
            return new BalanceData { asset = asset, marketType = marketType };
        }

        public bool ContainsBalanceAsset
        (
            MarketType marketType,
            string asset,
            IExchangeUtils exchangeUtils,
            out BalanceData balanceData
        )
        {
            // Assigned up front so the out parameter is set on every path that does not reach
            // TryGetBalance.
            balanceData = null;
            if (_exchangeType is ExchangeType.OKX or ExchangeType.BYBIT) marketType = MarketType.SPOT;

            bool marketIsAvailable;

            lock (_lockObject)
            {
                marketIsAvailable = IsAvailableByMarket(marketType);
                if (marketIsAvailable && _accountInfoData.TryGetValue(marketType, out var accountInfoData) &&
                    accountInfoData.TryGetBalance(asset, out balanceData, exchangeUtils))
                {
                    return true;
                }
            }
            if (!marketIsAvailable)
            {
                LandeRoUtils.MTLog(MTLogLevel.ERROR, $"AccountInfoManager.cs | {marketType} account info is not available");
            }
            return false;
        }

        /// <summary>
        /// runningCount is the counter's value before this call decremented it. Example: an outer
        /// update at 1 plus a nested one at 2; the nested End sees 2 and only decrements, the outer
        /// End sees 1 and publishes the balances from both levels. The lock is released before any
        /// event, so onBalancesUpdate handlers run without _lockObject.
        /// </summary>
        private void EndUpdateBalances(MarketType marketType)
        {
            int runningCount;
            List<BalanceData> updatedBalances = null;
            try
            {
                runningCount = DecrementToZero(ref _updateBalancesLockCounter);
                if (runningCount == 1)
                {
                    // Clearing the field means the next BeginUpdateBalances claims a fresh list
                    // and nothing is added to this one after it is released.
                    updatedBalances = Interlocked.Exchange(ref _updatedBalances, null);
                }
            }
            finally
            {
                Monitor.Exit(_lockObject);
            }

            // A count already at zero means there was no matching Begin, so there is no batch to
            // publish.
            if (runningCount <= 0)
            {
                Achtung.Bug($"Unbalanced BeginUpdateBalances/EndUpdateBalances // {nameof(_updateBalancesLockCounter)} = {runningCount}");
                return;
            }
            if (runningCount == 1)
            {
                if (updatedBalances is { } balances)
                {
                    try
                    {
                        // An empty batch fires no event, and the list goes back to the pool in
                        // finally even if a handler throws.
                        if (balances.Count > 0) onBalancesUpdate?.Invoke(marketType, balances);
                    }
                    catch (Exception e)
                    {
                        Achtung.Crash(e, $"{nameof(onBalancesUpdate)}() failed with exception // {nameof(marketType)}={marketType}, {nameof(updatedBalances)}({balances.Count})=[{string.Join(", ", balances)}]");
                    }
                    finally
                    {
                        ListPool<BalanceData>.Release(balances);
                    }
                }
                else
                {
                    Achtung.Bug($"{nameof(_updatedBalances)} is null");
                }
            }
        }

        /// <summary>
        /// Compare-and-swap loop that decrements only while the value is positive and returns the
        /// value seen before the decrement. Examples: 2 becomes 1 and returns 2; 0 stays 0 and
        /// returns 0. When another thread changes the value between read and swap, it retries with
        /// the fresh value CompareExchange returned.
        /// </summary>
        private static int DecrementToZero(ref int value)
        {
            int location = Thread.VolatileRead(ref value), newValue, snapshot;
            while (true)
            {
                if (location <= 0) return location;
                newValue = checked(location - 1);
                snapshot = location;
                if ((location = Interlocked.CompareExchange(ref value, newValue, snapshot)) == snapshot)
                {
                    return location;
                }
            }
        }

        public void UpdateFundingBalances(FundingAccountData fundingAccount, IExchangeUtils exchangeUtils)
        {
            // The built FundingAccountData is discarded here; subscribers still receive it through
            // onFundingAccountUpdate.
            UpdateFundingBalances(fundingAccount.balances.Values, exchangeUtils);
        }

        /// <summary>
        /// Builds the funding account from scratch, so assets missing from the input disappear, and
        /// a null input leaves it empty. Only the balances reference is copied into
        /// _fundingAccountData. The event receives the new object, and this path neither takes
        /// _lockObject nor checks availability.
        /// </summary>
        public FundingAccountData UpdateFundingBalances(IEnumerable<BalanceData> balances, IExchangeUtils exchangeUtils)
        {
            var fundingAccount = new FundingAccountData();
            if (balances != null)
            {
                foreach (var balance in balances)
                {
                    fundingAccount.TryAddOrUpdateBalance(balance, _tradePairsManager, exchangeUtils);
                }
            }

            _fundingAccountData.balances = fundingAccount.balances;

            onFundingAccountUpdate?.Invoke(fundingAccount);
            return fundingAccount;
        }

        public FundingAccountData GetFundingAccount()
        {
            return _fundingAccountData;
        }

        /// <summary>
        /// Ensures the symbol has BOTH, LONG and SHORT entries and returns the stored dictionary.
        /// The leverage argument applies only to sides created here; existing sides keep theirs. An
        /// unregistered market throws KeyNotFoundException.
        /// </summary>
        public void InitializeDerivative(MarketType marketType, string symbol, out ConcurrentDictionary<PositionSide, PositionData> position, short leverage = 20, MarginType marginType = MarginType.CROSS)
        {
            if (!_accountInfoData[marketType].positionList.positions.ContainsKey(symbol))
            {
                _accountInfoData[marketType].positionList.positions.TryAdd(symbol, new ConcurrentDictionary<PositionSide, PositionData>());
                // The list's market type is set only when a symbol is first added.
                _accountInfoData[marketType].positionList.marketType = marketType;
            }

            if (!_accountInfoData[marketType].positionList.positions[symbol].ContainsKey(PositionSide.BOTH))
            {
                _accountInfoData[marketType].positionList.positions[symbol].TryAdd(PositionSide.BOTH, new PositionData() { symbol = symbol, leverage = leverage, positionSide = PositionSide.BOTH });
            }
            if (!_accountInfoData[marketType].positionList.positions[symbol].ContainsKey(PositionSide.LONG))
            {
                _accountInfoData[marketType].positionList.positions[symbol].TryAdd(PositionSide.LONG, new PositionData() { symbol = symbol, leverage = leverage, positionSide = PositionSide.LONG });
            }
            if (!_accountInfoData[marketType].positionList.positions[symbol].ContainsKey(PositionSide.SHORT))
            {
                _accountInfoData[marketType].positionList.positions[symbol].TryAdd(PositionSide.SHORT, new PositionData() { symbol = symbol, leverage = leverage, positionSide = PositionSide.SHORT });
            }

            position = _accountInfoData[marketType].positionList.positions[symbol];
        }

        /// <summary>
        /// Gated on initialization rather than availability; returns the keys of balances flagged
        /// isDust, or an empty list when there are none.
        /// </summary>
        public bool TryGetDustAssets(MarketType marketType, [MaybeNullWhen(false)] out List<string> assets)
        {
            if (!IsInitialized(marketType))
            {
                assets = null;
                return false;
            }

            if (!_accountInfoData.TryGetValue(marketType, out var accountInfo))
            {
                Achtung.Bug($"No accountInfoData found // marketType: {marketType}");
                assets = null;
                return false;
            }

            assets = new List<string>();
            lock (_lockObject)
            {
                foreach (var (asset, balance) in accountInfo.balances)
                {
                    if (balance.isDust) assets.Add(asset);
                }
            }
            return true;
        }

        /// <summary>
        /// Merges each incoming position into the existing PositionData object instead of replacing
        /// it. References handed out by InitializeDerivative or TryGetPosition therefore see the
        /// new values. Positions absent from the input are left as they were, and an unregistered
        /// market throws KeyNotFoundException.
        /// </summary>
        public void UpdatePositions(MarketType marketType, PositionListData positionList)
        {
            lock (_lockObject)
            {
                foreach (var symbol in positionList.positions)
                {
                    foreach (var positionSide in symbol.Value)
                    {
                        if (!_accountInfoData[marketType].positionList.positions.ContainsKey(positionSide.Value.symbol))
                        {
                            _accountInfoData[marketType].positionList.positions.TryAdd(positionSide.Value.symbol, new ConcurrentDictionary<PositionSide, PositionData>());
                        }

                        if (!_accountInfoData[marketType].positionList.positions[positionSide.Value.symbol].ContainsKey(positionSide.Value.positionSide))
                        {
                            _accountInfoData[marketType].positionList.positions[positionSide.Value.symbol].TryAdd(positionSide.Value.positionSide, new PositionData());
                        }
                        PositionData p = _accountInfoData[marketType].positionList.positions[positionSide.Value.symbol][positionSide.Value.positionSide];

                        p.symbol = symbol.Key;
                        p.marketType = marketType;
                        p.positionStatus = positionSide.Value.positionStatus;
                        // A leverage of zero or less is treated as not reported, so the previously
                        // stored leverage, such as the default from InitializeDerivative, is kept.
                        if (positionSide.Value.leverage > 0)
                        {
                            p.leverage = positionSide.Value.leverage;
                        }
                        p.margin = positionSide.Value.margin;
                        p.positionAmount = positionSide.Value.positionAmount;
                        p.entryPrice = positionSide.Value.entryPrice;
                        p.unrealizedPNL = positionSide.Value.unrealizedPNL;
                        p.liquidationPrice = positionSide.Value.liquidationPrice;
                        p.ROE = positionSide.Value.ROE;
                        p.markPrice = positionSide.Value.markPrice;
                        p.positionSide = positionSide.Value.positionSide;
                        p.marginType = positionSide.Value.marginType;

                        // SetOpenPositions reports a status change through its return value; the
                        // change is only written to the debug log.
                        if (_accountInfoData[marketType].positionList.SetOpenPositions(p.symbol, p, out var oldStatus))
                        {
                            LandeRoUtils.MTLog(MTLogLevel.DEBUG, $"[{marketType} {p.symbol} {p.positionSide}] position status change: {oldStatus}");
                        }
                    }
                }
                if (onPositionsUpdate == null) return;
                // Subscribers receive the incoming list, not the merged stored one.
                onPositionsUpdate(positionList);
            }
        }

        /// <summary>
        /// Returns the stored object; an unknown market throws InvalidOperationException instead of
        /// returning null.
        /// </summary>
        public AccountInfoData GetAllData(MarketType marketType)
        {
            lock (_lockObject)
            {
                if (_accountInfoData.TryGetValue(marketType, out var data))
                {
                    return data;
                }
                throw new InvalidOperationException($"Invalid {nameof(marketType)} value: {marketType}");
            }
        }

        public PositionListData GetPositions(MarketType marketType)
        {
            lock (_lockObject)
            {
                return _accountInfoData[marketType].positionList;
            }
        }

        public bool TryGetPosition(MarketType marketType, string symbol, out ConcurrentDictionary<PositionSide, PositionData> positionSidesData)
        {
            lock (_lockObject)
            {
                // An unregistered market throws KeyNotFoundException; only a missing symbol yields
                // false.
                return _accountInfoData[marketType].positionList.positions.TryGetValue(symbol, out positionSidesData);
            }
        }

        /// <summary>
        /// False when either the symbol or that side is missing; an unregistered market throws.
        /// </summary>
        public bool TryGetPositionData(MarketType marketType, string symbol, PositionSide positionSide, out PositionData positionData)
        {
            lock (_lockObject)
            {
                if (_accountInfoData[marketType].positionList.positions.TryGetValue(symbol, out var positionSidesData))
                {
                    return positionSidesData.TryGetValue(positionSide, out positionData);
                }
            }

            positionData = null;
            return false;
        }

        /// <summary>
        /// Lock-free read; a market never registered counts as unavailable.
        /// </summary>
        public bool IsAvailableByMarket(MarketType marketType)
        {
            {
                if (_isAvailable.TryGetValue(marketType, out bool isAvailable))
                {
                    return isAvailable;
                }
                return false;
            }
        }

        /// <summary>
        /// Bybit keeps a mode per symbol and falls back to ONE_WAY for symbols not recorded,
        /// including the default empty symbol; other exchanges use the account-wide field.
        /// </summary>
        public PositionModeType GetPositionModeType(MarketType marketType, string symbol = "")
        {
            if (_exchangeType == ExchangeType.BYBIT)
            {
                if (_accountInfoData[marketType].positionModes.TryGetValue(symbol, out var result))
                    return result.positionModeType;

                return PositionModeType.ONE_WAY;
            }

            {
                return _accountInfoData[marketType].positionModeType;
            }
        }

        /// <summary>
        /// Sets the account-wide mode; an unknown market is silently ignored and raises no event.
        /// </summary>
        public void SetPositionModeType(MarketType marketType, PositionModeType positionModeType)
        {
            lock (_lockObject)
            {
                if (_accountInfoData.TryGetValue(marketType, out var accountInfoData))
                {
                    accountInfoData.positionModeType = positionModeType;

                    if (onAccountInfoUpdate == null) return;
                    onAccountInfoUpdate(accountInfoData);
                }
            }
        }

        /// <summary>
        /// Per-symbol variant: a new entry is created, or only the mode of an existing entry is
        /// changed, keeping its other fields.
        /// </summary>
        public void SetPositionModeType(MarketType marketType, string symbol, PositionModeType positionModeType)
        {
            lock (_lockObject)
            {
                if (_accountInfoData.TryGetValue(marketType, out var accountInfoData))
                {
                    accountInfoData.positionModes.AddOrUpdate(symbol, new PositionModeInfoData
                    {
                        symbol = symbol,
                        marketType = marketType,
                        positionModeType = positionModeType
                    }, (key, value) =>
                    {
                        value.positionModeType = positionModeType;
                        return value;
                    });

                    if (onAccountInfoUpdate == null) return;
                    onAccountInfoUpdate(accountInfoData);
                }
            }
        }

        public bool GetMultiAssetModeEnabled(MarketType marketType)
        {
            // Outside Binance this is false without looking anything up; for Binance an
            // unregistered market throws.
            return _exchangeType == ExchangeType.BINANCE &&
                   _accountInfoData[marketType].multiAssetModeEnabled;
        }

        public void SetMultiAssetMode(MarketType marketType, bool multiAssetModeEnabled)
        {
            lock (_lockObject)
            {
                if (_accountInfoData.TryGetValue(marketType, out var accountInfoData))
                {
                    accountInfoData.multiAssetModeEnabled = multiAssetModeEnabled;

                    if (onAccountInfoUpdate == null) return;
                    onAccountInfoUpdate(accountInfoData);
                }
            }
        }

        /// <summary>
        /// No availability check here. An unknown asset yields 0 with a debug log. For OKX and
        /// Bybit the lookup uses SPOT, and an unregistered market throws.
        /// </summary>
        public decimal GetAvailableBalance(MarketType marketType, string asset)
        {
            if (_exchangeType is ExchangeType.OKX or ExchangeType.BYBIT) marketType = MarketType.SPOT;

            lock (_lockObject)
            {
                if (_accountInfoData[marketType].balances.TryGetValue(asset, out var balanceData))
                {
                    return (decimal)balanceData.AvailableAmount;
                }
            }
            LandeRoUtils.MTLog(MTLogLevel.DEBUG, $"CheckIfBalanceAvailable | Couldn't get {marketType} {asset} available balance");
            return 0;
        }

        /// <summary>
        /// Compares the extra cost of moving an order from totalAllocated at oldPrice to qty at
        /// newPrice against the available balance. It fails when that extra is greater than or
        /// equal to the balance, and then newQty holds the largest affordable quantity. When it
        /// succeeds, newQty stays 0. Any market other than SPOT, MARGIN or FUTURES takes the
        /// coin-futures branch. That branch divides by both prices, so they must be non-zero.
        /// </summary>
        public bool CheckIfBalanceAvailable(MarketType marketType, TradePairData tradePair, OrderSideType side,
            decimal totalAllocated, decimal qty, out decimal newQty, decimal oldPrice, decimal newPrice,
            LeverageType leverageType)
        {
            newQty = (decimal)0;

            lock (_lockObject)
            {
                string asset = "";
                // Spot and margin buys spend the quote asset and sells spend the base asset;
                // derivatives spend the pair's margin asset.
                if (marketType == MarketType.SPOT || marketType == MarketType.MARGIN)
                    asset = side == OrderSideType.BUY ? tradePair.quoteAsset : tradePair.baseAsset;
                else
                    asset = tradePair.marginAsset;

                decimal currentBalance = GetAvailableBalance(marketType, asset);

                decimal newOrderCost;
                decimal oldOrderCost;

                // Example, spot buy: qty 3 at 50 costs 150, and 1 allocated at 40 costs 40, so the
                // extra is 110. Against a balance of 100 the check fails and newQty = (100 + 40) /
                // 50 = 2.8.
                if (marketType == MarketType.SPOT || marketType == MarketType.MARGIN)
                {
                    newOrderCost = side == OrderSideType.BUY ? qty * newPrice : qty;
                    oldOrderCost = side == OrderSideType.BUY ? totalAllocated * oldPrice : totalAllocated;
                }
                else if (marketType == MarketType.FUTURES)
                {
                    // Unknown leverage falls back to 1 in GetLeverage, so such orders are costed
                    // as unleveraged.
                    GetLeverage(marketType, tradePair.symbol, out int ldrg, leverageType);
                    // Example: leverage 10, qty 2 at 100 costs 20, and 1 allocated at 90 costs 9.
                    // The extra of 11 against a balance of 10 fails, so newQty = (10 + 9) / 100 *
                    // 10 = 1.9, which costs exactly 19.
                    newOrderCost = qty * newPrice / (decimal)ldrg;
                    oldOrderCost = totalAllocated * oldPrice / (decimal)ldrg;
                }
                else // coin futures
                {
                    GetLeverage(marketType, tradePair.symbol, out int ldrg, leverageType);
                    // Contract-sized cost in the coin itself: contracts times contractSize,
                    // divided by price and leverage.
                    newOrderCost = qty * (decimal)tradePair.contractSize / newPrice / (decimal)ldrg;
                    oldOrderCost = totalAllocated * (decimal)tradePair.contractSize / oldPrice / (decimal)ldrg;
                }

                if (newOrderCost - oldOrderCost >= currentBalance)
                {
                    LandeRoUtils.MTLog(MTLogLevel.DEBUG, $"Not available {asset} {newOrderCost} < {currentBalance} | {marketType} {tradePair.symbol} {side} {qty} {newPrice}");
                    if (marketType == MarketType.SPOT || marketType == MarketType.MARGIN)
                    {
                        // Reuses the already allocated cost, so the suggested quantity spends the
                        // current balance plus what the old order held.
                        newQty = side == OrderSideType.BUY ? (currentBalance + oldOrderCost) / newPrice : (currentBalance + oldOrderCost);
                        return false;
                    }
                    else if (marketType == MarketType.FUTURES)
                    {
                        GetLeverage(marketType, tradePair.symbol, out int ldrg, leverageType);
                        newQty = (currentBalance + oldOrderCost) / newPrice * (decimal)ldrg;
                        return false;
                    }
                    else // coin futures
                    {
                        GetLeverage(marketType, tradePair.symbol, out int ldrg, leverageType);
                        newQty = (currentBalance + oldOrderCost) * newPrice * (decimal)ldrg / (decimal)tradePair.contractSize;
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns false and leverage 1 when nothing is stored, which callers such as
        /// CheckIfBalanceAvailable use as a neutral multiplier.
        /// </summary>
        public bool GetLeverage(MarketType marketType, string symbol, out int leverage, LeverageType leverageType)
        {
            lock (_lockObject)
            {
                if (_leverageInfoData.TryGetLeverage(marketType, symbol, leverageType, out int ldrg))
                {
                    leverage = ldrg;
                    return true;
                }
            }

            leverage = 1;
            return false;
        }

        /// <summary>
        /// Yields 0 and false when no risk limit is stored.
        /// </summary>
        public bool GetRiskLimit(MarketType marketType, string symbol, LeverageType leverageType, out double limit)
        {
            lock (_lockObject)
            {
                if (_leverageInfoData.TryGetRiskLimit(marketType, symbol, leverageType, out limit))
                {
                    return true;
                }

                limit = 0;
                return false;
            }
        }

        /// <summary>
        /// Falls back to 1 and false when no maximum is stored.
        /// </summary>
        public bool GetMaxLeverage(MarketType marketType, string symbol, out int maxLeverage)
        {
            lock (_lockObject)
            {
                if (_leverageInfoData.TryGetMaxLeverage(marketType, symbol, out var ldrg))
                {
                    maxLeverage = ldrg;
                    return true;
                }
            }

            maxLeverage = 1;
            return false;
        }

        public bool GetMarginType(MarketType marketType, string symbol, out MarginType marginType)
        {
            // Bybit is either CROSS or ISOLATED for ALL symbols in the USDT Perp Futures.
            if (_exchangeType == ExchangeType.BYBIT) symbol = string.Empty;

            // UNKNOWN with false when nothing is stored for the key, which for Bybit is always the
            // empty symbol.
            lock (_lockObject)
            {
                if (_marginTypeInfoData.TryGetValue(marketType, symbol, out var mt))
                {
                    marginType = mt;
                    return true;
                }
            }

            marginType = MarginType.UNKNOWN;
            return false;
        }

        /// <summary>
        /// Stores the leverage and, when the trade pair is known, a risk limit derived from its
        /// brackets. The limit is the largest value among brackets whose key is at least the new
        /// leverage. Example: brackets {20: 50000, 50: 10000, 125: 1000} with leverage 40 give
        /// max(10000, 1000) = 10000. If no bracket qualifies, 0 is stored. No event is raised.
        /// </summary>
        public void UpdateLeverage(MarketType marketType, string symbol, int newLeverage,
            LeverageType leverageType = LeverageType.UNKNOWN)
        {
            lock (_lockObject)
            {
                // Update RiskLimit
                if (_tradePairsManager.TryGetTradePair(marketType, symbol, out TradePairData tradePair))
                {
                    if (tradePair.brackets.Count >= 0)
                    {
                        double oldLimit = 0;

                        foreach (var bracket in tradePair.brackets)
                        {
                            if (bracket.Key >= newLeverage)
                            {
                                oldLimit = Math.Max(oldLimit, bracket.Value);
                            }
                        }

                        _leverageInfoData.AddOrUpdateRiskLimit(marketType, symbol, leverageType, oldLimit);
                    }
                }

                // Written even when the trade pair is unknown, in which case the stored risk limit
                // is left unchanged.
                _leverageInfoData.AddOrUpdateLeverage(marketType, symbol, leverageType, newLeverage);
            }
        }

        public void UpdateMaxLeverage(MarketType marketType, string symbol, int newLeverage)
        {
            lock (_lockObject)
            {
                // Stored without raising onLeverageInfoUpdate.
                _leverageInfoData.AddOrUpdateMaxLeverage(marketType, symbol, newLeverage);
            }
        }

        public void UpdateMarginType(MarketType marketType, string symbol, MarginType marginType)
        {
            // Bybit is either CROSS or ISOLATED for ALL symbols in the USDT Perp Futures.
            if (_exchangeType == ExchangeType.BYBIT) symbol = string.Empty;

            lock (_lockObject)
            {
                // Stored without raising onMarginTypeInfoUpdate.
                _marginTypeInfoData.AddOrUpdate(marketType, symbol, marginType);
            }
        }

        public LeverageInfoUpdateData GetLeverageInfoUpdateData()
        {
            // Read without _lockObject, unlike the individual leverage getters.
            return _leverageInfoData.GetLeverageInfoUpdateData();
        }

        public bool TryGetLeverageInfoUpdateData(MarketType marketType, string symbol, LeverageType leverageType,
            out LeverageInfoUpdateData leverageInfoUpdateData)
        {
            return _leverageInfoData.TryGetLeverageInfoUpdateData(marketType, symbol, leverageType,
                out leverageInfoUpdateData);
        }

        /// <summary>
        /// Builds a standalone update holding one max-leverage entry, leaving stored data
        /// untouched; its key has the same marketType/symbol shape that UpdateLeverages reads back.
        /// </summary>
        public LeverageInfoUpdateData GetMaxLeverageInfoUpdateData(MarketType marketType, string symbol, int maxLeverage)
        {
            var leverageInfoUpdateData = new LeverageInfoUpdateData();
            leverageInfoUpdateData.maxLeverages[MarketDataKey.GetKey((byte)marketType, symbol)] = maxLeverage;
            return leverageInfoUpdateData;
        }

        /// <summary>
        /// An UNKNOWN market type searches every market, and matching ignores case. searchWeight =
        /// 100 - index, so earlier matches rank higher: "usd" scores 100 in "USDT" and 99 in
        /// "BUSD". An empty substring matches every asset. The weight is written onto the stored
        /// BalanceData objects that are returned, and the search does not take _lockObject.
        /// </summary>
        public void Search(string substring, MarketType marketType, ref List<BalanceData> result)
        {
            result.Clear();

            substring = substring.ToLower();

            foreach (var (key, value) in _accountInfoData)
            {
                if (marketType != MarketType.UNKNOWN && key != marketType)
                {
                    continue;
                }

                var balances = value?.balances;
                if (balances == null)
                {
                    continue;
                }

                foreach (var (_, balance) in balances)
                {
                    int index = balance.asset.ToLower().IndexOf(substring, StringComparison.OrdinalIgnoreCase);
                    if (index >= 0)
                    {
                        balance.searchWeight = 100 - index;
                        result.Add(balance);
                    }
                }
            }
        }

        public MarginTypeInfoUpdateData GetMarginTypeInfoUpdateData()
        {
            return _marginTypeInfoData.GetMarginTypeInfoUpdateData();
        }

        public bool TryGetMarginTypeInfoUpdateData(MarketType marketType, string symbol,
            out MarginTypeInfoUpdateData data)
        {
            return _marginTypeInfoData.TryGetMarginTypeInfoUpdateData(marketType, symbol, out data);
        }

        /// <summary>
        /// Lock-free; false for an unknown market or symbol, with data left null when the market is
        /// unknown.
        /// </summary>
        public bool TryGetPositionModeInfoData(MarketType marketType, string symbol,
            out PositionModeInfoData data)
        {
            data = null;

            if (_accountInfoData.TryGetValue(marketType, out var AIData))
                return AIData.positionModes.TryGetValue(symbol, out data);

            return false;
        }

        /// <summary>
        /// Applies max leverages, leverages and risk limits in that order, then raises one event
        /// with the incoming data while still holding the lock; key fields are cast back to their
        /// enum types.
        /// </summary>
        public void UpdateLeverages(LeverageInfoUpdateData leverageInfoUpdateData)
        {
            lock (_lockObject)
            {
                foreach (var (key, value) in leverageInfoUpdateData.maxLeverages)
                {
                    _leverageInfoData.AddOrUpdateMaxLeverage((MarketType)key.marketType, key.symbol, value);
                }

                foreach (var (key, value) in leverageInfoUpdateData.leverages)
                {
                    _leverageInfoData.AddOrUpdateLeverage((MarketType)key.marketType, key.symbol,
                        (LeverageType)key.leverageType, value);
                }

                foreach (var (key, value) in leverageInfoUpdateData.riskLimits)
                {
                    _leverageInfoData.AddOrUpdateRiskLimit((MarketType)key.marketType, key.symbol,
                        (LeverageType)key.leverageType, value);
                }

                onLeverageInfoUpdate?.Invoke(leverageInfoUpdateData);
            }
        }

        /// <summary>
        /// Keys are stored as given; the Bybit empty-symbol mapping of UpdateMarginType is not
        /// applied here.
        /// </summary>
        public void UpdateMarginTypes(MarginTypeInfoUpdateData marginTypeInfoUpdateData)
        {
            lock (_lockObject)
            {
                foreach (var (key, value) in marginTypeInfoUpdateData.marginTypes)
                {
                    _marginTypeInfoData.AddOrUpdate((MarketType)key.marketType, key.symbol, value);
                }

                onMarginTypeInfoUpdate?.Invoke(marginTypeInfoUpdateData);
            }
        }

        /// <summary>
        /// The incoming object replaces any stored entry for the symbol; the event fires even when
        /// the market is unknown and nothing was stored.
        /// </summary>
        public void UpdatePositionsModes(PositionModeInfoData data)
        {
            lock (_lockObject)
            {
                if (_accountInfoData.TryGetValue(data.marketType, out var AIData))
                    AIData.positionModes.AddOrUpdate(data.symbol, data, (key, value) =>
                    {
                        value = data;
                        return value;
                    });


                onPositionModesInfoUpdate?.Invoke(data);
            }
        }

        /// <summary>
        /// Copies only the liquidation price, and only onto positions that already exist; unknown
        /// symbols or sides are skipped, yet subscribers still receive the whole incoming list.
        /// </summary>
        public void UpdateLiquidationPrice(MarketType marketType, PositionListData positionList)
        {
            lock (_lockObject)
            {
                foreach (var symbol in positionList.positions)
                {
                    foreach (var positionSide in symbol.Value)
                    {
                        if (_accountInfoData[marketType].positionList.positions.ContainsKey(positionSide.Value.symbol) &&
                            _accountInfoData[marketType].positionList.positions[positionSide.Value.symbol].ContainsKey(positionSide.Value.positionSide))
                        {
                            _accountInfoData[marketType].positionList.positions[positionSide.Value.symbol][positionSide.Value.positionSide].liquidationPrice = positionSide.Value.liquidationPrice;
                        }
                    }
                }
                if (onPositionsUpdate == null) return;
                onPositionsUpdate(positionList);
            }
        }
    }
}
