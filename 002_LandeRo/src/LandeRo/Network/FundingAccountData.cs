/*
 * Sends an account's balance list as bytes: the last-update time, the USDT total, the entry count,
 * then each BalanceData as a length-prefixed block. Deserialize reads the header into the existing
 * balances object through its setters and adds each parsed BalanceData under its asset.
 * TryAddOrUpdateBalance hands single balance changes to the list's AddOrUpdateIfNeeded, together
 * with the trade pair manager and the exchange utilities.
 */
using LandeRo.Managers;
using LandeRo.Utils;
using System;
using System.IO;

namespace LandeRo.Network
{
    public class FundingAccountData : NetworkData
    {
        public BalanceListData balances = new();

        public override byte[] Serialize()
        {
            using (var mStream = new MemoryStream())
            {
                using (var writer = new BinaryWriter(mStream))
                {
                    try
                    {
                        writer.Write(balances.LastUpdate);
                        writer.Write(balances.TotalUSDT);
                        // The count is written before the loop, so the number of blocks enumerated
                        // below must equal it, or the reader will expect a different number of
                        // blocks.
                        writer.Write(balances.Count);

                        foreach (var balance in balances)
                        {
                            // Each balance serializes itself and is prefixed with its byte length,
                            // so the reader can cut out exactly one block.
                            var balanceData = balance.Value.Serialize();
                            writer.Write(balanceData.Length);
                            writer.Write(balanceData);
                        }

                        writer.Flush();
                    }
                    catch (Exception ex)
                    {
                        LandeRoUtils.MTLog(Utils.MTLogLevel.ERROR, ex.Message);
                        return null;
                    }
                }

                return mStream.ToArray();
            }
        }

        public override bool Deserialize(byte[] data)
        {
            using (var mStream = new MemoryStream(data))
            {
                using (var reader = new BinaryReader(mStream))
                {
                    try
                    {
                        // Header values are read in the order Serialize wrote them and stored into
                        // the existing balances instance instead of a new one.
                        balances.SetLastUpdate(reader.ReadInt64());
                        balances.SetTotalUSDT(reader.ReadDouble());
                        int count = reader.ReadInt32();
                        for (int i = 0; i < count; i++)
                        {
                            var balanceDataLen = reader.ReadInt32();
                            // The length prefix bounds each read to one balance, keeping the
                            // stream aligned for the next entry.
                            var balanceData = reader.ReadBytes(balanceDataLen);

                            BalanceData balance = new();
                            balance.Deserialize(balanceData);

                            // Each parsed balance is added via TryAdd, keyed by its asset name.
                            balances.TryAdd(balance.asset, balance);
                        }
                    }
                    catch (Exception ex)
                    {
                        LandeRoUtils.MTLog(Utils.MTLogLevel.ERROR, ex.Message);
                        return false;
                    }
                }
            }

            return true;
        }

        // exchangeUtils can be null if we received only balance and know for sure that it has free balance (not lock)
        public bool TryAddOrUpdateBalance(BalanceData balance, TradePairManager tradePairsManager, IExchangeUtils exchangeUtils)
        {
            // Returns whatever AddOrUpdateIfNeeded reports. The decision whether to change the
            // stored balance lies in BalanceListData.
            return balances.AddOrUpdateIfNeeded(balance, tradePairsManager, exchangeUtils);
        }
    }
}
