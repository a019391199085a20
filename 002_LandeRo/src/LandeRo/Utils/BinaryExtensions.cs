using System;
using System.IO;

namespace LandeRo.Utils
{
    public static class BinaryExtensions
    {
        // 7BE: the value's bits as unsigned, in groups of 7, most significant group first;
        // the high bit of a byte is set when another byte follows. Negative values take the full 5 (int) or 10 (long) bytes.

        private const int MAX_7BE_INT32_BYTES = 5;
        private const int MAX_7BE_INT64_BYTES = 10;

        public static void Write7BEInt32(this BinaryWriter writer, int value)
        {
            var bits = (uint)value;

            var shift = 0;
            while (shift < 28 && (bits >> (shift + 7)) != 0)
                shift += 7;

            for (; shift > 0; shift -= 7)
                writer.Write((byte)(((bits >> shift) & 0x7F) | 0x80));

            writer.Write((byte)(bits & 0x7F));
        }

        public static void Write7BEInt64(this BinaryWriter writer, long value)
        {
            var bits = (ulong)value;

            var shift = 0;
            while (shift < 63 && (bits >> (shift + 7)) != 0)
                shift += 7;

            for (; shift > 0; shift -= 7)
                writer.Write((byte)(((bits >> shift) & 0x7F) | 0x80));

            writer.Write((byte)(bits & 0x7F));
        }

        public static int Read7BEInt32(this BinaryReader reader)
        {
            uint bits = 0;
            for (var i = 0; i < MAX_7BE_INT32_BYTES; i++)
            {
                var b = reader.ReadByte();
                bits = (bits << 7) | (uint)(b & 0x7F);
                if ((b & 0x80) == 0)
                    return (int)bits;
            }

            throw new FormatException("Too many bytes in a 7BE-encoded Int32.");
        }

        public static long Read7BEInt64(this BinaryReader reader)
        {
            ulong bits = 0;
            for (var i = 0; i < MAX_7BE_INT64_BYTES; i++)
            {
                var b = reader.ReadByte();
                bits = (bits << 7) | ((ulong)b & 0x7F);
                if ((b & 0x80) == 0)
                    return (long)bits;
            }

            throw new FormatException("Too many bytes in a 7BE-encoded Int64.");
        }

        // Count (7BE) followed by the strings.
        public static void Write(this BinaryWriter writer, string[] values)
        {
            writer.Write7BEInt32(values.Length);
            foreach (var value in values)
                writer.Write(value);
        }

        public static string[] ReadStrings(this BinaryReader reader)
        {
            var values = new string[reader.Read7BEInt32()];
            for (var i = 0; i < values.Length; i++)
                values[i] = reader.ReadString();

            return values;
        }

        // DateTime.ToBinary(): ticks and Kind.
        public static void Write(this BinaryWriter writer, DateTime value)
        {
            writer.Write(value.ToBinary());
        }

        public static DateTime ReadDateTime(this BinaryReader reader)
        {
            return DateTime.FromBinary(reader.ReadInt64());
        }
    }
}
