/*
 * Carries a funding entry (symbol, time and rate) as a length-prefixed string followed by an Int64
 * and a double, and reads the fields back in that order. A null symbol is sent as an empty string,
 * and null input to Deserialize throws. Other failures are logged and return null or false.
 */
using System;
using System.IO;

namespace LandeRo.Network;

public class FundingData : NetworkData
{
    public string symbol;
    public long time;
    public double rate;

    public override bool Deserialize(byte[] data)
    {
        if (data == null)
            throw new ArgumentNullException(nameof(data));

        try
        {
            using var mStream = new MemoryStream(data);
            using var reader = new BinaryReader(mStream);

            symbol = reader.ReadString();
            time = reader.ReadInt64();
            rate = reader.ReadDouble();

            return true;
        }
        catch (Exception ex)
        {
            LogDeserializeError(ex, null);
            return false;
        }
    }

    public override byte[] Serialize()
    {
        try
        {
            using var mStream = new MemoryStream();
            using var writer = new BinaryWriter(mStream);

            // Writing the empty string keeps the length prefix present, so Deserialize's
            // ReadString stays aligned with the Int64 that follows.
            writer.Write(symbol ?? string.Empty);
            writer.Write(time);
            writer.Write(rate);

            writer.Flush();
            return mStream.ToArray();
        }
        catch (Exception ex)
        {
            LogSerializeError(ex, null);
            return null;
        }
    }
}
