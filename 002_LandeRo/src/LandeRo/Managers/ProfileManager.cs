using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Text;
using LandeRo.Types;
using LandeRo.Utils;

namespace LandeRo.Managers
{
    public class ProfileManager
    {
        private const string ProfilesDirectoryName = "profiles";
        private const string ProfileFileName = "profile.conf";

        private readonly string _profilesPath;
        private readonly ConcurrentDictionary<string, ProfileRecord> _profiles = new ConcurrentDictionary<string, ProfileRecord>();

        public ProfileManager(string path)
        {
            _profilesPath = Path.Combine(path, ProfilesDirectoryName);

            if (!Directory.Exists(_profilesPath))
            {
                return;
            }

            foreach (string profileDir in Directory.GetDirectories(_profilesPath))
            {
                string profileFile = Path.Combine(profileDir, ProfileFileName);
                if (File.Exists(profileFile))
                {
                    ProfileRecord profile = ToProfileRecord(LoadKVData(profileFile));
                    _profiles[profile.DirectoryName] = profile;
                }
            }
        }

        public IEnumerable<ProfileRecord> GetProfiles()
        {
            return _profiles.Values;
        }

        /// <param name="oldName">Previous name of a renamed profile, whose directory is removed; empty for a new or unchanged name.</param>
        public bool UpdateOrSaveProfile(ProfileRecord profile, string oldName)
        {
            profile.changedWhen = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

            string profileDir = Path.Combine(_profilesPath, profile.DirectoryName);
            try
            {
                Directory.CreateDirectory(profileDir);
            }
            catch (Exception ex)
            {
                LandeRoUtils.MTLog(MTLogLevel.ERROR, $"Unable to create profile directory [{profileDir}]: {ex.Message}");
                return false;
            }

            if (!SaveKVData(Path.Combine(profileDir, ProfileFileName), ToKVData(profile), false))
            {
                return false;
            }

            if (!string.IsNullOrEmpty(oldName) && oldName.ToLowerInvariant() != profile.DirectoryName
                && _profiles.TryGetValue(oldName.ToLowerInvariant(), out var oldProfile))
            {
                RemoveProfile(oldProfile);
            }

            _profiles[profile.DirectoryName] = profile;
            return true;
        }

        public bool RemoveProfile(ProfileRecord profile)
        {
            if (!_profiles.TryRemove(profile.DirectoryName, out _))
            {
                return false;
            }

            string profileDir = Path.Combine(_profilesPath, profile.DirectoryName);
            try
            {
                Directory.Delete(profileDir, true);
                return true;
            }
            catch (Exception ex)
            {
                LandeRoUtils.MTLog(MTLogLevel.ERROR, $"Unable to remove profile directory [{profileDir}]: {ex.Message}");
                return false;
            }
        }

        public static Dictionary<string, string> LoadKVData(string file)
        {
            if (!File.Exists(file))
            {
                return new Dictionary<string, string>();
            }

            try
            {
                return ProcessManager.TrySplit(File.ReadAllText(file));
            }
            catch (Exception ex)
            {
                LandeRoUtils.MTLog(MTLogLevel.ERROR, $"Unable to load KV data from [{file}]: {ex.Message}");
                return new Dictionary<string, string>();
            }
        }

        public static bool SaveKVData(string file, Dictionary<string, string> kvData, bool append)
        {
            var sb = new StringBuilder();
            foreach (var (key, value) in kvData)
            {
                sb.AppendLine($"{key}:{value}");
            }

            try
            {
                if (append)
                {
                    File.AppendAllText(file, sb.ToString());
                }
                else
                {
                    File.WriteAllText(file, sb.ToString());
                }
                return true;
            }
            catch (Exception ex)
            {
                LandeRoUtils.MTLog(MTLogLevel.ERROR, $"Unable to save KV data to [{file}]: {ex.Message}");
                return false;
            }
        }

        private static Dictionary<string, string> ToKVData(ProfileRecord profile)
        {
            return new Dictionary<string, string>
            {
                { "name", profile.Name },
                { "core_token", profile.coreToken },
                { "core_bind_address", profile.coreBindAddress },
                { "core_bind_port", profile.coreBindPort.ToString() },
                { "launch_mode", profile.launchMode.ToString() },
                { "client_token", profile.clientToken },
                { "client_exchange", profile.clientExchange.ToString() },
                { "client_connect2_address", profile.clientConnect2Address },
                { "client_connect2_port", profile.clientConnect2Port.ToString() },
                { "added_when", profile.addedWhen.ToString() },
                { "changed_when", profile.changedWhen.ToString() },
            };
        }

        private static ProfileRecord ToProfileRecord(Dictionary<string, string> kvData)
        {
            kvData.TryGetValue("name", out string name);
            var profile = new ProfileRecord(name);

            if (kvData.TryGetValue("core_token", out string coreToken))
                profile.coreToken = coreToken;
            if (kvData.TryGetValue("core_bind_address", out string coreBindAddress))
                profile.coreBindAddress = coreBindAddress;
            if (kvData.TryGetValue("core_bind_port", out string coreBindPort) && int.TryParse(coreBindPort, out int bindPort))
                profile.coreBindPort = bindPort;
            if (kvData.TryGetValue("launch_mode", out string launchMode) && Enum.TryParse(launchMode, out LaunchMode mode))
                profile.launchMode = mode;
            if (kvData.TryGetValue("client_token", out string clientToken))
                profile.clientToken = clientToken;
            if (kvData.TryGetValue("client_exchange", out string clientExchange) && Enum.TryParse(clientExchange, out ExchangeType exchange))
                profile.clientExchange = exchange;
            if (kvData.TryGetValue("client_connect2_address", out string connect2Address))
                profile.clientConnect2Address = connect2Address;
            if (kvData.TryGetValue("client_connect2_port", out string connect2Port) && int.TryParse(connect2Port, out int port))
                profile.clientConnect2Port = port;
            if (kvData.TryGetValue("added_when", out string addedWhen) && long.TryParse(addedWhen, out long added))
                profile.addedWhen = added;
            if (kvData.TryGetValue("changed_when", out string changedWhen) && long.TryParse(changedWhen, out long changed))
                profile.changedWhen = changed;

            return profile;
        }
    }
}
