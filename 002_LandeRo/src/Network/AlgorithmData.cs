/*
 * Describes one algorithm (identity, group, text arguments, run flags and a requested action) and
 * converts it to and from a fixed-order binary record. CopyFrom moves every persisted field except
 * id, so a caller can refresh an existing entry in place while keeping its identity. The copy
 * constructor sets id first and then reuses CopyFrom. Strings go through BinaryWriter's
 * length-prefixed encoding, and null strings are written as empty, so a round trip turns null into
 * an empty string.
 */
using System;
using System.IO;
using LandeRo.Types;
using LandeRo.Utils;
using LandeRo.Algorithms;
using Newtonsoft.Json;

namespace LandeRo.Network
{
    public class AlgorithmData : NetworkData
    {
        public long id;

        /// <summary>
        /// Still written and read in its slot, so the byte offset of every later field depends on
        /// it being kept.
        /// </summary>
        [Obsolete]
        public long appVersion;

        public long version;

        public bool isClone;

        public long groupID;
        public AlgorithmGroupType groupType;

        public bool isTradingAlgo;
        public string name;
        public string signature;
        public string description;
        public string argsJson;

        public bool isRunning;
        public bool isProcessing;
        public bool isProfilingOn;
        public ActionType actionType;

        public long created;
        public long updated;

        /// <summary>
        /// isLast, isClosed, count and runningCount are neither copied by CopyFrom nor serialized,
        /// so they only live in the local object.
        /// </summary>
        public bool isLast;
        public bool isClosed;

        public int count;
        public int runningCount;

        /// <summary>
        /// Sent as a single byte; a byte outside the listed members still casts back on read
        /// without error.
        /// </summary>
        public enum ActionType : byte
        {
            UNKNOWN = 0,
            SAVE = 1,
            START = 2,
            STOP = 3,
            SAVE_START = 4,
            START_ALL = 5,
            STOP_ALL = 6,
            DELETE = 7,
            SAVE_GROUP = 8,
            DELETE_GROUP = 9,
            TOGGLE_DEBUG = 10,
	        CLONE_GROUP = 11
        }

        public AlgorithmData()
        {
            // Starts empty so GettArgumentValue sees no arguments instead of parsing a null
            // string.
            argsJson = "";
        }

        public AlgorithmData(AlgorithmData source)
        {
            id = source.id;
            CopyFrom(source);
        }

        public void CopyFrom(AlgorithmData source)
        {
            appVersion = source.appVersion;
            version = source.version;
            isClone = source.isClone;
            groupID = source.groupID;
            groupType = source.groupType;
            isTradingAlgo = source.isTradingAlgo;
            name = source.name;
            signature = source.signature;
            description = source.description;
            argsJson = source.argsJson;
            isRunning = source.isRunning;
            isProcessing = source.isProcessing;
            isProfilingOn = source.isProfilingOn;
            actionType = source.actionType;
            created = source.created;
            updated = source.updated;
        }

        /// <summary>
        /// The value of a named argument of <see cref="argsJson"/> (e.g. "info", the algorithm's name), or null.
        /// </summary>
        public object GettArgumentValue(string name)
        {
            // The whole JSON is parsed again on every call. An empty or null string, or JSON that
            // deserializes to null, gives null, while malformed JSON throws from JsonConvert.
            return string.IsNullOrEmpty(argsJson) ? null : JsonConvert.DeserializeObject<AlgorithmArguments>(argsJson)?[name];
        }

        public override byte[] Serialize()
        {
            using var stream = new MemoryStream();
            using var writer = new BinaryWriter(stream);

            try
            {
                // Field order here is the wire format and must match Deserialize exactly: id,
                // appVersion, version, isClone, groupID, groupType, isTradingAlgo, four strings,
                // three flags, actionType, created, updated.
                writer.Write(id);
                writer.Write(appVersion);
                writer.Write(version);
                writer.Write(isClone);
                writer.Write(groupID);
                writer.Write((byte)groupType);
                writer.Write(isTradingAlgo);
                writer.Write(name ?? string.Empty);
                writer.Write(signature ?? string.Empty);
                writer.Write(description ?? string.Empty);
                writer.Write(argsJson ?? string.Empty);
                writer.Write(isRunning);
                writer.Write(isProcessing);
                writer.Write(isProfilingOn);
                writer.Write((byte)actionType);
                writer.Write(created);
                writer.Write(updated);

                writer.Flush();
            }
            catch (Exception e)
            {
                LandeRoUtils.MTLog(MTLogLevel.ERROR, e.Message);
                // Any write failure is logged and reported as null rather than a partial buffer.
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
                id = reader.ReadInt64();
                appVersion = reader.ReadInt64();
                version = reader.ReadInt64();
                isClone = reader.ReadBoolean();
                groupID = reader.ReadInt64();
                groupType = (AlgorithmGroupType)reader.ReadByte();
                isTradingAlgo = reader.ReadBoolean();
                name = reader.ReadString();
                signature = reader.ReadString();
                description = reader.ReadString();
                argsJson = reader.ReadString();
                isRunning = reader.ReadBoolean();
                isProcessing = reader.ReadBoolean();
                isProfilingOn = reader.ReadBoolean();
                actionType = (ActionType)reader.ReadByte();
                created = reader.ReadInt64();
                updated = reader.ReadInt64();
            }
            catch (Exception e)
            {
                LandeRoUtils.MTLog(MTLogLevel.ERROR, e.Message);
                // On false, fields read before the failing one already hold new values.
                return false;
            }

            return true;
        }
    }
}
