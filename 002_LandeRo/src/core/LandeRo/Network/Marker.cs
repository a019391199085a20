/*
 * A single marker value holding an int, a long, a float and a double, plus a flag that becomes
 * true once any of them is set. Its binary form writes the int and long through the Write7BE
 * helpers and narrows the double to a 4-byte float. JSON uses the short keys from the JsonProperty
 * attributes.
 */
using System;
using System.IO;
using LandeRo.Utils;
using Newtonsoft.Json;

namespace LandeRo.Network;

[ScriptingPermission(true, true)]
public class Marker : IMTSerializable
{
    [JsonProperty("I")]
    public bool IsInitialized;

    /// <summary>
    /// Each setter marks the instance initialized. The copy constructor and Deserialize write the
    /// backing fields directly and set the flag themselves.
    /// </summary>
    private int _intValue;
    [JsonProperty("i")]
    public int IntValue
    {
        get => _intValue;
        set 
        {
            _intValue = value;
            IsInitialized = true;
        }
    }

    private long _longValue;
    [JsonProperty("l")]
    public long LongValue
    {
        get => _longValue;
        set
        {
            _longValue = value;
            IsInitialized = true;
        }
    }

    private float _floatValue;
    [JsonProperty("f")]
    public float FloatValue
    {
        get => _floatValue;
        set
        {
            _floatValue = value;
            IsInitialized = true;
        }
    }

    private double _doubleValue;
    [JsonProperty("d")]
    public double DoubleValue
    {
        get => _doubleValue;
        set
        {
            _doubleValue = value;
            IsInitialized = true;
        }
    }

    public Marker() 
    { }

    /// <summary>
    /// other must not be null. Every field, including the flag, is copied unchanged.
    /// </summary>
    public Marker(Marker other)
    {
        IsInitialized = other.IsInitialized;
        _intValue    = other.IntValue;
        _longValue   = other.LongValue;
        _floatValue  = other.FloatValue;
        _doubleValue = other.DoubleValue;
    }

    public bool Deserialize(byte[] data)
    {
        using(MemoryStream ms = new(data))
        using(BinaryReader dataReader = new(ms))
        {
            try
            {
                _intValue    = dataReader.Read7BEInt32();
                _longValue   = dataReader.Read7BEInt64();
                _floatValue  = dataReader.ReadSingle();
                // Serialize stored the double as a float, so it comes back with float precision
                // only.
                _doubleValue = dataReader.ReadSingle();
                // Set only after all four reads succeed. A failure leaves the flag unchanged,
                // although earlier fields may already be overwritten.
                IsInitialized = true;
            }
            catch(Exception e)
            {
                MTLogger.Error(e, e.Message);
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Returns null after logging if a write fails.
    /// </summary>
    public byte[] Serialize()
    {
        using(MemoryStream ms = new())
        using (BinaryWriter memWriter = new(ms))
        {
            try
            {
                memWriter.Write7BEInt32(_intValue);
                memWriter.Write7BEInt64(_longValue);
                memWriter.Write(_floatValue);
                memWriter.Write((float)_doubleValue);
                memWriter.Flush();
            }
            catch (Exception exception)
            {
                MTLogger.Error(exception, exception.Message);
                return null;
            }

            return ms.ToArray();
        }
    }
}
