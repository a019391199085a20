/*
 * Starts core processes for profiles and finds out which profile each running core serves.
 * StartCore launches the core executable with the profile's tokens in environment variables,
 * quoted address, port and profile arguments, and an optional data directory, then stores the new
 * process ID on the profile. GetCoreStatus walks processes named MTCore and asks
 * GetRunningCoreInfo about each one. GetRunningCoreInfo reads that PID's status file from the temp
 * directory and parses its key:value text with TrySplit. The constructor picks per-OS executable
 * names before any launch.
 */
#pragma warning disable CA2211 // Public fields are set by the hosting application.



using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using LandeRo.Types;
using System.Diagnostics;
using System.IO;
using System.Collections.Concurrent;
using System.Text.RegularExpressions;
using LandeRo.Utils;
using LiteNetLib.Utils;

namespace LandeRo.Managers
{
    public class ProcessManager
    {
        public readonly string CoreExecutableBinary = "MTCore.exe";

        public readonly string ClientExecutableBinary = "MoonTrader.exe";

        public string CoreExecutableDir = Environment.CurrentDirectory;

        public string ClientExecutableDir = Environment.CurrentDirectory;

        /// <summary>
        /// Readonly names may still be reassigned here; Linux and OSX get their own core and client
        /// names, while every other platform keeps the .exe defaults.
        /// </summary>
        public ProcessManager() 
        {
            #pragma warning disable CA1416 // We are checking if OS IS Linux or OSX.
            if(RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                CoreExecutableBinary = "MTCore";

                ClientExecutableBinary = "MoonTrader.x86_64";
                return;
            }
            if(RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
            {
                CoreExecutableBinary = "MTCore";

                ClientExecutableBinary = "MoonTrader.app";
                return;
            }
            #pragma warning restore CA1416 // Enable OS check.
        }
        public enum ProcessManagerError : byte
        {
            SUCCESS = 0x00,
            ERROR = 0x01,
            ERROR_NOT_IMPLEMENTED = 0x02,
            ERROR_MISSING_CORE_TOKEN = 0x03,
            ERROR_MISSING_DEFAULT_LICENSE = 0x04,
            ERROR_MISSING_CLIENT_TOKEN = 0x05,
            ERROR_PROFILE_NOT_LOADED = 0x06,
            ERROR_EXCEPTION = 0x07,
            ERROR_NOT_FULLY_INITIALIZED = 0x08,
            ERROR_UNABLE_CREATE_AUTH_DATA_FILES = 0x09
            
        }

        public static Process[] GetProcessList(string procFilter)
        {
            return Process.GetProcessesByName(procFilter);
        }
        /// <summary>
        /// A core counts as running only if its status file parsed and its PROFILE matches r.Name
        /// ignoring case; on a match r gets that PID and isRunning, otherwise r is left untouched
        /// and false is returned.
        /// </summary>
        public static bool GetCoreStatus(ProfileRecord r) 
        {         
            foreach (Process p in GetProcessList("MTCore"))
            {
                ProfileRecord ret = ProcessManager.GetRunningCoreInfo(p.Id);

                if (ret.isRunning && ret.Name.ToUpper() == r.Name.ToUpper())
                {
                    r.corePID = p.Id;
                    r.isRunning = true;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Splits on line breaks and semicolons, skips blank entries, entries starting with '#' and
        /// entries without ':', and splits each remaining entry at its first colon only, so
        /// "BINDED_ADDRESS: ::1" gives key BINDED_ADDRESS and value "::1".
        /// </summary>
        public static Dictionary<string, string> TrySplit(string kvData)
        {
            string[] split = { "\r", "\n", "\r\n", ";" };

            string[] kvPairs = kvData.Split(split, StringSplitOptions.RemoveEmptyEntries);

            ConcurrentDictionary<string, string> retVal = new ConcurrentDictionary<string, string>();

            foreach (string kv in kvPairs)
            {
                string rkv = kv.Trim();

                if (rkv.Length > 0 && '#' != rkv[0])
                {
                    if (rkv.IndexOf(':') > -1)
                    {
#pragma warning disable S2589 // Split always yields at least two parts here.

                        string[] data = rkv.Split(':', 2);
                        if(data[0] != null && data[1] != null)
                        {
                            string kn = data[0].Trim();
                            string value = data[1].Trim();

                            // TryAdd keeps the first value when a key repeats, so "A:1;A:2" yields
                            // A=1.
                            retVal.TryAdd(kn, value);
                        }
#pragma warning restore S2589
                    }
                }
            }
            return new Dictionary<string, string>(retVal);
        }

        /// <summary>
        /// Wraps a value in double quotes for a command line, treating null as empty.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            // Backslashes right before a quote are doubled and the quote is escaped, so a"b
            // becomes a\"b inside the quotes.
            string escaped = Regex.Replace(value ?? "", @"(\\*)""", "$1$1\\\"");
            // Trailing backslashes are doubled so they cannot escape the closing quote: C:\dir\
            // becomes "C:\dir\\".
            escaped = Regex.Replace(escaped, @"(\\+)$", "$1$1");
            return "\"" + escaped + "\"";
        }

        public ProcessManagerError StartCore(ProfileRecord profile, string profileDir = "")
        {
            try
            {
                // A profile that already holds a PID is not launched again, and SUCCESS is still
                // returned.
                if(profile.corePID < 1)
                {
                    // Disposing the Process object releases only the handle; the started core
                    // keeps running.
                    using(Process cProcess = new Process())
                    {
                        cProcess.StartInfo.UseShellExecute = false;
                        cProcess.StartInfo.FileName = CoreExecutableDir + Path.AltDirectorySeparatorChar + CoreExecutableBinary;
                        // The tokens go through environment variables, so they never appear in the
                        // argument string.
                        cProcess.StartInfo.EnvironmentVariables["MT_CORE_AUTH_DATA_BASE64"] = profile.coreToken;
                        cProcess.StartInfo.EnvironmentVariables["MT_CLIENT_AUTH_DATA_BASE64"] = profile.clientToken;
                        if (profile.launchMode == LaunchMode.RUN_BOTH_HIDDEN_CONSOLE)
                        {
                            cProcess.StartInfo.CreateNoWindow = true;
                        }
                        else
                        {
                            cProcess.StartInfo.CreateNoWindow = false;
                        }
                        cProcess.StartInfo.Arguments = $"--no-update --address {QuoteArgument(profile.coreBindAddress)} --port {profile.coreBindPort} --profile {QuoteArgument(profile.Name)}";
                        if(profileDir != "")
                        {
                            // The directory is passed through a file URI, and its unescaped path
                            // part becomes the core's data directory.
                            UriBuilder fileUri = new UriBuilder($"file://{profileDir}");
                            cProcess.StartInfo.EnvironmentVariables["MT_CORE_DATA_DIR"] = Uri.UnescapeDataString(fileUri.Path);
                        }
                        cProcess.StartInfo.WorkingDirectory = CoreExecutableDir;

                        // If Start reports false, corePID stays unset, yet the method still
                        // returns SUCCESS.
                        if(cProcess.Start())
                        {
                            profile.corePID = cProcess.Id;
                        }
                    } 
                }
                return ProcessManagerError.SUCCESS;
            }
            catch (Exception ex)
            {
                LandeRoUtils.MTLog(MTLogLevel.ERROR, $"An exception ocurred: {ex.Message}");
                return ProcessManagerError.ERROR;
            }    
        }

        /// <summary>
        /// Returns a record with isRunning false when the status file is missing, unreadable or
        /// empty; otherwise isRunning is true and missing fields fall back to defaults.
        /// </summary>
        public static ProfileRecord GetRunningCoreInfo(int corePid)
        {
            ProfileRecord ret = new ProfileRecord("") { corePID = corePid, isRunning = false };

            string coreStatusData = "";

            // The core with PID 1234 is looked up in the file 1234.cscdat inside the temp
            // directory.
            string coreDataFile = $"{Path.GetTempPath()}/{corePid}.cscdat";

            try
            {
                if(File.Exists(coreDataFile))
                {
                    coreStatusData = File.ReadAllText(coreDataFile);
                }
                   
            }
            catch (Exception ex)
            {
                LandeRoUtils.MTLog(MTLogLevel.ERROR, $"Unable to get running core info for core with PID [{corePid}], exception: {ex.Message}!");
            }

            if (coreStatusData != "")
            {
                LandeRoUtils.MTLog(MTLogLevel.DEBUG, "Got reply to STATUS command: [" + coreStatusData + "].");

                Dictionary<string, string> kvPairs = TrySplit(coreStatusData);
                try
                {

                    // A missing or non-numeric BINDED_PORT leaves the port at 0.
                    if (kvPairs.TryGetValue("BINDED_PORT", out string? coreBindPort) && int.TryParse(coreBindPort, out int bPort))
                    {
                        ret.coreBindPort = bPort;
                    }
                    else
                    {
                        ret.coreBindPort = 0;
                    }
                    if (kvPairs.TryGetValue("BINDED_ADDRESS", out string? coreBindAddress))
                    {
                        ret.coreBindAddress = coreBindAddress ?? "";
                    }
                    else
                    {
                        ret.coreBindAddress = "";
                    }
                    if (kvPairs.TryGetValue("PROFILE", out string? coreBindProfile))
                    {
                        // A blank or whitespace-only PROFILE counts as missing, so PID 1234 gets
                        // the placeholder name "???1234???".
                        if ((coreBindProfile?.Trim() ?? "") != "")
                        {
                            ret.Name = coreBindProfile;
                        }
                        else
                        {
                            ret.Name = $"???{corePid}???";
                        }
                    }
                    else
                    {
                        ret.Name = $"???{corePid}???";
                    }
                    ret.isRunning = true;
                    return ret;
                }
                catch
                {
                    ret.coreBindPort = 0;
                    ret.coreBindAddress = "";
                    ret.Name = $"???{corePid}???";
                    return ret;
                }
            }
            else
            {
                LandeRoUtils.MTLog(MTLogLevel.DEBUG, $"Got empty STATUS data for PID [{corePid}]!");
                return ret;
            }
        }
    }
}
#pragma warning restore CA2211
