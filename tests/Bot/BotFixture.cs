using System.Text;
using Core;
using LandeRo;
using LandeRo.Types;
using Microsoft.AspNetCore.Builder;
using TelegramServer;
using Xunit;

namespace TorviNex.Tests.Bot
{
    [CollectionDefinition("Bot")]
    public class BotCollection : ICollectionFixture<BotFixture>
    {
    }

    /// <summary>
    /// The stand-ins (Telegram, exchanges, two Cores) in-process, and the bot started on a data directory holding
    /// bot.conf and the profiles "alpha" (Binance) and "beta" (Bybit).
    /// </summary>
    public sealed class BotFixture : IDisposable
    {
        public const long ChatId = 42;

        private readonly WebApplication _telegram;
        private readonly WebApplication _exchange;
        private readonly Dictionary<string, CoreServer> _ownCores = new();

        public string TelegramUrl { get; }
        public string ExchangeUrl { get; }
        public CoreServer Alpha { get; }
        public CoreServer Beta { get; }
        public string DataDir { get; }
        public BotProcess Bot { get; }
        public ChatUser User { get; }

        public BotFixture()
        {
            _telegram = TelegramServerApp.Build(new[] { "--urls", "http://127.0.0.1:0" });
            _telegram.StartAsync().Wait();
            TelegramUrl = _telegram.Urls.First();
            _exchange = ExchangeApi.Program.Build(new[] { "--urls", "http://127.0.0.1:0" });
            _exchange.StartAsync().Wait();
            ExchangeUrl = _exchange.Urls.First();

            Alpha = new CoreServer("alpha", 0, ExchangeType.BINANCE, "secret-a");
            Alpha.Start();
            Beta = new CoreServer("beta", 0, ExchangeType.BYBIT, "secret-b");
            Beta.Start();

            DataDir = Directory.CreateTempSubdirectory("torvinex-").FullName;
            WriteConfig(DataDir, TelegramUrl);
            var profiles = new global::LandeRo.Managers.ProfileManager(DataDir + "/");
            profiles.UpdateOrSaveProfile(Profile("alpha", ExchangeType.BINANCE, "secret-a", Alpha.Port), string.Empty);
            profiles.UpdateOrSaveProfile(Profile("beta", ExchangeType.BYBIT, "secret-b", Beta.Port), string.Empty);

            Bot = StartBot(DataDir);
            User = new ChatUser(TelegramUrl, ChatId);
        }

        public BotProcess StartBot(string dataDir, bool signals = true)
        {
            var environment = new Dictionary<string, string> { ["TORVINEX_EXCHANGE_API"] = ExchangeUrl };
            if (signals)
                environment["TORVINEX_TDLIB_SERVER"] = TelegramUrl;
            return new BotProcess(dataDir, environment);
        }

        public static void WriteConfig(string dataDir, string telegramUrl, long chatId = ChatId)
            => File.WriteAllText(Path.Combine(dataDir, "bot.conf"), $"bot_token:{chatId}:TEST\nchat_id:{chatId}\nbot_api_url:{telegramUrl}\n");

        /// <summary>
        /// A Core stand-in of the caller's own, for tests that change an account, started once and added to the bot as a
        /// profile through the chat (Profile → Add).
        /// </summary>
        public CoreServer OwnCore(string name, ExchangeType exchange, string token)
        {
            lock (_ownCores)
            {
                if (_ownCores.TryGetValue(name, out var core))
                    return core;

                core = new CoreServer(name, 0, exchange, token);
                core.Start();
                _ownCores[name] = core;
                User.Send("/addnewprofile");
                User.WaitForText("Input profile name");
                foreach (var answer in new[] { name, token, "127.0.0.1", core.Port.ToString(), exchange.ToString() })
                    User.Send(answer);
                User.WaitForText("Execute request?");
                User.Press("Execute");
                User.WaitForText("Success added");
                return core;
            }
        }

        public static ProfileRecord Profile(string name, ExchangeType exchange, string token, int port) => new(name)
        {
            clientExchange = exchange,
            clientToken = Convert.ToBase64String(Encoding.UTF8.GetBytes(token)),
            clientConnect2Address = "127.0.0.1",
            clientConnect2Port = port,
            launchMode = LaunchMode.RUN_CLIENT_ONLY
        };

        public void Dispose()
        {
            Bot.Dispose();
            Alpha.Stop();
            Beta.Stop();
            foreach (var core in _ownCores.Values)
                core.Stop();
            _telegram.StopAsync().Wait();
            _exchange.StopAsync().Wait();
            Directory.Delete(DataDir, true);
        }
    }
}
