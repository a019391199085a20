/*
 * Command message for the core service: a command byte, key-value text and reply text. Serialize
 * and Deserialize both log failures and store the exception text in SerializationError.
 * TryDeserialize builds a new instance from a NetworkMessage body and always hands it back through
 * out, so the caller can read SerializationError when it returns false.
 */
using System;
using System.IO;
using System.IO.MemoryMappedFiles;

namespace LandeRo.Network
{
    internal class CoreServiceControllerData : NetworkData
    {
        public  CoreServiceCommand Command;
        public  string             KVData;
        public  string             CommandReply;

        /// <summary>
        /// Set only when a call on this instance fails. It stays null after successful calls unless
        /// an earlier failure set it.
        /// </summary>
        public  string             SerializationError;

        public override bool Deserialize(byte[] data)
        {
            using var  memoryStream = new MemoryStream(data);
            using var  reader = new BinaryReader(memoryStream);

            try
            {
                Command      = (CoreServiceCommand)reader.ReadByte();
                KVData       = reader.ReadString();
                CommandReply = reader.ReadString();
                return true;
            }
            catch (Exception ex)
            {
                MTLogger.Error(ex, "Deserialize error");
                SerializationError = ex.ToString();
                return false;
            }
        }

        public override byte[] Serialize()
        {
            using var memoryStream = new MemoryStream();
            using var writer       = new BinaryWriter(memoryStream);

            try
            {
                writer.Write((byte)Command);
                // Null texts are written as empty, so they come back as "".
                writer.Write(KVData ?? string.Empty);
                writer.Write(CommandReply ?? string.Empty);
                writer.Flush();
                return memoryStream.ToArray();
            }
            catch (Exception ex)
            {
                MTLogger.Error(ex, "Serialize error");
                SerializationError = ex.ToString();
                return null;
            }
        }

        /// <summary>
        /// Returns false when Deserialize reports failure or throws. The outer catch covers
        /// exceptions raised outside Deserialize's own try block, such as stream construction, and
        /// prefixes their message with "Exception: ".
        /// </summary>
        internal static bool TryDeserialize(in NetworkMessage data, out CoreServiceControllerData commandData)
        {
            commandData = new CoreServiceControllerData();
            // messageBody is dereferenced here, before any try block.
            MTLogger.Debug($"Trying to deserealize {data.messageBody.Length} bytes...");

            try
            {
                if (!commandData.Deserialize(data.messageBody))
                    return false;
            }
            catch(Exception ex)
            {
                commandData.SerializationError = "Exception: " + ex.Message;
                MTLogger.Debug("Unable to deserealize! Exception: " + ex.Message);
                return false;
            }

            return true;
        }
    }
}
