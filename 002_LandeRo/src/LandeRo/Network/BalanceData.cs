/*
 * Holds one asset's balance on one market and converts it to and from binary. Only marketType,
 * asset, totalAmount, lockedAmount, estimation and isDust go on the wire. isTransferable and
 * searchWeight keep their defaults after Deserialize. The copy constructor copies all eight
 * fields. IsEqual compares only market, asset, total and locked, so a change in estimation or the
 * dust flag alone does not count as a difference.
 */
namespace LandeRo.Network
{
    using System;
    using System.IO;
    using LandeRo.Types;
    using LandeRo.Utils;

    public class BalanceData : NetworkData
    {
        /// <summary>
        /// Clamped at zero: a total of 5 with 7 locked gives 0, not -2.
        /// </summary>
        public double AvailableAmount => Math.Max(0.0, totalAmount - lockedAmount);

        public MarketType marketType;
        public string     asset;
        public double     totalAmount;
        public double     lockedAmount;
        public bool       isTransferable;
        public double     estimation;
        public int        searchWeight;
        public bool       isDust;

        public BalanceData()
        {
        }

        public BalanceData(BalanceData balanceData)
        {
            marketType     = balanceData.marketType;
            asset          = balanceData.asset;
            totalAmount    = balanceData.totalAmount;
            lockedAmount   = balanceData.lockedAmount;
            isTransferable = balanceData.isTransferable;
            estimation     = balanceData.estimation;
            searchWeight   = balanceData.searchWeight;
            isDust         = balanceData.isDust;
        }

        /// <summary>
        /// Uses exact double equality. BalanceListData relies on it to skip updates that change
        /// nothing. The argument must not be null.
        /// </summary>
        public bool IsEqual(BalanceData balanceData)
        {
            return  marketType  == balanceData.marketType &&
                asset       == balanceData.asset &&
                totalAmount == balanceData.totalAmount &&
                lockedAmount == balanceData.lockedAmount;
        }

        public override byte[] Serialize()
        {
            using var  memoryStream = new MemoryStream();
            using var writer = new BinaryWriter(memoryStream);

            try
            {
                writer.Write((byte)marketType);
                // A null asset is written as an empty string, so after a round trip it comes back
                // as "".
                writer.Write(asset ?? "");
                writer.Write(totalAmount);
                writer.Write(lockedAmount);
                writer.Write(estimation);
                writer.Write(isDust);
                writer.Flush();
            }
            catch (Exception ex)
            {
                LandeRoUtils.MTLog(MTLogLevel.ERROR, ex.Message);
                return null;
            }

            return memoryStream.ToArray();
        }

        public override bool Deserialize(byte[] data)
        {
            using var  memoryStream = new MemoryStream(data);
            using var reader = new BinaryReader(memoryStream);

            try
            {
                // Fields must be read in exactly the order Serialize writes them, because there
                // are no tags or offsets.
                marketType     = (MarketType)reader.ReadByte();
                asset          = reader.ReadString();
                totalAmount    = reader.ReadDouble();
                lockedAmount   = reader.ReadDouble();
                estimation     = reader.ReadDouble();
                isDust         = reader.ReadBoolean();
            }
            catch (Exception ex)
            {
                LandeRoUtils.MTLog(MTLogLevel.ERROR, ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Zero locked, zero estimation and a false dust flag are left out. For example, asset
        /// "ABC" with total 2, locked 0.5, estimation 0 and isDust false prints as {'ABC', market,
        /// 2, locked: 0.5}.
        /// </summary>
        public override string ToString()
        {
            return $"{{'{asset ?? "<null>"}', {marketType}, {totalAmount}" +
            (lockedAmount != 0 ? ", locked: " + lockedAmount : "") +
            (estimation   != 0 ? ", estim: "  + estimation : "") +
            (isDust ? ", isDust: true" : "") +
            "}";
        }
    }
}
