/*
 * Encodes a field-type byte followed by two independent lists, report timestamps and then
 * comments, each behind a four-byte count; Deserialize reads the same layout back into fresh
 * lists, so a null list is written as count zero and comes back as an empty list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LandeRo.Utils;

namespace LandeRo.Network
{
    public class ReportsFieldData : NetworkData
    {
        // Field types
        public enum FieldType : byte
        {
            UNKNOWN = 0,
            DATE = 1,
            COMMENT = 2,
        }

        // Common filter params
        public FieldType fieldType;
        public List<long> reportsDate;
        public List<string> reportComments;

        public override byte[] Serialize()
        {
            using (MemoryStream _out = new MemoryStream())
            {
                using (BinaryWriter _writer = new BinaryWriter(_out))
                {
                    try
                    {
                        _writer.Write((byte) fieldType);
                        if (reportsDate == null)
                        {
                            // The literal 0 is an int, so this writes a four-byte zero that
                            // matches the ReadInt32 count in Deserialize.
                            _writer.Write(0);
                        }
                        else
                        {
                            _writer.Write(reportsDate.Count);
                            foreach (var _timestamp in reportsDate)
                            {
                                _writer.Write(_timestamp);
                            }
                        }
                        if (reportComments == null)
                        {
                            _writer.Write(0);
                        }
                        else
                        {
                            _writer.Write(reportComments.Count);
                            foreach (var _comment in reportComments)
                            {
                                // Comments are written without a null fallback, so a null entry
                                // makes Write throw, and the exception is logged below.
                                _writer.Write(_comment);
                            }
                        }
                        _writer.Flush();
                    }
                    catch (Exception e)
                    {
                        // There is no return here, so on failure the bytes written before the
                        // exception are still returned.
                        LandeRoUtils.MTLog(MTLogLevel.ERROR, e.Message);
                    }
                }
                return _out.ToArray();
            }
        }

        public override bool Deserialize(byte[] data)
        {
            using (MemoryStream _in = new MemoryStream(data))
            {
                using (BinaryReader _reader = new BinaryReader(_in))
                {
                    try
                    {
                        fieldType = (FieldType)_reader.ReadByte();
                        int _count = _reader.ReadInt32();
                        reportsDate = new List<long>();
                        // A negative count skips the loop and yields an empty list. A count larger
                        // than the data makes ReadInt64 throw at the end of the stream, which
                        // returns false.
                        for (int i = 0; i < _count; i++)
                        {
                            reportsDate.Add(_reader.ReadInt64());
                        }
                        _count = _reader.ReadInt32();
                        reportComments = new List<string>();
                        for (int i = 0; i < _count; i++)
                        {
                            reportComments.Add(_reader.ReadString());
                        }
                    }
                    catch (Exception e)
                    {
                        LandeRoUtils.MTLog(MTLogLevel.ERROR, e.Message);
                        // fieldType and any list already read keep their new values when a later
                        // read fails.
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
