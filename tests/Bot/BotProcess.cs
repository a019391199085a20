using System.Collections.Concurrent;
using System.Diagnostics;

namespace TorviNex.Tests.Bot
{
    /// <summary>
    /// The bot as its README starts it: `dotnet TorviNex.dll <data dir>/`, with its console at hand.
    /// </summary>
    public sealed class BotProcess : IDisposable
    {
        private readonly Process _process;
        private readonly ConcurrentQueue<string> _output = new();

        public BotProcess(string dataDir, IDictionary<string, string> environment)
        {
            var start = new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "TorviNex.dll")}\" \"{dataDir}/\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false
            };
            foreach (var (key, value) in environment)
                start.Environment[key] = value;

            _process = Process.Start(start)!;
            _ = Task.Run(() => Read(_process.StandardOutput));
            _ = Task.Run(() => Read(_process.StandardError));
        }

        public string Output => string.Concat(_output);

        public bool HasExited => _process.HasExited;

        public void WriteLine(string line)
        {
            _process.StandardInput.WriteLine(line);
            _process.StandardInput.Flush();
        }

        /// <summary>Waits until the console shows <paramref name="text"/>.</summary>
        public void WaitForOutput(string text)
            => ChatUser.WaitFor(() => Output.Contains(text) ? Output : null, $"console output '{text}'");

        private async Task Read(StreamReader reader)
        {
            var buffer = new char[1024];
            int count;
            while ((count = await reader.ReadAsync(buffer)) > 0)
                _output.Enqueue(new string(buffer, 0, count));
        }

        public void Dispose()
        {
            if (!_process.HasExited)
                _process.Kill(true);
            _process.Dispose();
        }
    }
}
