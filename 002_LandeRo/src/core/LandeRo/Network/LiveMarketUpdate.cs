/*
 * Holds one live market update as four sorted maps from MarkerType to an int, float, double or
 * long value, and turns them into bytes and back in two wire formats. Serialize and Deserialize
 * form one pair: each section has a count, then every key as a byte, then every value. In that
 * pair, ints and longs go through the Write7BE/Read7BE helpers and doubles travel as 4-byte
 * floats. SerializeStrict and DeserializeStrict form the other pair: plain Int32 counts, each key
 * followed directly by its value, and doubles kept at 8 bytes. Bytes from one pair cannot be read
 * by the other pair's reader, and the Add*Marker methods fill the maps before serializing.
 */
using LandeRo.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using LandeRo.Types;

namespace LandeRo.Network
{
    public class LiveMarketUpdate : NetworkData
    {
        /// <summary>
        /// Smallest input DeserializeStrict accepts. SerializeStrict with all four maps empty
        /// writes only four Int32 counts, which is 4 × 4 = 16 bytes. Serialize and Deserialize do
        /// not use this value.
        /// </summary>
        public const int dataLength = 16;

        /// <summary>
        /// Sorted by MarkerType, so both serializers walk entries in key order and equal contents
        /// give equal bytes. The deserializers clear and refill these maps in place, and create a
        /// new map only when a field is null.
        /// </summary>
        public SortedDictionary<MarkerType, int> intData;
        public SortedDictionary<MarkerType, float> floatData;
        public SortedDictionary<MarkerType, double> doubleData;
        public SortedDictionary<MarkerType, long> longData;

        /// <summary>
        /// Starts with all four maps empty; the Add*Marker methods index into them without a null
        /// check.
        /// </summary>
        public LiveMarketUpdate()
        {
            intData = new SortedDictionary<MarkerType, int>();
            floatData = new SortedDictionary<MarkerType, float>();
            doubleData = new SortedDictionary<MarkerType, double>();
            longData = new SortedDictionary<MarkerType, long>();
        }

        /// <summary>
        /// Writes the compact format in a fixed section order, int, float, double, long, and
        /// Deserialize reads the sections in that same order. Keys and values are written in two
        /// separate passes over the same sorted map, so the n-th value belongs to the n-th key.
        /// Returns null after logging if any write throws.
        /// </summary>
        public override byte[] Serialize()
        {
            using (MemoryStream ms = new MemoryStream())
            using (BinaryWriter memWriter = new BinaryWriter(ms))
            {
                try
                {
                    // Each count goes through the helper that Deserialize reads it back with, so
                    // the writer and the reader must stay paired.
                    memWriter.Write7BEInt32(intData.Count);
                    foreach (KeyValuePair<MarkerType, int> pair in intData)
                    {
                        // Each key is cast to a single byte, and Deserialize casts that byte back
                        // to MarkerType.
                        memWriter.Write((byte)pair.Key);
                    }

                    foreach (KeyValuePair<MarkerType, int> pair in intData)
                    {
                        memWriter.Write7BEInt32(pair.Value);
                    }

                    memWriter.Write7BEInt32(floatData.Count);
                    foreach (KeyValuePair<MarkerType, float> pair in floatData)
                    {
                        memWriter.Write((byte)pair.Key);
                    }

                    foreach (KeyValuePair<MarkerType, float> pair in floatData)
                    {
                        memWriter.Write(pair.Value);
                    }

                    memWriter.Write7BEInt32(doubleData.Count);
                    foreach (KeyValuePair<MarkerType, double> pair in doubleData)
                    {
                        memWriter.Write((byte)pair.Key);
                    }

                    foreach (KeyValuePair<MarkerType, double> pair in doubleData)
                    {
                        // Doubles are narrowed to float here, so they keep only about 7
                        // significant digits; Deserialize reads them with ReadSingle.
                        memWriter.Write((float)pair.Value);
                    }

                    memWriter.Write7BEInt32(longData.Count);
                    foreach (KeyValuePair<MarkerType, long> pair in longData)
                    {
                        memWriter.Write((byte)pair.Key);
                    }

                    foreach (KeyValuePair<MarkerType, long> pair in longData)
                    {
                        memWriter.Write7BEInt64(pair.Value);
                    }

                    memWriter.Flush();
                }
                catch (Exception exception)
                {
                    LandeRoUtils.MTLog(MTLogLevel.ERROR, exception.Message);
                    return null;
                }

                return ms.ToArray();
            }
        }

