using System.Net.Http.Json;
using System.Text.Json.Nodes;
using LandeRo.Types;
using TorviNex.Commands.Managers;
using TorviNex.Types.Enums;
using Xunit;

namespace TorviNex.Tests.Bot
{
    [Collection("Bot")]
    public class SignalTests
    {
        private const string Phone = "+1 555 0042";
        private const string Code = "24680";
        private const string Password = "sesame";
        private const string Username = "signaltester";
        private const long ChannelId = -1004201;
        private const string ChannelKey = "-1004201";

        private readonly BotFixture _bot;
        private readonly ChatUser _user;
        private readonly HttpClient _telegram;

        public SignalTests(BotFixture bot)
        {
            _bot = bot;
            _user = bot.User;
            _telegram = new HttpClient { BaseAddress = new Uri(bot.TelegramUrl) };
            _telegram.PostAsJsonAsync("/account", new
            {
                phone_number = Phone,
                code = Code,
                password = Password,
                first_name = "Sig",
                username = Username,
                channels = new[] { new { id = ChannelId, title = "Test Signals" }, new { id = -1004202L, title = "Market News" } }
            }).Result.EnsureSuccessStatusCode();
        }

        [Fact]
        public void SignalSubscriptionLogsInOnTheConsoleAndRefusesAWrongCode()
        {
            EnsureLoggedOut();
            OpenTelegramProfile();

            var profile = LogIn(wrongCode: "11111");

            Assert.Contains("+15550042", profile.Text);
        }

        [Fact]
        public void SignalChannelsAsksToLogInFirstAndSavesTheChosenChannel()
        {
            EnsureLoggedOut();

            OpenSignalMenu();
            _user.Press("Channels");
            _user.WaitForText("Telegram profile");
            LogIn();
            ChooseChannel();

            Assert.Equal("test_signals", (string)ChatParsers()[ChannelKey]!["key"]);
        }

        [Fact]
        public void SignalSettingsSavesTheChannelsWords()
        {
            EnsureLoggedIn();
            ChooseChannel();

            SetWords("fake, rumor", "moon", "dump", "cash", "perp", "coinm");

            var parser = ChatParsers()[ChannelKey]!["value"]!;
            Assert.Equal(new[] { "fake", "rumor" }, Words(parser["keywords"]));
            Assert.Equal(new[] { "moon" }, Words(parser["buywords"]));
            Assert.Equal(new[] { "dump" }, Words(parser["sellwords"]));
            Assert.Equal(new[] { "cash" }, Words(parser["spotwords"]));
            Assert.Equal(new[] { "perp" }, Words(parser["futureswords"]));
            Assert.Equal(new[] { "coinm" }, Words(parser["deliverywords"]));
        }

        [Fact]
        public void SavedChannelWordsAreLoadedAsSaved()
        {
            var dataDir = Directory.CreateTempSubdirectory("torvinex-parsers-").FullName;
            try
            {
                File.WriteAllText(Path.Combine(dataDir, "bot.conf"), "bot_token:1:TEST\nchat_id:42\n" +
                    "chat_parsers:{\"-1004201\":{\"key\":\"test_signals\",\"value\":{\"keywords\":[\"fake\"],\"buywords\":[\"moon\"]}}}\n");

                var config = new FileConfigManager(dataDir + "/", MessangerType.TELEGRAM, null);

                var parser = config.ChatParsers[ChannelId].Value;
                Assert.Equal(new[] { "fake" }, parser.KeyWords);
                Assert.Equal(new[] { "moon" }, parser.BuyWords);
            }
            finally
            {
                Directory.Delete(dataDir, true);
            }
        }

        [Fact]
        public void APostInTheChosenChannelReachesEveryProfilesCoreUnlessTheParserRejectsIt()
        {
            EnsureLoggedIn();
            ChooseChannel();
            SetWords("rumor", "moon", "dump", "spot", "futures", "delivery");
            int alpha = _bot.Alpha.State.Signals.Count;
            int beta = _bot.Beta.State.Signals.Count;

            int mark = _bot.Bot.Output.Length;
            Post("rumor: moon BTCUSDT");
            WaitForConsole(mark, "Failed to parse signal");
            Post("moon ETHUSDT");
            ChatUser.WaitFor(() => _bot.Alpha.State.Signals.Count > alpha && _bot.Beta.State.Signals.Count > beta ? "" : null, "the signal at both Cores");

            foreach (var signals in new[] { _bot.Alpha.State.Signals.Skip(alpha).ToList(), _bot.Beta.State.Signals.Skip(beta).ToList() })
            {
                var signal = Assert.Single(signals);
                Assert.Equal(OrderSideType.BUY, signal.orderSide);
                Assert.Equal("ETHUSDT", signal.symbol, ignoreCase: true);
            }
        }

        [Fact]
        public void WithoutTheTdLibServerTheBotStartsWithSignalsDisabled()
        {
            const long chatId = BotFixture.ChatId + 2000;
            var dataDir = Directory.CreateTempSubdirectory("torvinex-nosignals-").FullName;
            try
            {
                BotFixture.WriteConfig(dataDir, _bot.TelegramUrl, chatId);
                using var bot = _bot.StartBot(dataDir, signals: false);
                var user = new ChatUser(_bot.TelegramUrl, chatId);

                foreach (var key in new[] { "MENU_SIGNAL", "AUTH_TELEGRAM", "SIGNAL_CHANNELS", "SIGNAL_CHANNELS_SETTINGS" })
                {
                    int last = user.LastBotMessage()?.Id ?? 0;
                    user.Send(key);
                    var answer = ChatUser.WaitFor(() => user.LastBotMessage() is { } m && m.Id > last ? m : null, $"the answer to '{key}'");
                    Assert.Contains("Signals are not available", answer.Text);
                }
            }
            finally
            {
                Directory.Delete(dataDir, true);
            }
        }

