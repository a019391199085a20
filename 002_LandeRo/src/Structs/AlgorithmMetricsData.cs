/*
 * A value type that holds an id and a float depth and turns them into a fixed binary layout and
 * back. Serialize writes the id and then the depth. Deserialize reads them back in the same order,
 * so both methods have to change together. Each method logs an error and reports failure through
 * its return value.
 */
using System;
using System.IO;
using LandeRo.Types;
using LandeRo.Utils;

namespace LandeRo.Structs
{
    public struct AlgorithmMetricsData
    {
        public long id;
        public float shotDepth;

        /// <summary>
        /// The result is 12 bytes: an 8-byte long followed by a 4-byte float, both little-endian as
        /// BinaryWriter writes them. It returns null if a write throws. ToArray still works after
        /// the writer has closed the stream.
        /// </summary>
        public readonly byte[] Serialize()
        {
            using (var ms = new MemoryStream())
            {
                using (var bw = new BinaryWriter(ms))
                {
                    try
                    {
                        //Write data
                        bw.Write(this.id);
                        bw.Write(this.shotDepth);
                        bw.Flush();
                    }
                    catch (Exception e)
                    {
                        Utils.LandeRoUtils.MTLog(MTLogLevel.ERROR, e.Message);
                        return null;
                    }
                }
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Data shorter than 12 bytes throws EndOfStreamException, which gives false. If that
        /// happens after the id was read, the id has already been overwritten. Bytes after the
        /// first 12 are ignored.
        /// </summary>
        public bool Deserialize(byte[] data)
        {
            using (var ms = new MemoryStream(data))
            {
                using (var br = new BinaryReader(ms))
                {
                    try
                    {
                        //Read data
                        this.id = br.ReadInt64();
                        this.shotDepth = br.ReadSingle();
                    }
                    catch (Exception e)
                    {
                        Utils.LandeRoUtils.MTLog(MTLogLevel.ERROR, e.Message);
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
