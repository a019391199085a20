/*
 * Carries a dust request as two bytes, the request type then the exchange, with Serialize and
 * Deserialize mirroring that order. TryDeserialize wraps Deserialize for a NetworkMessage body and
 * hands out the parsed object only on success, null otherwise. Errors go to the base class's
 * LogSerializeError and LogDeserializeError.
 */
using LandeRo.Types;
using LandeRo.Utils;
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace LandeRo.Network;

public class DustRequestData : NetworkData
{
    public DustRequestType requestType;
    public ExchangeType exchangeType;

    public static bool TryDeserialize(NetworkMessage data, [MaybeNullWhen(false)] out DustRequestData dustRequestData)
    {
        // A fresh instance is filled from messageBody. A null body makes Deserialize throw
        // ArgumentNullException, which is not caught here.
        dustRequestData = new DustRequestData();
        if (!dustRequestData.Deserialize(data.messageBody))
        {
            dustRequestData = null;
            return false;
        }

        return true;
    }

    public override bool Deserialize(byte[] data)
    {
        // The null check sits outside the try block, so null input surfaces as an exception
        // instead of a false result.
        if (data == null)
            throw new ArgumentNullException(nameof(data));

        try
        {
            // The using declarations dispose the reader and stream when the try block exits, on
            // success or failure.
            using var mStream = new MemoryStream(data);
            using var reader = new BinaryReader(mStream);
            requestType = (DustRequestType)reader.ReadByte();
            exchangeType = (ExchangeType)reader.ReadByte();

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
            writer.Write((byte)requestType);
            writer.Write((byte)exchangeType);

            writer.Flush();
            // ToArray is called inside the using scope, after Flush, so all written bytes are
            // included.
            return mStream.ToArray();
        }
        catch (Exception ex)
        {
            LogSerializeError(ex, null);
            return null;
        }
    }
}
