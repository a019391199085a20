/*
 * Holds one market's account snapshot (balances, the trading flag, futures position-mode settings
 * and open positions) and converts it to a flat binary message and back. Serialize and Deserialize
 * must stay in lockstep. Fixed fields come in a set order, and every nested object is stored as an
 * Int32 byte length followed by that object's own serialized bytes. The nested objects are each
 * balance, each position-mode entry and the position list. The balance helpers at the end forward
 * to the shared balances collection, except that the aggregate asset is answered from its stored
 * total.
 */
using System;
using System.IO;
using System.Collections.Concurrent;
using LandeRo.Types;
using LandeRo.Utils;
using LandeRo.Managers;

namespace LandeRo.Network
{
    public class AccountInfoData : NetworkData
    {
        /// <summary>
        /// Readonly and created here, so it is never reassigned; Deserialize fills this same
        /// instance rather than replacing it.
        /// </summary>
        public readonly BalanceListData balances = new BalanceListData();

        public long eventTime;

        public MarketType marketType;

        public PositionModeType positionModeType;
        /// <summary>
        /// Keyed by symbol. Deserialize adds with TryAdd, so an incoming entry whose symbol is
        /// already present leaves the existing entry in place, and entries from before the call are
        /// not removed.
        /// </summary>
        public ConcurrentDictionary<string, PositionModeInfoData> positionModes = new ConcurrentDictionary<string, PositionModeInfoData>();

        public bool canTrade;
        public bool multiAssetModeEnabled;
        
        ///////////////////////////////////

        public PositionListData	positionList;

        ///////////////////////////////////

        public AccountInfoData (MarketType marketType)
        {
            this.marketType = marketType;
            positionList = new PositionListData(marketType);
        }
        
        public override byte[] Serialize ()
        {
            using var stream = new MemoryStream();
            using var writer = new BinaryWriter (stream);

            try
            {
                writer.Write ((byte)marketType);

                writer.Write(eventTime);

                writer.Write(canTrade);

                //////////////
                // account balances

                writer.Write(balances.LastUpdate);
                writer.Write(balances.TotalUSDT);
                // The count is written before the entries so the reader knows how many
                // length-prefixed blobs follow; an account with zero balances gives just this
                // Int32 and no blobs.
                int	count = balances.Count;
                writer.Write(count);
                foreach ((string _, BalanceData value) in balances)
                {
                    byte[] buf = value.Serialize();
                    // The length prefix lets the reader take exactly this many bytes for one
                    // balance, whatever BalanceData's own layout is.
                    writer.Write(buf.Length);
                    writer.Write(buf);
                }

                //////////////
                // futures: position mode

                writer.Write ((byte)positionModeType);
                writer.Write(multiAssetModeEnabled);
                
                count = positionModes.Count;
                writer.Write(count);
                foreach ((string _, PositionModeInfoData value) in positionModes)
                {
                    byte[]	buf = value.Serialize();
                    writer.Write(buf.Length);
                    writer.Write(buf);
                }

                //////////////
                // positions

                byte[] buffer = positionList.Serialize();
                writer.Write(buffer.Length);
                writer.Write(buffer);
                ///////////////

                writer.Flush ();
            }
            catch (Exception e)
            {
                LandeRoUtils.MTLog(MTLogLevel.ERROR, e.Message);
                // Any exception while writing is logged and turned into a null result, so callers
                // must check for null before sending.
                return null;
            }

            return stream.ToArray();
        }

        public override bool Deserialize (byte [] data)
        {
            using var stream = new MemoryStream (data);
            using var reader = new BinaryReader (stream);

            try
            {
                // Reads follow exactly the write order of Serialize; reordering either side shifts
                // every later field.
                marketType = (MarketType)reader.ReadByte();

                eventTime = reader.ReadInt64();

                canTrade = reader.ReadBoolean();

                (int count, int byteCount) = (0, 0);

                //////////////
                // account balances

                balances.SetLastUpdate(reader.ReadInt64());
                balances.SetTotalUSDT(reader.ReadDouble());
                count = reader.ReadInt32();
                for (int n = 0; n < count; n++)
                {
                    byteCount = reader.ReadInt32();
                    // ReadBytes returns fewer bytes than asked if the stream ends early, and the
                    // shortened buffer is still handed to the balance's own Deserialize.
                    byte[] buf = reader.ReadBytes(byteCount);
                    var balance = new BalanceData();
                    balance.Deserialize(buf);
                    balances.TryAdd(balance.asset, balance);
                }

                //////////////
                // futures: position mode
                
                positionModeType = (PositionModeType)reader.ReadByte();

                multiAssetModeEnabled = reader.ReadBoolean();

                count = reader.ReadInt32();
                for (int n = 0; n < count; n++)
                {
                    byteCount = reader.ReadInt32();
                    
                    byte[] buffer = reader.ReadBytes(byteCount);
                    var info = new PositionModeInfoData();
                    info.Deserialize(buffer);
                    positionModes.TryAdd(info.symbol, info);
                }

                //////////////
                // positions

                positionList = new PositionListData(0);
                byteCount = reader.ReadInt32();
                positionList.Deserialize(reader.ReadBytes(byteCount));
                ///////////////
            }
            catch (Exception e)
            {
                LandeRoUtils.MTLog(MTLogLevel.ERROR, e.Message);
                // Failure is reported as false after logging; fields read before the failure keep
                // their new values.
                return false;
            }

            return true;
        }

        public bool TryGetBalances(out BalanceListData data)
        {
            if (balances == null)
            {
                data = new BalanceListData();
                return false;
            }

            data = balances;
            
            return true;
        }

        public bool TryGetBalance(string asset, out BalanceData data, IExchangeUtils exchangeUtils)
        {
            // Example: if balances.TotalUSDT is 1250.5 and the asked asset equals
            // BalanceTotalAsset, the result is a new BalanceData with totalAmount 1250.5 and this
            // account's market type, returned with true, without looking at the per-asset entries.
            if (asset == exchangeUtils.BalanceTotalAsset)
            {
                data = new BalanceData
                {
                    asset = asset,
                    marketType = marketType,
                    totalAmount = balances.TotalUSDT
                };
                return true;
            }

            // Any other asset is a plain lookup, and false means the asset has no entry.
            return balances.TryGetValue(asset, out data);
        }

        public bool AddOrUpdateBalance(BalanceData balance, TradePairManager tradePairsManager, IExchangeUtils exchangeUtils)
            => balances.AddOrUpdateIfNeeded(balance, tradePairsManager, exchangeUtils);

        public BalanceData AddBalanceDelta(BalanceData delta, TradePairManager tradePairsManager, IExchangeUtils exchangeUtils)
            => balances.AddDelta(delta, tradePairsManager, exchangeUtils);

    }
}
