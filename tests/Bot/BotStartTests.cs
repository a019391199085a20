using Xunit;

namespace TorviNex.Tests.Bot
{
    [Collection("Bot")]
    public class BotStartTests
    {
        private readonly BotFixture _bot;

        public BotStartTests(BotFixture bot) => _bot = bot;

        [Fact]
        public void AnotherChatGetsNoAnswer()
        {
            var stranger = new ChatUser(_bot.TelegramUrl, BotFixture.ChatId + 1000);
            stranger.Send("/start");
            var last = _bot.User.Messages().Last().Id;
            _bot.User.Send("/help");
            ChatUser.WaitFor(() => _bot.User.LastBotMessage().Id > last ? "" : null, "the help answer");

            Assert.DoesNotContain(stranger.Messages(), m => m.From == "bot");
        }

        [Fact]
        public void WithoutConfigTheConsoleAsksForTokenAndChatIdAndWritesBotConf()
        {
            var dataDir = Directory.CreateTempSubdirectory("torvinex-noconf-").FullName;
            try
            {
                using var bot = _bot.StartBot(dataDir, signals: false);
                bot.WaitForOutput("Input BotToken");
                bot.WriteLine("2:SECOND");
                bot.WaitForOutput("Input ChatID");
                bot.WriteLine("not a number");
                bot.WriteLine("77");

                var confFile = Path.Combine(dataDir, "bot.conf");
                var conf = ChatUser.WaitFor(() => File.Exists(confFile) && File.ReadAllText(confFile) is var text && text.Contains("chat_id:77") ? text : null, "bot.conf");
                Assert.Contains("bot_token:2:SECOND", conf);
            }
            finally
            {
                Directory.Delete(dataDir, true);
            }
        }
    }
}