        /// <summary>
        /// Writes the fixed-width format. Each section has an Int32 count, then each key byte is
        /// followed directly by its value at full width (int 4, float 4, double 8, long 8 bytes).
        /// Example: one int entry and three empty maps give 4 + (1 + 4) + 4 + 4 + 4 = 21 bytes.
        /// Returns null after logging on any write failure.
        /// </summary>
        public byte[] SerializeStrict()
        {
            using (MemoryStream ms = new MemoryStream())
            using (BinaryWriter memWriter = new BinaryWriter(ms))
            {
                try
                {
                    memWriter.Write(intData.Count);
                    foreach (KeyValuePair<MarkerType, int> pair in intData)
                    {
                        memWriter.Write((byte)pair.Key);
                        memWriter.Write(pair.Value);
                    }

                    memWriter.Write(floatData.Count);
                    foreach (KeyValuePair<MarkerType, float> pair in floatData)
                    {
                        memWriter.Write((byte)pair.Key);
                        memWriter.Write(pair.Value);
                    }

                    memWriter.Write(doubleData.Count);
                    foreach (KeyValuePair<MarkerType, double> pair in doubleData)
                    {
                        memWriter.Write((byte)pair.Key);
                        // Unlike Serialize, doubles keep all 8 bytes here, which matches
                        // ReadDouble in DeserializeStrict.
                        memWriter.Write(pair.Value);
                    }

                    memWriter.Write(longData.Count);
                    foreach (KeyValuePair<MarkerType, long> pair in longData)
                    {
                        memWriter.Write((byte)pair.Key);
                        memWriter.Write(pair.Value);
                    }

                    memWriter.Flush();
                }
                catch (Exception exception)
                {
                    LandeRoUtils.MTLog(MTLogLevel.ERROR, exception.Message);
                    return null;
                }

                return ms.ToArray();
            }
        }

        /// <summary>
        /// Reads bytes produced by Serialize. Returns false for null input, and also on any
        /// exception, which is logged. Each map is cleared just before its own section is read. So
        /// a failure partway through leaves earlier maps holding new data, the failing map partly
        /// filled, and later maps with their old contents.
        /// </summary>
        public override bool Deserialize(byte[] data)
        {
            if (data == null)
            {
                LandeRoUtils.MTLog(MTLogLevel.ERROR, $"????? Data len = {data?.Length}");
                return false;
            }

            using (MemoryStream ms = new MemoryStream(data))
            using (BinaryReader dataReader = new BinaryReader(ms))
            {
                try
                {
                    if (intData == null)
                        intData = new SortedDictionary<MarkerType, int>();
                    intData.Clear();

                    // All keys of a section come before its values, so the keys are buffered in
                    // indexes and paired with the values by position.
                    int count = dataReader.Read7BEInt32();
                    MarkerType[] indexes = new MarkerType[count];
                    int intValue;
                    float floatValue;
                    double doubleValue;
                    long longValue;

                    for (int i = 0; i < count; i++)
                    {
                        indexes[i] = (MarkerType)dataReader.ReadByte();
                    }

                    //Int
                    for (int i = 0; i < count; i++)
                    {
                        intValue = dataReader.Read7BEInt32();
                        // Add throws on a repeated key; the catch then makes the whole call return
                        // false.
                        intData.Add(indexes[i], intValue);
                    }

                    //Float
                    if (floatData == null)
                        floatData = new SortedDictionary<MarkerType, float>();
                    floatData.Clear();
                    // Each section carries its own count and key list, so count and indexes are
                    // reused for the next section.
                    count = dataReader.Read7BEInt32(); //Reading again!
                    indexes = new MarkerType[count];
                    for (int i = 0; i < count; i++)
                    {
                        indexes[i] = (MarkerType)dataReader.ReadByte();
                    }

                    for (int i = 0; i < count; i++)
                    {
                        floatValue = dataReader.ReadSingle();
                        floatData.Add(indexes[i], floatValue);
                    }

                    //Double
                    if (doubleData == null)
                        doubleData = new SortedDictionary<MarkerType, double>();

                    doubleData.Clear();
                    count = dataReader.Read7BEInt32(); //Reading again!
                    indexes = new MarkerType[count];
                    for (int i = 0; i < count; i++)
                    {
                        indexes[i] = (MarkerType)dataReader.ReadByte();
                    }

                    for (int i = 0; i < count; i++)
                    {
                        // Serialize stored doubles as 4-byte floats, so they are read with
                        // ReadSingle and widened, keeping only float precision.
                        doubleValue = dataReader.ReadSingle();
                        doubleData.Add(indexes[i], doubleValue);
                    }

                    //Long
                    if (longData == null)
                        longData = new SortedDictionary<MarkerType, long>();
                    longData.Clear();
                    count = dataReader.Read7BEInt32(); //Reading again!
                    indexes = new MarkerType[count];
                    for (int i = 0; i < count; i++)
                    {
                        indexes[i] = (MarkerType)dataReader.ReadByte();
                    }

                    for (int i = 0; i < count; i++)
                    {
                        longValue = dataReader.Read7BEInt64();
                        longData.Add(indexes[i], longValue);
                    }

                    indexes = null;
                }
                catch (Exception e)
                {
                    LandeRoUtils.MTLog(MTLogLevel.ERROR, "####### " + e.Message);
                    return false;
                }
            }

            return true;
        }


