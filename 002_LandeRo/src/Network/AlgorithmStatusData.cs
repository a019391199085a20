/*
 * Reports one algorithm's running and processing flags by id as a fixed 10-byte record: an Int64
 * id followed by two one-byte booleans.
 */
using System;
using System.IO;
using LandeRo.Types;
using LandeRo.Utils;

namespace LandeRo.Network
{
    public class AlgorithmStatusData : NetworkData
    {
        public long id;
        public bool isRunning;
        public bool isProcessing;

        public override byte[] Serialize()
        {
            using var stream = new MemoryStream();
            using var writer = new BinaryWriter(stream);

            try
            {
                writer.Write(id);
                writer.Write(isRunning);
                writer.Write(isProcessing);

                writer.Flush();
            }
            catch (Exception e)
            {
                LandeRoUtils.MTLog(MTLogLevel.ERROR, e.Message);
                // Write failures are logged and give null.
                return null;
            }

            return stream.ToArray();
        }

        public override bool Deserialize(byte[] data)
        {
            using var stream = new MemoryStream(data);
            using var reader = new BinaryReader(stream);

            try
            {
                // A shorter input throws inside the try, so the method logs and returns false,
                // with id possibly already updated.
                id = reader.ReadInt64();
                isRunning = reader.ReadBoolean();
                isProcessing = reader.ReadBoolean();
            }
            catch (Exception e)
            {
                LandeRoUtils.MTLog(MTLogLevel.ERROR, e.Message);
                return false;
            }

            return true;
        }
    }
}
