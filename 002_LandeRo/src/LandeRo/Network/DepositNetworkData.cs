/*
 * Describes one deposit network for a coin and converts it to bytes and back with BinaryWriter and
 * BinaryReader. The five strings are written in a fixed order, followed by the enable flag, and
 * Deserialize must read them in that same order. Null strings are written as empty ones, so a
 * round trip yields "" instead of null. Failures in either direction are logged and reported as
 * null or false. The class also orders entries by comparing their string fields one after another.
 */
using LandeRo.Utils;
using System;
using System.IO;

namespace LandeRo.Network
{
    public class DepositNetworkData : NetworkData, IComparable, IComparable<DepositNetworkData>
    {
        public string coin;
        public string name;
        public string network;
        public string depositDesc;
        public bool depositEnable;
        public string specialTips;

        public override byte[] Serialize()
        {
            using (var mStream = new MemoryStream())
            {
                using (var writer = new BinaryWriter(mStream))
                {
                    try
                    {
                        // BinaryWriter writes each string with a length prefix. specialTips is
                        // written before depositEnable, which matches the read order in
                        // Deserialize.
                        writer.Write(coin ?? "");
                        writer.Write(name ?? "");
                        writer.Write(network ?? "");
                        writer.Write(depositDesc ?? "");
                        writer.Write(specialTips ?? "");
                        writer.Write(depositEnable);

                        writer.Flush();
                    }
                    catch (Exception ex)
                    {
                        // The exception message is logged and the caller gets null instead of a
                        // partial buffer.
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
                        coin = reader.ReadString();
                        name = reader.ReadString();
                        network = reader.ReadString();
                        depositDesc = reader.ReadString();
                        specialTips = reader.ReadString();
                        // The flag is read last because Serialize writes it after all five
                        // strings.
                        depositEnable = reader.ReadBoolean();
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

        /// <summary>
        /// Any object that is not a DepositNetworkData, including null, makes this instance sort
        /// after it (the method returns 1).
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is not DepositNetworkData other)
                return 1;

            return CompareTo(other);
        }

        /// <summary>
        /// Uses the default culture-sensitive string.Compare on coin, then name, network,
        /// depositDesc and specialTips, and returns the first nonzero result. For example, two
        /// entries with coin "ETH" tie on coin, and name decides. depositEnable takes no part, so
        /// two entries that differ only in that flag compare equal.
        /// </summary>
        public int CompareTo(DepositNetworkData other)
        {
            var result = string.Compare(coin, other.coin);
            if (result != 0)
                return result;

            result = string.Compare(name, other.name);
            if (result != 0)
                return result;

            result = string.Compare(network, other.network);
            if (result != 0)
                return result;

            result = string.Compare(depositDesc, other.depositDesc);
            if (result != 0)
                return result;

            return string.Compare(specialTips, other.specialTips);
        }
    }
}
