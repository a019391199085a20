/*
 * Keeps current balances keyed by asset name. It also keeps a running total of their estimations
 * in the default asset and the Unix-seconds time of the last change. AddOrUpdateIfNeeded and
 * AddDelta store a fresh copy, recompute its estimation and dust flag through RecalcBalanceFields,
 * and shift the total by the new estimation minus the old one, all under one lock. RecalcTotalUSDT
 * rebuilds the total from scratch and writes estimations into the stored entries.
 */
namespace LandeRo.Network;

using System;
using System.Collections.Concurrent;
using LandeRo.Managers;
using LandeRo.Utils;

public class BalanceListData : ConcurrentDictionary<string, BalanceData>
{
    private          double _totalUSDT;
    private          long   _lastUpdate;
    private readonly object _lock = new();

    public double TotalUSDT => _totalUSDT;
    public long   LastUpdate => _lastUpdate;

    internal void SetLastUpdate(long lastUpdate) => _lastUpdate = lastUpdate;
    internal void SetTotalUSDT(double amount) => _totalUSDT = amount;

    /// <summary>
    /// Returns false, changing nothing, when the stored balance compares equal under IsEqual.
    /// Example: if the stored estimation is 10 and the new copy recalculates to 12, the total grows
    /// by 2 and the method returns true.
    /// </summary>
    public bool AddOrUpdateIfNeeded(BalanceData balance, TradePairManager tradePairsManager, IExchangeUtils exchangeUtils)
    {
        lock (_lock)
        {
            // The key is the asset only, so a balance for the same asset on another market
            // replaces the existing entry.
            var updateKey = balance.asset;
            var estimation = 0.0;
            if (TryGetValue(updateKey, out var currBalance))
            {
                if (currBalance.IsEqual(balance))
                    return false;

                estimation = currBalance.estimation;
            }

            // A copy is stored so the caller's object is neither kept nor changed by
            // RecalcBalanceFields.
            var combinedBalance = new BalanceData(balance);
            RecalcBalanceFields(combinedBalance, tradePairsManager, exchangeUtils);

            this[updateKey] = combinedBalance;

            if (estimation != combinedBalance.estimation)
            {
                _totalUSDT += combinedBalance.estimation - estimation;
            }

            UpdateLastUpdate();

            return true;
        }
    }

    /// <summary>
    /// Adds delta.totalAmount to the stored total and keeps the stored locked amount and market.
    /// With no entry yet, a copy of delta becomes the balance. Example: a stored total of 3 plus a
    /// delta of 2 gives 5, which is priced again. Returns the newly stored object.
    /// </summary>
    public BalanceData AddDelta(BalanceData delta, TradePairManager tradePairsManager, IExchangeUtils exchangeUtils)
    {
        lock (_lock)
        {
            var updateKey = delta.asset;
            double oldEstimation;
            BalanceData balance;

            if (TryGetValue(updateKey, out var sourceBalance))
            {
                oldEstimation = sourceBalance.estimation;
                balance = new BalanceData(sourceBalance) { totalAmount = sourceBalance.totalAmount + delta.totalAmount };
            }
            else    // Add new balance
            {
                oldEstimation = 0.0;
                balance       = new BalanceData(delta);
            }

            RecalcBalanceFields(balance, tradePairsManager, exchangeUtils);

            this[updateKey] = balance;
            _totalUSDT += balance.estimation - oldEstimation;

            UpdateLastUpdate();

            return balance;
        }
    }

    /// <summary>
    /// Estimation is total times the price of the asset in the default asset. For example, 2 units
    /// at price 30 give 60. It is 0 when the total is 0 or negative, or when no price is found.
    /// </summary>
    private static void RecalcBalanceFields(BalanceData balance, TradePairManager tradePairsManager, IExchangeUtils exchangeUtils)
    {
        if (balance.totalAmount > 0 &&
            tradePairsManager.TryGetPrice(balance.asset, exchangeUtils.DefaultAsset, out var price, true))
        {
            balance.estimation = balance.totalAmount * price;
        }
        else
        {
            balance.estimation = 0.0;
        }

        balance.isDust = tradePairsManager.GetIsDust(balance);
    }

    /// <summary>
    /// Default-asset balances count at face amount and keep their stored estimation. Other assets
    /// are priced, and an unpriceable one counts as 0. Entries with a zero amount are skipped and
    /// keep their old estimation.
    /// </summary>
    public double RecalcTotalUSDT(TradePairManager tradePairsManager, IExchangeUtils exchangeUtils)
    {
        var baseAsset = exchangeUtils.DefaultAsset;

        lock (_lock)
        {
            var newTotalUSDT = 0.0;
            foreach (var (asset, balance) in this)
            {
                var amount = balance.totalAmount;
                if (amount != 0)
                {
                    // The comparison ignores case, so "usdt" and "USDT" count as the default
                    // asset.
                    if (!balance.asset.Equals(exchangeUtils.DefaultAsset, StringComparison.OrdinalIgnoreCase))
                    {
                        if (tradePairsManager.TryGetPrice(asset, baseAsset, out var price, false))
                            amount *= price;
                        else    // Unable to convert balance to destination asset
                            amount = 0;

                        balance.estimation = amount;
                    }

                    newTotalUSDT += amount;
                }
            }

            _totalUSDT = newTotalUSDT;

            return _totalUSDT;
        }
    }

    private void UpdateLastUpdate()
    {
        _lastUpdate = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    /// <summary>
    /// Stores the same BalanceData objects as other, not copies. It holds other's lock while
    /// copying, but not this instance's lock.
    /// </summary>
    public void AssignFrom(BalanceListData other)
    {
        lock (other._lock)
        {
            // Clearing first removes assets that other does not have.
            Clear();
            foreach (var (key, value) in other)
                this[key] = value;
            _totalUSDT  = other._totalUSDT;
            _lastUpdate = other._lastUpdate;
        }
    }

    /// <summary>
    /// The action runs while the lock is held, so the add and recalc methods on other threads wait
    /// until it finishes.
    /// </summary>
    public void Each(Action<BalanceData> action)
    {
        lock (_lock)
        {
            foreach ((_, BalanceData balance) in this) action(balance);
        }
    }
}
