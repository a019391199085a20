/*
 * Carries an archive type tag and an opaque byte payload. Serialize writes a one-byte type, a
 * 32-bit length and then the bytes. Deserialize reads them back in the same order. Any exception
 * is logged, and the caller gets null from Serialize or false from Deserialize.
 */
namespace LandeRo.Network
{
    using System;
    using System.IO;
    using LandeRo.Types;
    using LandeRo.Utils;

    public class ArchiveData : NetworkData
    {
        public ArchiveType archiveType;
        public byte[] value;

        public override bool Deserialize(byte[] data)
        {
            using var  memoryStream = new MemoryStream(data);
            using var reader = new BinaryReader(memoryStream);

            try
            {
                archiveType = (ArchiveType)reader.ReadByte();
                // The length read here must match the byte count that follows. A negative value
                // makes ReadBytes throw, and the catch turns that into false.
                int len = reader.ReadInt32();
                value = reader.ReadBytes(len);
            }
            catch (Exception ex)
            {
                LandeRoUtils.MTLog(MTLogLevel.ERROR, ex.Message);
                return false;
            }

            return true;
        }

        public override byte[] Serialize()
        {
            using var  memoryStream = new MemoryStream();
            using var writer = new BinaryWriter(memoryStream);

            try
            {
                writer.Write((byte)archiveType);
                // A null value throws here, so Serialize logs the error and returns null.
                writer.Write((int)value.Length);
                writer.Write(value, 0, value.Length);
                writer.Flush();
            }
            catch (Exception ex)
            {
                LandeRoUtils.MTLog(MTLogLevel.ERROR, ex.Message);
                return null;
            }

            return memoryStream.ToArray();
        }
    }
}
