/*
 * Holds one launch profile: core server settings (token, bind address and port, default license,
 * license data by ID), client connection settings, display and process state, and a
 * ProfileSettings object. The constructor fills in localhost and port 4242 for both sides and a
 * fresh random client token. A new record therefore still lacks at least a core token and a
 * default license ID before CoreDataInitialized can hold. FullyInitialized picks the client check
 * alone or both checks, depending on launch mode. Settings edits go through UpdateSettings, which
 * wraps the caller's changes in BeginUpdate and EndUpdate. A ScriptingPermission attribute with
 * two flags is declared alongside.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using LandeRo.Types;
using LandeRo.Utils;

namespace LandeRo {

    public class ProfileRecord {

        public string coreToken = "";
        public string coreBindAddress;
        public int coreBindPort;
        public LaunchMode launchMode;
        public (ExchangeType Exchange, long ID) coreDefaultLicense;
        public int clientConnect2Port;
        public string clientConnect2Address;

        public string clientToken;
        public ExchangeType clientExchange;


        public long colorRGB;
        public long addedWhen;
        public long changedWhen;
        public bool isEncrypted;
        public bool isDefault;
        public bool isRunning;
        public int corePID;
        public int clientPID;

        private string _name;
        public string Name {
            get => _name;
            set {
                if (string.IsNullOrEmpty(value)) {
                    value = $"Profile-{DateTimeOffset.UtcNow.ToUnixTimeSeconds()}";
                }
                // Any character other than an ASCII letter, digit or hyphen becomes an underscore,
                // so "My Profile.1" is stored as "My_Profile_1". Null or empty input first falls
                // back to "Profile-" plus the current Unix seconds.
                var pattern = new Regex("[^a-zA-Z0-9-]");

                // replacement
                _name = pattern.Replace(value, "_");
            }
        }

        public bool ClientDataInitialized => clientToken != "" && clientConnect2Address != "" && clientConnect2Port > 0 && clientExchange != ExchangeType.NONE;
        public bool CoreDataInitialized => coreToken != "" && clientToken != "" && coreBindAddress != "" && coreBindPort > 0 && coreDefaultLicense.ID > 0 && coreDefaultLicense.Exchange != ExchangeType.NONE;
        /// <summary>
        /// Because the name is lowercased here, "Alpha" and "alpha" map to the same directory.
        /// </summary>
        public string DirectoryName => _name.ToLowerInvariant();
        public int FormatVersion => Settings.FormatVersion;

        public List<(ExchangeType ExchangeType, long LicenseID)> coreStartupExchanges = new List<(ExchangeType, long)>();
        public ConcurrentDictionary<long, byte[]> coreLicensesData = new ConcurrentDictionary<long, byte[]>();
        public string coreInstanceID = "0";

        public ConcurrentDictionary<string, string> clientOptions = new ConcurrentDictionary<string, string>();

        public ProfileSettings Settings { get; private set; }
        public string ClientLayoutConfigData {
            get => _clientLayoutConfigJSON;
            set { _clientLayoutConfigJSON = value; }
        }

        public string ClientOptionsConfigData {
            get => _clientOptionsConfigJSON;
            set { _clientOptionsConfigJSON = value; }
        }

        public string ClientInputConfigData {
            get => _clientInputConfigJSON;
            set { _clientInputConfigJSON = value; }
        }

        public string ClientAlgorithmConfigData {
            get => _clientAlgorithmConfigJSON;
            set { _clientAlgorithmConfigJSON = value; }
        }

        string _clientLayoutConfigJSON;
        string _clientOptionsConfigJSON;
        string _clientInputConfigJSON;
        string _clientAlgorithmConfigJSON;

        internal bool isVirtual = false;

        public bool IsValid { get; internal set; } = true;

        /// <summary>
        /// RUN_CLIENT_ONLY needs only the client fields; every other mode also needs the core
        /// fields.
        /// </summary>
        public bool FullyInitialized(LaunchMode launchMode) {
            if (launchMode == LaunchMode.RUN_CLIENT_ONLY) {
                return ClientDataInitialized;
            } else {
                return ClientDataInitialized && CoreDataInitialized;
            }
        }

        /// <summary>
        /// TryAdd leaves an existing entry alone, so for a repeated license ID the first stored
        /// data wins.
        /// </summary>
        public void AddLicense(long licenseID, byte[] licenseData) {
            coreLicensesData.TryAdd(licenseID, licenseData);
        }

        /// <summary>
        /// Records the ID with null data. A later AddLicense call with data for the same ID will
        /// not replace this null.
        /// </summary>
        public void AddLicense(long licenseID) {
            coreLicensesData.TryAdd(licenseID, null);
        }

        /// <summary>
        /// The chosen name goes through the Name setter, so it is sanitized the same way as later
        /// assignments.
        /// </summary>
        public ProfileRecord(string profileName = "") {
            if (string.IsNullOrEmpty(profileName)) {
                Name = $"Profile-{DateTimeOffset.UtcNow.ToUnixTimeSeconds()}";
            } else {
                Name = profileName;
            }
            coreBindAddress = "localhost";
            // A new token is generated per record, so two fresh profiles never share a client
            // token unless one is copied.
            clientToken = GenerateClientSecretToken();
            clientExchange = ExchangeType.BINANCE;
            coreBindPort = 4242;
            addedWhen = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            changedWhen = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            launchMode = LaunchMode.RUN_BOTH_VISIBLE_CONSOLE;
            // The client targets the same localhost port the core binds to by default, so both
            // sides meet locally without further setup.
            clientConnect2Port = 4242;
            clientConnect2Address = "localhost";
            colorRGB = 0;
            isRunning = false;
            // PIDs start at -1 until a process is recorded.
            corePID = -1;
            clientPID = -1;
            Settings = new ProfileSettings(null);
        }

        /// <summary>
        /// SHA-256 of 32 random bytes yields 32 bytes, printed as 64 lowercase hex characters with
        /// the dashes removed.
        /// </summary>
        public static string GenerateClientSecretToken() {
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create()) {
                using (SHA256 sha256 = SHA256.Create()) {
                    byte[] randomBytes = new byte[32];
                    rng.GetBytes(randomBytes);
                    var data = sha256.ComputeHash(randomBytes);
                    return BitConverter.ToString(data).Replace("-", "").ToLower();
                }
            }
        }

        public string GetConnectionKeySeed() {
            using (var sha512 = SHA512.Create()) {
                // The token is decoded as Base64 before hashing; a string that is not valid Base64
                // throws FormatException here.
                var data = sha512.ComputeHash(Convert.FromBase64String(clientToken));
                // The result is the exchange enum name, a pipe, then 64 uppercase hex pairs joined
                // by dashes, such as "BINANCE|3A-1F-...".
                return $"{clientExchange}|{BitConverter.ToString(data)}";
            }
        }

        public string GetProfileDataString() {
            // Builds newline-separated KEY:VALUE lines. The first three are fixed build values;
            // the rest come from this record's bind settings, name and default license.
            return $"BUILD:0.5.15009\nSOURCE:cs:15009\nBUILD_DATE:2024-09-03-09:30:49\nBINDED_PORT:{coreBindPort}\nBINDED_ADDRESS:{coreBindAddress}\nPROFILE:{this.Name}\nEXCHANGE:{this.coreDefaultLicense.Exchange}\nLICENSE:{this.coreDefaultLicense.ID}";
        }

        public void UpdateSettings(Action<ProfileSettings> action, Action<Dictionary<string, string>, HashSet<string>> onSuccess = null, bool commitChanges = false) {
            Settings.BeginUpdate();
            try {
                action?.Invoke(Settings);
            } catch {
                Settings.CancelUpdate();
                throw;
            }
            // onSuccess receives the change map and the deleted keys only when EndUpdate returns
            // true. Otherwise it is still called, but with two nulls, so callbacks must accept
            // null.
            if (Settings.EndUpdate(out var changes, out var dellist, commitChanges)) {
                onSuccess?.Invoke(changes, dellist);
                return;
            } else {
                onSuccess?.Invoke(null, null);
            }
        }

        public static bool ProfileEncrypted(string profileDir) {
            // Either auth file alone marks the profile as encrypted; the paths are joined with a
            // forward slash.
            if (File.Exists(profileDir + "/core.auth.aes") || File.Exists(profileDir + "/client.auth.aes")) {
                return true;
            }
            return false;
        }

        public override string ToString() => $"{Name} -> {clientExchange}@{coreBindAddress}:{coreBindPort})";
    }


    /// <summary>
    /// Carries two read-only flags, whether scripting is allowed and whether unsigned scripts are
    /// allowed, set once through the constructor.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class ScriptingPermission : Attribute {
        public readonly bool AllowScriptingUsage;
        public readonly bool AllowUnsignedScriptUsage;

        public ScriptingPermission(bool allowScripting, bool allowUnsigned) {
            AllowScriptingUsage = allowScripting;
            AllowUnsignedScriptUsage = allowUnsigned;
        }
    }
}
