using System.Diagnostics;
using System.Security.Cryptography;
using LandeRo;
using LandeRo.Managers;
using LandeRo.Types;
using Xunit;

namespace TorviNex.Tests.LandeRo
{
    public class ProcessTests
    {
        [Fact]
        public void ProfileRecordKeepsTokensSeedAndSettingsUpdates()
        {
            var profile = new ProfileRecord("my profile/1");
            Assert.Equal(("my_profile_1", "localhost", 4242, LaunchMode.RUN_BOTH_VISIBLE_CONSOLE), (profile.Name, profile.coreBindAddress, profile.coreBindPort, profile.launchMode));
            Assert.Matches("^[0-9a-f]{64}$", profile.clientToken);
            Assert.NotEqual(profile.clientToken, new ProfileRecord().clientToken);

            profile.clientExchange = ExchangeType.BYBIT;
            var hash = SHA512.HashData(Convert.FromBase64String(profile.clientToken));
            Assert.Equal($"BYBIT|{BitConverter.ToString(hash)}", profile.GetConnectionKeySeed());
            profile.clientToken = "not base64!";
            Assert.Throws<FormatException>(() => profile.GetConnectionKeySeed());

            profile.clientToken = "dG9rZW4=";
            Assert.True(profile.FullyInitialized(LaunchMode.RUN_CLIENT_ONLY));
            Assert.False(profile.FullyInitialized(LaunchMode.RUN_BOTH_HIDDEN_CONSOLE));
            profile.coreToken = "Y29yZQ==";
            profile.coreDefaultLicense = (ExchangeType.BYBIT, 12);
            Assert.True(profile.FullyInitialized(LaunchMode.RUN_BOTH_HIDDEN_CONSOLE));
            profile.clientConnect2Port = 0;
            Assert.False(profile.FullyInitialized(LaunchMode.RUN_CLIENT_ONLY));

            Dictionary<string, string> changes = null;
            profile.UpdateSettings(s => s.NotificationsSendOrderFilled = true, (c, _) => changes = c);
            Assert.Equal("true", changes["Notifications.SendOrderFilled"]);
            Assert.False(profile.Settings.NotificationsSendOrderFilled);
            profile.UpdateSettings(s => s.NotificationsSendOrderFilled = true, commitChanges: true);
            Assert.True(profile.Settings.NotificationsSendOrderFilled);
            Assert.Throws<InvalidOperationException>(() => profile.UpdateSettings(s => { s.NotificationsTelegramChatId = "42"; throw new InvalidOperationException(); }, commitChanges: true));
            Assert.Equal("", profile.Settings.NotificationsTelegramChatId);
        }

        [Fact]
        public void ProcessManagerStartsTheCoreWithItsTokensAndReadsItsStatusFile()
        {
            var dir = Directory.CreateTempSubdirectory("landero-core-").FullName;
            var manager = new ProcessManager { CoreExecutableDir = dir };
            var profile = new ProfileRecord("alpha") { coreToken = "Y29yZQ==", coreBindAddress = "127.0.0.1", coreBindPort = 4300, coreDefaultLicense = (ExchangeType.OKX, 5) };
            // Stands in for the Core executable: records how it was started, then stays up for a while.
            File.WriteAllText(Path.Combine(dir, manager.CoreExecutableBinary), "#!/bin/sh\nprintf '%s\\n' \"$@\" > args.txt\nprintf '%s\\n' \"$MT_CORE_AUTH_DATA_BASE64\" \"$MT_CLIENT_AUTH_DATA_BASE64\" \"$MT_CORE_DATA_DIR\" > env.txt\nsleep 30\n");
            File.SetUnixFileMode(Path.Combine(dir, manager.CoreExecutableBinary), UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            var statusFile = "";
            try
            {
                Assert.Equal(ProcessManager.ProcessManagerError.SUCCESS, manager.StartCore(profile, "/data/my alpha"));
                var pid = profile.corePID;
                Assert.True(pid > 0);
                Assert.True(SpinWait.SpinUntil(() => File.Exists(Path.Combine(dir, "env.txt")) && File.ReadAllLines(Path.Combine(dir, "env.txt")).Length == 3, 10000));
                Assert.Equal(new[] { "--no-update", "--address", "127.0.0.1", "--port", "4300", "--profile", "alpha" }, File.ReadAllLines(Path.Combine(dir, "args.txt")));
                Assert.Equal(new[] { "Y29yZQ==", profile.clientToken, "/data/my alpha" }, File.ReadAllLines(Path.Combine(dir, "env.txt")));

                Assert.Equal(ProcessManager.ProcessManagerError.SUCCESS, manager.StartCore(profile));
                Assert.Equal(pid, profile.corePID);

                // Without its status file a Core counts as not running; the file the Core writes names its profile and address.
                var probe = new ProfileRecord("ALPHA");
                Assert.False(ProcessManager.GetRunningCoreInfo(pid).isRunning);
                Assert.False(ProcessManager.GetCoreStatus(probe));
                statusFile = $"{Path.GetTempPath()}/{pid}.cscdat";
                File.WriteAllText(statusFile, profile.GetProfileDataString());
                var info = ProcessManager.GetRunningCoreInfo(pid);
                Assert.Equal((true, "alpha", "127.0.0.1", 4300), (info.isRunning, info.Name, info.coreBindAddress, info.coreBindPort));
                Assert.True(ProcessManager.GetCoreStatus(probe));
                Assert.Equal((pid, true), (probe.corePID, probe.isRunning));

                File.WriteAllText(statusFile, "# comment\nBINDED_PORT: x;PROFILE: ");
                info = ProcessManager.GetRunningCoreInfo(pid);
                Assert.Equal((true, $"___{pid}___", "", 0), (info.isRunning, info.Name, info.coreBindAddress, info.coreBindPort));

                Assert.Equal(ProcessManager.ProcessManagerError.ERROR, new ProcessManager { CoreExecutableDir = Path.Combine(dir, "missing") }.StartCore(new ProfileRecord("beta")));
                Assert.Equal(new Dictionary<string, string> { ["A"] = "1", ["B"] = "x:y" }, ProcessManager.TrySplit("#A:0\r\nA: 1;B:x:y\n\nno pair;A:2"));
            }
            finally
            {
                if (profile.corePID > 0) Process.GetProcessById(profile.corePID).Kill(true);
                if (statusFile != "") File.Delete(statusFile);
                Directory.Delete(dir, true);
            }
        }
    }
}