        private ChatUser.Message Open(string text)
        {
            int last = _user.LastBotMessage()?.Id ?? 0;
            _user.Send(text);
            return ChatUser.WaitFor(() => _user.LastBotMessage() is { } m && m.Id > last ? m : null, $"the answer to '{text}'");
        }

        private void OpenTelegramProfile()
        {
            Open("/start");
            _user.Press("Profile");
            _user.WaitForText("Profiles");
            _user.Press("Telegram profile");
            _user.WaitForText("Telegram profile");
        }

        private void OpenSignalMenu()
        {
            Open("/start");
            _user.Press("Algorithm");
            _user.WaitForText("Algorithm");
            _user.Press("Signals");
            _user.WaitForText("Signals");
        }

        private void EnsureLoggedOut()
        {
            OpenTelegramProfile();
            if (HasButton(_user.LastBotMessage(), "LogOut"))
                _user.Press("LogOut");
            ChatUser.WaitFor(() => HasButton(_user.LastBotMessage(), "Login") ? "" : null, "the Login button");
        }

        private void EnsureLoggedIn()
        {
            OpenTelegramProfile();
            if (HasButton(_user.LastBotMessage(), "Login"))
                LogIn();
        }

        /// <summary>Presses Login in the newest Telegram profile message and answers the console; returns the logged-in profile.</summary>
        private ChatUser.Message LogIn(string wrongCode = null)
        {
            int mark = _bot.Bot.Output.Length;
            _user.Press("Login");
            WaitForConsole(mark, "Input phone number");
            _bot.Bot.WriteLine(Phone);
            WaitForConsole(mark, "Input login code");
            if (wrongCode != null)
            {
                _bot.Bot.WriteLine(wrongCode);
                WaitForConsole(mark, "PHONE_CODE_INVALID");
            }
            _bot.Bot.WriteLine(Code);
            WaitForConsole(mark, "Input password");
            _bot.Bot.WriteLine(Password);

            return ChatUser.WaitFor(() => Open("AUTH_TELEGRAM") is { } m && m.Text.Contains("@" + Username) ? m : null, "the logged-in Telegram profile");
        }

        /// <summary>Checks the channel in Signals → Channels (once the account's chats are loaded) and executes.</summary>
        private void ChooseChannel()
        {
            var channels = ChatUser.WaitFor(() => Open("SIGNAL_CHANNELS") is { } m && HasButton(m, ChannelKey) ? m : null, "the channel among the chats");
            if (!ButtonText(channels, ChannelKey).StartsWith("✅"))
            {
                _user.Press(ChannelKey);
                ChatUser.WaitFor(() => ButtonText(_user.LastBotMessage(), ChannelKey)?.StartsWith("✅") == true ? "" : null, "the checked channel");
            }
            _user.Press("Execute");
            _user.WaitForText("Signals");
        }

        private void SetWords(params string[] words)
        {
            OpenSignalMenu();
            _user.Press("Channels settings");
            _user.WaitForText("Channel settings");
            _user.Press(ChannelKey);
            ChatUser.WaitFor(() => ButtonText(_user.LastBotMessage(), ChannelKey)?.StartsWith("✅") == true ? "" : null, "the selected channel");
            _user.Press("Next");
            _user.WaitForText("Input keywords");
            foreach (var list in words)
            {
                _user.Send(list);
                _user.WaitForText(list);
            }
            _user.Press("Execute");
            ChatUser.WaitFor(() => _user.CallbackAnswer() == "Success" ? "" : null, "the Success answer");
        }

        private void Post(string text)
        {
            _telegram.PostAsJsonAsync($"/account/channel/{ChannelId}/post", new { text }).Result.EnsureSuccessStatusCode();
        }

        private void WaitForConsole(int mark, string text)
        {
            ChatUser.WaitFor(() => _bot.Bot.Output.Substring(mark).Contains(text) ? "" : null, $"console output '{text}'");
        }

        private JsonObject ChatParsers()
        {
            string line = File.ReadAllLines(Path.Combine(_bot.DataDir, "bot.conf")).Single(l => l.StartsWith("chat_parsers:"));
            return JsonNode.Parse(line.Substring("chat_parsers:".Length))!.AsObject();
        }

        private static string[] Words(JsonNode list) => list!.AsArray().Select(x => (string)x).ToArray();

        private static string ButtonText(ChatUser.Message message, string data)
            => message?.Buttons.SelectMany(row => row).FirstOrDefault(b => b.Data == data).Text;

        private static bool HasButton(ChatUser.Message message, string label)
            => message?.Buttons.SelectMany(row => row).Any(b => string.Equals(b.Text, label, StringComparison.OrdinalIgnoreCase)
                                                                  || string.Equals(b.Data, label, StringComparison.OrdinalIgnoreCase)) == true;
    }
}
