/*
 * Deposit address for a coin, made of coin, address and tag written as three length-prefixed
 * strings. Null fields are written as empty strings, so a round trip turns a null tag into "".
 * Deserialize returns false if the data ends before all three strings are read.
 */
namespace LandeRo.Network
{
    using System;
    using System.IO;
    using LandeRo.Utils;

    public class DepositAddressData : NetworkData
    {
        public string coin;
        public string address;
        public string tag;

        public override byte[] Serialize()
        {
            using var  memoryStream = new MemoryStream();
            using var writer = new BinaryWriter(memoryStream);

            try
            {
                writer.Write(coin ?? "");
                writer.Write(address ?? "");
                writer.Write(tag ?? "");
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
                // The strings are read in the order they were written, since nothing marks where
                // each one starts.
                coin = reader.ReadString();
                address = reader.ReadString();
                tag = reader.ReadString();
            }
            catch (Exception ex)
            {
                LandeRoUtils.MTLog(MTLogLevel.ERROR, ex.Message);
                return false;
            }

            return true;
        }
    }
}
