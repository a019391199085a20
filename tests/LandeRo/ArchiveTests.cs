using System.Net;
using System.Net.Sockets;
using System.Text;
using LandeRo.DataFile;
using LandeRo.Types;
using Newtonsoft.Json;
using Xunit;

namespace TorviNex.Tests.LandeRo
{
    public class ArchiveTests
    {
        private static readonly DateTimeOffset Day = new(2024, 4, 9, 0, 0, 0, TimeSpan.Zero); // day 100 of 2024
        private const long Hour = 3600_000;

        // Stands in for the cloud archive (nginx with autoindex in JSON): folders become listings, files their bytes, the rest 404.
        private static async Task Serve(HttpListener http, string root)
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = await http.GetContextAsync(); } catch { return; }

                var path = Path.Combine(new[] { root }.Concat(context.Request.Url!.AbsolutePath.Split('/', StringSplitOptions.RemoveEmptyEntries).Skip(3)).ToArray());
                byte[] body = Array.Empty<byte>();
                if (Directory.Exists(path))
                    body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(
                        Directory.GetDirectories(path).Select(d => (object)new { name = Path.GetFileName(d), type = "directory", mtime = "Tue, 09 Apr 2024 00:00:00 GMT" })
                            .Concat(Directory.GetFiles(path).Select(f => new { name = Path.GetFileName(f), type = "file", mtime = "Tue, 09 Apr 2024 00:00:00 GMT", size = new FileInfo(f).Length }))));
                else if (File.Exists(path))
                    body = File.ReadAllBytes(path);
                else
                    context.Response.StatusCode = 404;
                await context.Response.OutputStream.WriteAsync(body);
                context.Response.Close();
            }
        }

        private static Dictionary<string, byte[]> Fetch(CloudArchiveClient client, ArchiveRequestMonitor monitor, long from, long to)
        {
            var chunks = client.GetIdxList(from, to, default, MarketType.SPOT, "BTCUSDT").SelectMany(index => client.GetChunkFileNamesFromIndex(index, from, to)).ToList();
            var result = new Dictionary<string, byte[]>();
            Parallel.ForEach(chunks, chunk =>
            {
                monitor.IncreaseActiveRequests();
                var data = client.GetDataChunk(chunk);
                lock (result) result[chunk[(chunk.LastIndexOf('/') + 1)..]] = data;
                monitor.DecreaseActiveRequests();
            });
            Assert.Equal(0, monitor.ActiveRequests);
            return result;
        }

        [Fact]
        public void ReadsChunksOfTheAskedHoursFromAFolderAndOverHttp()
        {
            var root = Directory.CreateTempSubdirectory("landero-archive-").FullName;
            var http = new HttpListener();
            try
            {
                var hour0 = Day.ToUnixTimeMilliseconds() / Hour;
                var day100 = Directory.CreateDirectory(Path.Combine(root, "binance/0/spot/btcusdt/2024/100")).FullName;
                var day101 = Directory.CreateDirectory(Path.Combine(root, "binance/0/spot/btcusdt/2024/101")).FullName;
                File.WriteAllBytes(Path.Combine(day100, $"{hour0}.3600.gz"), new byte[] { 1, 2, 3 });
                File.WriteAllBytes(Path.Combine(day100, $"{hour0 + 1}.3600.gz"), new byte[] { 4 });
                File.WriteAllBytes(Path.Combine(day100, $"{hour0 + 2}.3600.gz"), Array.Empty<byte>());
                File.WriteAllBytes(Path.Combine(day100, $"{hour0 + 5}.3600.gz"), new byte[] { 5 });
                File.WriteAllText(Path.Combine(day100, "README.txt"), "not a chunk");
                Directory.CreateDirectory(Path.Combine(day100, "tmp"));
                File.WriteAllBytes(Path.Combine(day101, $"{hour0 + 24}.3600.gz"), new byte[] { 6 });

                // Hours 0..2 of day 100 (the empty chunk only touches the end); over HTTP up to hour 0 of day 101, empty chunks left out.
                var from = Day.ToUnixTimeMilliseconds() + 600_000;
                var to = from + 2 * Hour - 600_000;
                var client = new CloudArchiveClient(ExchangeType.BINANCE, "a1b2-key", root, true);
                Assert.StartsWith("/binance/0/spot/btcusdt/2024/100/?ts=", client.GetIdxList(from, to, default, MarketType.SPOT, "BTCUSDT").Single());
                var monitor = new ArchiveRequestMonitor();
                var local = Fetch(client, monitor, from, to);
                Assert.Equal(new[] { $"{hour0}.3600.gz", $"{hour0 + 1}.3600.gz", $"{hour0 + 2}.3600.gz" }, local.Keys.OrderBy(k => k));
                Assert.Equal(new byte[] { 1, 2, 3 }, local[$"{hour0}.3600.gz"]);
                Assert.Null(client.GetDataChunk("/binance/0/spot/btcusdt/2024/100/1.3600.gz"));

                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                var port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
                http.Prefixes.Add($"http://127.0.0.1:{port}/");
                http.Start();
                _ = Serve(http, root);

                // The server address comes from LANDERO_ARCHIVE_URL; the access key becomes the first three path segments.
                CloudArchiveClient remote;
                Environment.SetEnvironmentVariable("LANDERO_ARCHIVE_URL", $"http://127.0.0.1:{port}/");
                try { remote = new CloudArchiveClient(ExchangeType.BINANCE, "a1b2-key", null); }
                finally { Environment.SetEnvironmentVariable("LANDERO_ARCHIVE_URL", null); }

                var served = Fetch(remote, monitor, from, to + Hour * 22 + 1);
                Assert.Equal(new[] { $"{hour0}.3600.gz", $"{hour0 + 1}.3600.gz", $"{hour0 + 5}.3600.gz", $"{hour0 + 24}.3600.gz" }, served.Keys.OrderBy(k => k));
                Assert.Equal(new byte[] { 6 }, served[$"{hour0 + 24}.3600.gz"]);
                Assert.Null(remote.GetDataChunk("/binance/0/spot/btcusdt/2024/100/1.3600.gz"));
                Assert.Empty(remote.GetChunkFileNamesFromIndex("/binance/0/spot/ethusdt/2024/100/?ts=1", from, to));

                Assert.False(monitor.Cancelled);
                monitor.CancellRequests();
                Assert.True(monitor.Cancelled);
                Assert.Throws<ArgumentOutOfRangeException>(() => new CloudArchiveClient(ExchangeType.BINANCE, "abc", root, true));
            }
            finally
            {
                http.Close();
                Directory.Delete(root, true);
            }
        }
    }
}
