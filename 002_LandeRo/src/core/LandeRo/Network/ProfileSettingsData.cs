/*
 * Carries profile settings requests and responses, where Command decides which fields travel.
 * Outside the class, instances come only from the Create methods and TryDeserialize, because the
 * constructor is private. Serialize writes the command byte and then only the fields that command
 * uses: success responses carry the name and settings, and failed ones carry only the error text.
 * Deserialize follows the same branches. Dictionaries and sets are written as a count followed by
 * strings, using the helpers at the end.
 */
using LandeRo.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace LandeRo.Network
{
    public class ProfileSettingsData : NetworkData
    {
        /// <summary>
        /// Selects the wire layout. Any value other than the four handled commands makes Serialize
        /// and Deserialize fail.
        /// </summary>
        public ProfileSettingsCommand Command;
        public string ProfileName;
        /// <summary>
        /// Only filled for successful responses. When read from bytes it is always a new
        /// Dictionary, empty if the count was zero.
        /// </summary>
        public IReadOnlyDictionary<string, string> Settings;

        /// <summary>
        /// Updated holds keys to set and Deleted holds keys to remove. Both travel only with
        /// UPDATE_PROFILE_REQUEST.
        /// </summary>
        public Dictionary<string, string> Updated;
        public HashSet<string> Deleted;

        public bool IsSucceeded;
        /// <summary>
        /// Only transmitted on a successful update response.
        /// </summary>
        public bool IsCoreRestartNeeded;
        public string ErrorMessage;

        /// <summary>
        /// Set to the exception text when Serialize or Deserialize fails. A later success does not
        /// clear it.
        /// </summary>
        public string SerializationError;

        #region Static

        /// <summary>
        /// The name defaults to an empty string, which is written unchanged.
        /// </summary>
        public static ProfileSettingsData CreateGetProfileRequest(string profileName = "")
        {
            return new ProfileSettingsData()
            {
                Command = ProfileSettingsCommand.GET_PROFILE_REQUEST,
                ProfileName = profileName,
            };
        }

        /// <summary>
        /// Settings is read from the argument here, so a null settings throws at creation rather
        /// than during Serialize.
        /// </summary>
        public static ProfileSettingsData CreateGetProfileResponse(string profileName, ProfileSettings settings)
        {
            return new ProfileSettingsData()
            {
                Command = ProfileSettingsCommand.GET_PROFILE_RESPONSE,
                IsSucceeded = true,
                ProfileName = profileName,
                Settings = settings.Settings
            };
        }

        /// <summary>
        /// Leaves ProfileName and Settings unset, since only the error text is serialized for a
        /// failed response.
        /// </summary>
        public static ProfileSettingsData CreateGetProfileFailedResponse(string errorMessage)
        {
            return new ProfileSettingsData()
            {
                Command = ProfileSettingsCommand.GET_PROFILE_RESPONSE,
                IsSucceeded = false,
                ErrorMessage = errorMessage
            };
        }

        public static ProfileSettingsData CreateUpdateProfileRequest(string profileName, Dictionary<string, string> updated, HashSet<string> deleted)
        {
            return new ProfileSettingsData()
            {
                Command = ProfileSettingsCommand.UPDATE_PROFILE_REQUEST,
                ProfileName = profileName,
                Updated = updated,
                Deleted = deleted
            };
        }

        /// <summary>
        /// Used for failures as well. With succeeded false, only ErrorMessage is written, but
        /// settings is still dereferenced here and must not be null.
        /// </summary>
        public static ProfileSettingsData CreateUpdateProfileResponse(bool succeeded, string profileName, ProfileSettings settings,
            bool coreRestartNeeded = false, string errorMessage = "")
        {
            return new ProfileSettingsData()
            {
                Command = ProfileSettingsCommand.UPDATE_PROFILE_RESPONSE,
                IsSucceeded = succeeded,
                ProfileName = profileName,
                Settings = settings.Settings,
                IsCoreRestartNeeded = coreRestartNeeded,
                ErrorMessage = errorMessage
            };
        }


        /// <summary>
        /// Returns the instance even when reading fails, so the caller can inspect
        /// SerializationError on it.
        /// </summary>
        public static bool TryDeserialize(in NetworkMessage message, out ProfileSettingsData data)
        {
            data = new ProfileSettingsData();
            return data.Deserialize(message.messageBody);
        }

        #endregion

        private ProfileSettingsData()
        {
        }

        #region NetworkData implementation

        /// <summary>
        /// A success flag read as false switches to reading the error text, matching the branch
        /// Serialize took.
        /// </summary>
        public override bool Deserialize(byte[] data)
        {
            using (var stream = new MemoryStream(data))
            using (var reader = new BinaryReader(stream))
            {
                try
                {
                    Command = (ProfileSettingsCommand)reader.ReadByte();

                    switch (Command)
                    {
                        case ProfileSettingsCommand.GET_PROFILE_REQUEST:
                            ProfileName = reader.ReadString();
                            break;
                        case ProfileSettingsCommand.GET_PROFILE_RESPONSE:
                            IsSucceeded = reader.ReadBoolean();
                            if (IsSucceeded)
                            {
                                ProfileName = reader.ReadString();
                                Settings = ReadDictionary(reader);
                            }
                            else
                            {
                                ErrorMessage = reader.ReadString();
                            }
                            break;
                        case ProfileSettingsCommand.UPDATE_PROFILE_REQUEST:
                            ProfileName = reader.ReadString();
                            Updated = ReadDictionary(reader);
                            Deleted = ReadHashSet(reader);
                            break;
                        case ProfileSettingsCommand.UPDATE_PROFILE_RESPONSE:
                            IsSucceeded = reader.ReadBoolean();
                            if(IsSucceeded)
                            {
                                // For the update response the restart flag comes before the name,
                                // unlike the get response. Serialize writes it in the same
                                // position.
                                IsCoreRestartNeeded = reader.ReadBoolean();
                                ProfileName = reader.ReadString();
                                Settings = ReadDictionary(reader);
                            }
                            else
                            {
                                ErrorMessage = reader.ReadString();
                            }
                            break;
                        default:
                            // Caught below, so an unknown command byte is logged, recorded in
                            // SerializationError and returns false.
                            throw new NotImplementedException(string.Format("Unsupported command: {0}", (byte) Command));
                    }

                    return true;
                }
                catch (Exception e)
                {
                    MTLogger.Error(e, "Deserialize error");
                    SerializationError = e.ToString();
                    return false;
                }
            }
        }

        /// <summary>
        /// Null strings are written as empty and come back as empty strings, not null. The result
        /// is null if anything throws.
        /// </summary>
        public override byte[] Serialize()
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                try
                {
                    writer.Write((byte)Command);

                    switch (Command)
                    {
                        case ProfileSettingsCommand.GET_PROFILE_REQUEST:
                            writer.Write(ProfileName ?? "");
                            break;
                        case ProfileSettingsCommand.GET_PROFILE_RESPONSE:
                            writer.Write(IsSucceeded);
                            if (IsSucceeded)
                            {
                                writer.Write(ProfileName ?? "");
                                WriteDictionary(Settings, writer);
                            }
                            else
                            {
                                writer.Write(ErrorMessage ?? "");
                            }
                            break;
                        case ProfileSettingsCommand.UPDATE_PROFILE_REQUEST:
                            writer.Write(ProfileName ?? "");
                            WriteDictionary(Updated, writer);
                            WriteHashSet(Deleted, writer);
                            break;
                        case ProfileSettingsCommand.UPDATE_PROFILE_RESPONSE:
                            writer.Write(IsSucceeded);
                            if(IsSucceeded)
                            {
                                writer.Write(IsCoreRestartNeeded);
                                writer.Write(ProfileName ?? "");
                                WriteDictionary(Settings, writer);
                            }
                            else
                            {
                                writer.Write(ErrorMessage ?? "");
                            }
                            break;
                        default:
                            throw new NotImplementedException(string.Format("Unsupported command: {0}", (byte)Command));
                    }

                    writer.Flush();

                    return stream.ToArray();
                }
                catch (Exception e)
                {
                    MTLogger.Error(e, "Serialize error");
                    SerializationError = e.ToString();
                    return null;
                }
            }
        }

        /// <summary>
        /// The count is read with Read7BEInt32, which pairs with Write7BEInt32 in WriteDictionary.
        /// If a key repeats, the last value wins.
        /// </summary>
        private static Dictionary<string, string> ReadDictionary(BinaryReader reader)
        {
            var result = new Dictionary<string, string>();

            int count = reader.Read7BEInt32();

            for (int i = 0; i < count; ++i)
            {
                var key = reader.ReadString();
                var value = reader.ReadString();
                result[key] = value;
            }

            return result;
        }

        /// <summary>
        /// A null dictionary is written as count 0 and read back as an empty dictionary. Null
        /// values are written as empty strings.
        /// </summary>
        private static void WriteDictionary(IReadOnlyDictionary<string, string> dictionary, BinaryWriter writer)
        {
            int count = dictionary?.Count ?? 0;

            writer.Write7BEInt32(count);

            if (count > 0)
            {
                foreach (var kvP in dictionary)
                {
                    writer.Write(kvP.Key);
                    writer.Write(kvP.Value ?? "");
                }
            }
        }

        /// <summary>
        /// Repeated strings collapse into one entry, so the set can come back smaller than the
        /// count written.
        /// </summary>
        private static HashSet<string> ReadHashSet(BinaryReader reader)
        {
            var result = new HashSet<string>();

            int count = reader.Read7BEInt32();

            for (int i = 0; i < count; ++i)
            {
                var key = reader.ReadString();
                result.Add(key);
            }

            return result;
        }

        /// <summary>
        /// Uses the same count encoding as WriteDictionary. A null set is written as zero, and a
        /// null entry as an empty string.
        /// </summary>
        private static void WriteHashSet(HashSet<string> hashSet, BinaryWriter writer)
        {
            int count = hashSet?.Count ?? 0;

            writer.Write7BEInt32(count);

            if (count > 0)
            {
                foreach (var key in hashSet)
                {
                    writer.Write(key ?? "");
                }
            }
        }

        #endregion

        #region Object overrides

        /// <summary>
        /// Shows counts instead of contents for Settings, Updated and Deleted. The update response
        /// shows neither name nor settings, and an unknown command prints only the command.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append($"ProfileSettingsData{{Command = {Command} ({(byte) Command})");

            switch (Command)
            {
                case ProfileSettingsCommand.GET_PROFILE_REQUEST:
                    sb.Append(", ProfileName = '" + ProfileName + "'");
                    break;
                case ProfileSettingsCommand.GET_PROFILE_RESPONSE:
                    sb.Append(", IsSucceeded = " + IsSucceeded);
                    if (IsSucceeded)
                    {
                        sb.Append(", ProfileName = '" + ProfileName+"'");
                        sb.Append(", Settings = ("+(Settings != null ? "Count = "+ Settings.Count : "null")+")");
                    }
                    else
                    {
                        sb.Append(", ErrorMessage = \"" + ErrorMessage + "\"");
                    }
                    break;
                case ProfileSettingsCommand.UPDATE_PROFILE_REQUEST:
                    sb.Append(", ProfileName = '" + ProfileName + "'");
                    sb.Append(", Updated = (" + (Updated != null ? $"Count = {Updated.Count}" : "null") + ")");
                    sb.Append(", Deleted = (" + (Deleted != null ? $"Count = {Deleted.Count}" : "null") + ")");
                    break;
                case ProfileSettingsCommand.UPDATE_PROFILE_RESPONSE:
                    sb.Append(", IsSucceeded = " + IsSucceeded);
                    if (IsSucceeded)
                    {
                        sb.Append(", IsCoreRestartNeeded = " + IsCoreRestartNeeded);
                    }
                    else
                    {
                        sb.Append(", ErrorMessage = \"" + ErrorMessage + "\"");
                    }
                    break;
            }

            if (SerializationError != null)
            {
                sb.Append(", SerializationError = \"" + SerializationError + "\"");
            }

            sb.Append("}");
            return sb.ToString();
        }

        #endregion
    }
}
