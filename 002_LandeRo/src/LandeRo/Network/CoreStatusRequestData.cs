/*
 * One-byte request asking the core for status on a given exchange. Serialize writes exchangeType
 * as a byte, and Deserialize reads it back. An empty buffer makes ReadByte throw, which is logged
 * and returned as false.
 */
using System;
using System.IO;
using System.Net.NetworkInformation;
using LandeRo.Types;
using LandeRo.Utils;

namespace LandeRo.Network
{
    public class CoreStatusRequestData : NetworkData
    {
        public ExchangeType exchangeType;

        public override byte[] Serialize()
        {
            using var memoryStream = new MemoryStream();
            using var writer = new BinaryWriter(memoryStream);

            try
            {
                writer.Write((byte)exchangeType);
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
            using var memoryStream = new MemoryStream(data);
            using var reader = new BinaryReader(memoryStream);

            try
            {
                // Enum casts are not checked, so any byte is accepted, including values with no
                // named ExchangeType member.
                exchangeType = (ExchangeType)reader.ReadByte();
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
