/*
 * Carries an algorithm group's id, name and type and converts them to and from binary in that
 * order. CopyFrom updates the name and type but keeps the target's id, whereas the copy
 * constructor copies all three.
 */
using System;
using System.IO;
using LandeRo.Types;
using LandeRo.Utils;

namespace LandeRo.Network
{
    public class AlgorithmGroupData : NetworkData
    {
        public long id;
        public string name;
        public AlgorithmGroupType groupType;

        public AlgorithmGroupData() {}

        public AlgorithmGroupData(AlgorithmGroupData source)
        {
            id = source.id;
            name = source.name;
            groupType = source.groupType;
        }

        public void CopyFrom(AlgorithmGroupData source)
        {
            name = source.name;
            groupType = source.groupType;
        }

        public override byte[] Serialize()
        {
            using var stream = new MemoryStream();
            using var writer = new BinaryWriter(stream);
                
            try
            {
                writer.Write(id);
                // A null name goes out as an empty string, since the reader always expects a
                // length-prefixed string here.
                writer.Write(name ?? "");
                writer.Write((byte)groupType);
                
                writer.Flush();
            }
            catch (Exception e)
            {
                // A write failure is only logged, and the method still returns the bytes written
                // before it, possibly an empty array.
                LandeRoUtils.MTLog(MTLogLevel.ERROR, e.Message);
            }

            return stream.ToArray();
        }

        public override bool Deserialize(byte [] data)
        {
            using var stream = new MemoryStream(data);
            using var reader = new BinaryReader(stream);

            try
            {
                id = reader.ReadInt64();
                name = reader.ReadString();
                groupType = (AlgorithmGroupType)reader.ReadByte();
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
