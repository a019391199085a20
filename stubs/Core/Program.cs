// Stand-in for the trading Core service: one LiteNetLib server per profile on 127.0.0.1, built on LandeRo's own classes.
// Usage: dotnet run --project stubs/Core -- <name>:<port>:<exchange>:<token> [...]
// <token> is the client token as typed into the bot (the bot stores it Base64-encoded); the port defaults to 4242.
namespace Core
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var servers = args.Length == 0 ? new[] { CoreServer.Parse("core:4242:BINANCE:token") } : args.Select(CoreServer.Parse).ToArray();
            foreach (var server in servers)
            {
                server.Start();
                Console.WriteLine($"Core stand-in: profile {server.State.ProfileName} ({server.State.Exchange}) on 127.0.0.1:{server.Port}");
            }

            Thread.Sleep(Timeout.Infinite);
        }
    }
}
