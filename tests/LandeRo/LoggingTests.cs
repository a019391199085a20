using System.IO.Compression;
using System.Reflection;
using LandeRo;
using LandeRo.Utils;
using Xunit;

namespace TorviNex.Tests.LandeRo
{
    public class LoggingTests
    {
        private static readonly object HomeLock = new();

        // MTLogger picks ~/.config/moontrader-data on Linux; a logger of its own, made while HOME points elsewhere, keeps the real home clean.
        private static MTLogger NewLogger(string home)
        {
            MTLogger.GetLogger();
            lock (HomeLock)
            {
                var realHome = Environment.GetEnvironmentVariable("HOME");
                Environment.SetEnvironmentVariable("HOME", home);
                try
                {
                    return (MTLogger)Activator.CreateInstance(typeof(MTLogger), true)!;
                }
                finally
                {
                    Environment.SetEnvironmentVariable("HOME", realHome);
                }
            }
        }

        private static void Shutdown(MTLogger logger)
            => typeof(MTLogger).GetMethod("ShutdownLogger", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(logger, null);

        private static void WaitFor(Func<bool> condition)
        {
            var until = DateTime.UtcNow.AddSeconds(10);
            while (!condition() && DateTime.UtcNow < until)
                Thread.Sleep(20);
            Assert.True(condition());
        }

        [Fact]
        public void WritesRotatesCompressesAndKeepsThreeDaysOfLogs()
        {
            var home = Directory.CreateTempSubdirectory("landero-log-").FullName;
            File.WriteAllText(Path.Combine(home, "file"), "");
            var logger = NewLogger(home);
            var blocked = NewLogger(Path.Combine(home, "file"));
            try
            {
                var dir = Path.Combine(home, ".config/moontrader-data/data/logs/client");
                Assert.Equal(Path.GetFullPath(home + "/.config/moontrader-data/data/"), Path.GetFullPath(logger.LogBaseDir));
                Directory.CreateDirectory(dir);
                var expired = new[] { "old-20200101.log", "old-20200102.log.gz", "notes.txt" }.Select(n => Path.Combine(dir, n)).ToArray();
                var recent = Path.Combine(dir, "recent-20200103.log");
                foreach (var file in expired.Append(recent))
                {
                    File.WriteAllText(file, "x");
                    File.SetLastWriteTimeUtc(file, DateTime.UtcNow.AddDays(file == recent ? -1 : -5));
                }

                var added = new List<string>();
                logger.OnLogAdd += (_, level, message) => added.Add($"{level}:{message}");
                logger.LogLevel = MTLogLevel.INFO;
                logger.LogFilePrefix = "first";
                logger.Log(MTLogLevel.INFO, "kept line");
                logger.Log(MTLogLevel.DEBUG, "dropped line");
                logger.Log(MTLogLevel.ERROR, "failed", exception: new InvalidOperationException("boom"));
                Assert.Equal(new[] { "INFO:kept line", "ERROR:failed|System.InvalidOperationException: boom" }, added);
                Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3}\|\d+\|INFO\|\d+\|\d+\|LoggingTests\(\d+\)\.WritesRotatesCompressesAndKeepsThreeDaysOfLogs\|kept line\|$", logger.GetLastLogEntries()[0]);

                var today = $"{DateTime.UtcNow:yyyyMMdd}";
                var first = Path.Combine(dir, $"first-{today}.log");
                WaitFor(() => logger.LogFileName != null && Path.GetFullPath(logger.LogFileName) == first);
                Thread.Sleep(200);

                // The day turns: the next file gets the new prefix, the previous one is gzipped and logs older than three days go.
                typeof(MTLogger).GetField("_logFileDate", BindingFlags.NonPublic | BindingFlags.Instance)!.SetValue(logger, DateTime.UtcNow.Date.AddDays(-1));
                logger.LogFilePrefix = "second";
                WaitFor(() => File.Exists(first + ".gz") && !File.Exists(first) && !File.Exists(expired[0]) && !File.Exists(expired[1]));
                using (var gz = new StreamReader(new GZipStream(File.OpenRead(first + ".gz"), CompressionMode.Decompress)))
                {
                    var text = gz.ReadToEnd();
                    Assert.Contains("|kept line|", text);
                    Assert.Contains("Switching to log file with prefix 'second'", text);
                    Assert.DoesNotContain("dropped line", text);
                }
                Assert.True(File.Exists(recent) && File.Exists(expired[2]));
                Assert.Contains("|kept line|", File.ReadAllText(Path.Combine(dir, $"second-{today}.log")));

                // Without a writable folder the logger still keeps its entries, but writes no file.
                blocked.Log(MTLogLevel.WARNING, "console only");
                Assert.Null(blocked.LogBaseDir);
                Assert.Single(blocked.GetLastLogEntries());
            }
            finally
            {
                Shutdown(logger);
                Shutdown(blocked);
                Directory.Delete(home, true);
            }
        }
    }
}
