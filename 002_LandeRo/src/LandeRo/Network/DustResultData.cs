/*
 * Carries the outcome of a dust request: result code, asset list, target asset, total and fee
 * amounts, last and next request times, and error details. Serialize writes these in that order,
 * replacing null strings and a null asset array with empty values. Deserialize reads them back in
 * the same order through BinaryReader helpers such as ReadStrings and ReadDateTime. TryDeserialize
 * parses a NetworkMessage body and yields the object only when that succeeds.
 */
using LandeRo.Types;
using LandeRo.Utils;
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace LandeRo.Network;

public class DustResultData : NetworkData
{
    public DustResultCode resultCode;
    public string[] assets;
    public string convertToAsset;
    public decimal totalAmount;
    public decimal feeAmopunt;
    public DateTime lastRequestTime;
    public DateTime nextRequestTime;
    public string errorDetails;
    
    /// <summary>
    /// This shared empty array is written in place of a null assets field.
    /// </summary>
    private static readonly string[] _emptyStrings = Array.Empty<string>();

    /// <summary>
    /// Joins the assets for display; for example, ["BTC", "ETH"] gives "BTC, ETH", and null gives
    /// an empty string.
    /// </summary>
    public string AssetsAsString => assets == null ? "" : string.Join(", ", assets);

    public static bool TryDeserialize(NetworkMessage data, [MaybeNullWhen(false)] out DustResultData dustResultData)
    {
        dustResultData = new DustResultData();
        if (!dustResultData.Deserialize(data.messageBody))
        {
            dustResultData = null;
            return false;
        }

        return true;
    }    

    public override bool Deserialize(byte[] data)
    {
        // The null check is outside the try block, so null input throws instead of returning
        // false.
        if (data == null)
            throw new ArgumentNullException(nameof(data));

        try
        {            
            using var mStream = new MemoryStream(data);
            using var reader = new BinaryReader(mStream);
            // Fields are read in the exact order Serialize writes them. Each decimal uses
            // BinaryWriter's 16-byte decimal format.
            resultCode = (DustResultCode)reader.ReadByte();
            assets = reader.ReadStrings();
            convertToAsset = reader.ReadString();
            totalAmount = reader.ReadDecimal();
            feeAmopunt = reader.ReadDecimal();
            lastRequestTime = reader.ReadDateTime();
            nextRequestTime = reader.ReadDateTime();
            errorDetails = reader.ReadString();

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
            writer.Write((byte)resultCode);
            writer.Write(assets ?? _emptyStrings);
            writer.Write(convertToAsset ?? string.Empty);
            writer.Write(totalAmount);
            writer.Write(feeAmopunt);
            writer.Write(lastRequestTime);
            writer.Write(nextRequestTime);
            writer.Write(errorDetails ?? string.Empty);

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
