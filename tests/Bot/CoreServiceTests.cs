using Xunit;

namespace TorviNex.Tests.Bot
{
    [Collection("Bot")]
    public class CoreServiceTests
    {
        private readonly BotFixture _bot;

        public CoreServiceTests(BotFixture bot) => _bot = bot;

        [Fact]
        public void StatusShowsTheCoreOfEachSelectedProfile()
        {
            var status = ProfileSteps.Status(_bot.User, "alpha", "beta").Text;

            Assert.Contains("alpha:", status);
            Assert.Contains("beta:", status);
            Assert.Contains("License type: BINANCE", status);
            Assert.Contains("License type: BYBIT", status);
        }

        [Theory]
        [InlineData("Shut down", "stopped, last command: SHUTDOWN")]
        [InlineData("START_CORE", "running, last command: START")]
        [InlineData("Restart no Update", "running, last command: RESTART\n")]
        [InlineData("Restart and clear orders cache", "running, last command: RESTART_WITH_CLEAR_ORDERS_CACHE")]
        [InlineData("Restart", "updates: 1")]
        public void CoreActionShowsInTheStatus(string action, string shown)
        {
            var user = _bot.User;
            var name = ProfileSteps.NewName("core");
            var core = ProfileSteps.StartCore(name);
            try
            {
                ProfileSteps.AddProfile(user, name, core);
                core.State.IsRunning = action != "START_CORE";

                var id = action == "START_CORE" ? ProfileSteps.TypeOnProfiles(user, action, name) : ProfileSteps.RunOnProfiles(user, action, name);
                ProfileSteps.WaitForMessage(user, id, "Success");

                Assert.Contains(shown, ProfileSteps.Status(user, name).Text);
            }
            finally
            {
                if (ProfileSteps.Saved(_bot, name) != null)
                    ProfileSteps.RemoveProfile(user, name);
                core.Stop();
            }
        }

        [Fact]
        public void LostCoreIsNoticedAtTheDelayUntilTheBotConnectsAgain()
        {
            var user = _bot.User;
            var name = ProfileSteps.NewName("lost");
            var notice = $"{name}: Core disconnected";
            int Notices() => user.Messages().Count(m => m.Text.Contains(notice));
            var core = ProfileSteps.StartCore(name);
            try
            {
                ProfileSteps.AddProfile(user, name, core);

                core.Stop();
                ChatUser.WaitFor(() => Notices() >= 1 ? "" : null, "the connection-lost notice", 150);
                ChatUser.WaitFor(() => Notices() >= 2 ? "" : null, "the notice repeated after the delay (30 s)", 60);

                var mark = _bot.Bot.Output.Length;
                core.Start();
                ChatUser.WaitFor(() => _bot.Bot.Output[mark..].Contains($"State:Connected True IP:127.0.0.1:{core.Port} ") ? "" : null, "the bot connected again by itself", 60);
                Assert.Contains("running", ProfileSteps.Status(user, name).Text);

                user.Press("Stop notification");
                ChatUser.WaitFor(() => Notices() == 0 ? "" : null, "the notices removed");
            }
            finally
            {
                if (ProfileSteps.Saved(_bot, name) != null)
                    ProfileSteps.RemoveProfile(user, name);
                core.Stop();
            }
        }
    }
}
