/*
 * Round-trips a single exchange-type value as a one-byte payload. Serialize writes the enum cast
 * to a byte and Deserialize reads it back into the same field. Both catch stream errors, log them
 * and report failure: Serialize returns null, Deserialize returns false.
 */
using System;
using System.IO;
using LandeRo.Types;
using LandeRo.Utils;

namespace LandeRo.Network
{
    public class UDSSubscribeData : NetworkData
    {
        public ExchangeType exchangeType;

        public override byte[] Serialize()
        {
            using (MemoryStream memory = new MemoryStream())
            {
                using (BinaryWriter writer = new BinaryWriter(memory))
                {
                    try
                    {
                        // The cast keeps only the low byte, so the payload is always exactly one
                        // byte long.
                        writer.Write((byte)exchangeType);

                        writer.Flush();
                    }
                    catch (Exception ex)
                    {
                        LandeRoUtils.MTLog(MTLogLevel.ERROR, ex.Message, "Serialize");
                        return null;
                    }
                }

                // This runs after the writer has been disposed and the stream closed;
                // MemoryStream.ToArray still returns the buffered bytes in that state.
                return memory.ToArray();
            }
        }

        public override bool Deserialize(byte[] data)
        {
            using (MemoryStream memory = new MemoryStream(data))
            {
                using (BinaryReader reader = new BinaryReader(memory))
                {
                    try
                    {
                        // An empty array makes ReadByte throw EndOfStreamException, which the
                        // catch turns into a logged error and a false result.
                        exchangeType = (ExchangeType)reader.ReadByte();
                    }
                    catch (Exception ex)
                    {
                        LandeRoUtils.MTLog(MTLogLevel.ERROR, ex.Message, "Deserialize");
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