        /// <summary>
        /// Reads bytes produced by SerializeStrict. data must be non-null, because its length is
        /// checked before the try. Inputs under 16 bytes return false without logging. As in
        /// Deserialize, each map is cleared only when its section begins, and a duplicate key or a
        /// short input is logged and returns false.
        /// </summary>
        public bool DeserializeStrict(byte[] data)
        {
            if (data.Length < dataLength)
            {
                return false;
            }

            using (MemoryStream ms = new MemoryStream(data))
            using (BinaryReader dataReader = new BinaryReader(ms))
            {
                try
                {
                    if (intData == null)
                        intData = new SortedDictionary<MarkerType, int>();
                    intData.Clear();

                    // Entries are interleaved, so each key is read just before its value and no
                    // key buffer is needed.
                    int count = dataReader.ReadInt32();

                    MarkerType index;
                    int intValue;
                    float floatValue;
                    double doubleValue;
                    long longValue;

                    for (int i = 0; i < count; i++)
                    {
                        index = (MarkerType)dataReader.ReadByte();
                        intValue = dataReader.ReadInt32();
                        intData.Add(index, intValue);
                    }

                    //Float
                    if (floatData == null)
                        floatData = new SortedDictionary<MarkerType, float>();
                    floatData.Clear();
                    count = dataReader.ReadInt32();
                    for (int i = 0; i < count; i++)
                    {
                        index = (MarkerType)dataReader.ReadByte();
                        floatValue = dataReader.ReadSingle();
                        floatData.Add(index, floatValue);
                    }

                    //Double
                    if (doubleData == null)
                        doubleData = new SortedDictionary<MarkerType, double>();

                    doubleData.Clear();
                    count = dataReader.ReadInt32();
                    for (int i = 0; i < count; i++)
                    {
                        index = (MarkerType)dataReader.ReadByte();
                        doubleValue = dataReader.ReadDouble();
                        doubleData.Add(index, doubleValue);
                    }

                    //Long
                    if (longData == null)
                        longData = new SortedDictionary<MarkerType, long>();
                    longData.Clear();
                    count = dataReader.ReadInt32();
                    for (int i = 0; i < count; i++)
                    {
                        index = (MarkerType)dataReader.ReadByte();
                        longValue = dataReader.ReadInt64();
                        longData.Add(index, longValue);
                    }
                }
                catch (Exception e)
                {
                    LandeRoUtils.MTLog(MTLogLevel.ERROR, "####### " + e.Message);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// All four Add*Marker methods assign through the indexer, so a marker type that is already
        /// present has its value replaced instead of throwing as Add would.
        /// </summary>
        public void AddIntMarker(MarkerType markerType, int value)
        {
            intData[markerType] = value;
        }

        public void AddFloatMarker(MarkerType markerType, float value)
        {
            floatData[markerType] = value;
        }

        public void AddDoubleMarker(MarkerType markerType, double value)
        {
            doubleData[markerType] = value;
        }

        public void AddLongMarker(MarkerType markerType, long value)
        {
            longData[markerType] = value;
        }
    }
}
