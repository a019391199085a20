using LandeRo.Algorithms;
using LandeRo.Types;
using Newtonsoft.Json;
using Xunit;

namespace TorviNex.Tests.Bot
{
    [Collection("Bot")]
    public class AutoStopTests
    {
        private readonly BotFixture _bot;

        public AutoStopTests(BotFixture bot) => _bot = bot;

        [Fact]
        public void AddOnBalanceShowsInTheList()
        {
            WithAutoStopsRestored(() =>
            {
                var user = _bot.User;
                OpenFromMenu("Add autostop on balance");
                user.Press("alpha");
                user.PressUntil("FUTURES", m => m.Text.Contains("Input quote or symbol"));
                user.Send("USDT");
                user.WaitForText("Quote: USDT", "Input keywords");
                user.Send("BTC average");
                user.WaitForText("Keywords: BTC average");
                user.Press("Next");
                user.WaitForText("Input maximum loss");
                user.Send("150");
                user.WaitForText("Maximum loss: -150", "Use panic sell if triggered?");
                user.Press("true");
                user.WaitForText("Panic Sell: TRUE", "Execute request?");
                user.Press("Execute");
                user.WaitForText("Answer: TRUE");

                Listed("Remove autostop", b => b.Text.EndsWith("[USDT-M] USDT [-150] [On balance] [" + b.Data + "]"));
            });
        }

        [Fact]
        public void EditOnBalanceChangesItInTheList()
        {
            WithAutoStopsRestored(() =>
            {
                var autoStop = Seed(balance: true, isRunning: false);
                var user = _bot.User;
                OpenFromMenu("Edit autostop on balance");
                user.Press("alpha");
                user.PressUntil($"{autoStop.id}", m => m.Text.Contains($"[{autoStop.id}]"));
                user.WaitForText("Maximum loss: -100", "Select market");
                for (var step = 0; step < 4; step++)
                    user.Press("Next");
                user.WaitForText("Input maximum loss");
                user.Send("250");
                user.WaitForText("Maximum loss: -250");
                user.Press("Execute");
                user.WaitForText("Answer: TRUE");

                Listed("Remove autostop", b => b.Data == $"{autoStop.id}" && b.Text.Contains("USDT [-250] [On balance]"));
            });
        }

        [Fact]
        public void AddOnReportShowsInTheList()
        {
            WithAutoStopsRestored(() =>
            {
                var user = _bot.User;
                OpenFromMenu("Add autostop on reports");
                user.Press("alpha");
                user.PressUntil("D1", m => m.Text.Contains("Select markets"));
                user.Press("FUTURES");
                user.WaitForText("Markets: USDT-M");
                for (var step = 0; step < 7; step++)
                    user.Press("Next");
                user.WaitForText("Input maximum loss");
                user.Send("80");
                user.WaitForText("Maximum loss: -80");
                user.Press("Execute");
                user.WaitForText("Answer: TRUE");

                Listed("Remove autostop", b => b.Text.EndsWith("[USDT-M] [-80] [On report] [" + b.Data + "]"));
            });
        }

        [Fact]
        public void EditOnReportChangesItInTheList()
        {
            WithAutoStopsRestored(() =>
            {
                var autoStop = Seed(balance: false, isRunning: false);
                var user = _bot.User;
                OpenFromMenu("Edit autostop on reports");
                user.Press("alpha");
                user.PressUntil($"{autoStop.id}", m => m.Text.Contains($"[{autoStop.id}]"));
                user.WaitForText("Maximum loss: -100", "Select timeframe");
                user.Press("D7");
                user.WaitForText("Timeframe: D7", "Select markets");
                user.Press("SPOT");
                user.WaitForText("Markets: USDT-M,Spot");
                user.Press("Execute");
                user.WaitForText("Answer: TRUE");

                Listed("Remove autostop", b => b.Data == $"{autoStop.id}" && b.Text.Contains("[USDT-M|Spot] [-100] [On report]"));
                var settings = _bot.Alpha.State.Settings.AutoStopAlgorithmReportsFilters;
                Assert.Equal(AutoStopsTimeFrame.D7, JsonConvert.DeserializeObject<List<AutoStopAlgorithmData>>(settings)!.Single(x => x.id == autoStop.id).timeFrame);
            });
        }

        [Fact]
        public void EnableStartsTheChosenAutoStop()
        {
            WithAutoStopsRestored(() =>
            {
                var autoStop = Seed(balance: true, isRunning: false);
                var stopped = Seed(balance: false, isRunning: false);

                Run("Enable autostop", autoStop.id);

                Listed("Disable autostop", b => b.Data == $"{autoStop.id}");
                Assert.DoesNotContain(Listed("Enable autostop", b => b.Data == $"{stopped.id}"), b => b.Data == $"{autoStop.id}");
            });
        }

        [Fact]
        public void DisableStopsTheChosenAutoStop()
        {
            WithAutoStopsRestored(() =>
            {
                var autoStop = Seed(balance: false, isRunning: true);
                var running = Seed(balance: true, isRunning: true);

                Run("Disable autostop", autoStop.id);

                Listed("Enable autostop", b => b.Data == $"{autoStop.id}");
                Assert.DoesNotContain(Listed("Disable autostop", b => b.Data == $"{running.id}"), b => b.Data == $"{autoStop.id}");
            });
        }

        [Fact]
        public void RemoveDropsTheChosenAutoStop()
        {
            WithAutoStopsRestored(() =>
            {
                var removed = Seed(balance: true, isRunning: true);
                var kept = Seed(balance: false, isRunning: true);

                Run("Remove autostop", removed.id);

                Assert.DoesNotContain(Listed("Remove autostop", b => b.Data == $"{kept.id}"), b => b.Data == $"{removed.id}");
            });
        }

        private void OpenFromMenu(string button)
        {
            var user = _bot.User;
            user.Send("/start");
            user.WaitForText("Menu");
            user.Press("Autostops");
            user.Press(button);
            user.WaitForText("Select profile");
        }

        // The auto-stops that an enable, disable or remove on alpha offers, once one that is shown is among them
        private List<(string Text, string Data)> Listed(string button, Func<(string Text, string Data), bool> shown)
        {
            var user = _bot.User;
            OpenFromMenu(button);
            user.Press("alpha");
            var message = ChatUser.WaitFor(() => user.LastBotMessage() is { } m && m.Buttons.SelectMany(row => row).Any(shown) ? m : null, $"the auto-stop in '{button}'");
            return message.Buttons.SelectMany(row => row).Where(b => long.TryParse(b.Data, out _)).ToList();
        }

        private void Run(string button, long id)
        {
            var user = _bot.User;
            OpenFromMenu(button);
            user.Press("alpha");
            user.PressUntil($"{id}", m => m.Text.Contains($"[{id}]"));
            user.Press("Execute");
            user.WaitForText("Answer: TRUE");
        }

        // An auto-stop in alpha's profile settings: on balance (USDT-M, USDT) or on report (USDT-M, 1 hour), max loss 100
        private AutoStopAlgorithmData Seed(bool balance, bool isRunning)
        {
            var settings = _bot.Alpha.State.Settings;
            lock (_bot.Alpha.State)
            {
                var autoStop = new AutoStopAlgorithmData { id = _bot.Alpha.State.NextId(), minMargin = -100, isRunning = isRunning, marketType = MarketType.FUTURES };
                if (balance)
                {
                    autoStop.asset = "USDT";
                    var list = JsonConvert.DeserializeObject<List<AutoStopAlgorithmData>>(settings.AutoStopAlgorithmBalanceFilters)!;
                    list.Add(autoStop);
                    settings.AutoStopAlgorithmBalanceFilters = JsonConvert.SerializeObject(list);
                }
                else
                {
                    autoStop.marketTypes.Add(MarketType.FUTURES);
                    var list = JsonConvert.DeserializeObject<List<AutoStopAlgorithmData>>(settings.AutoStopAlgorithmReportsFilters)!;
                    list.Add(autoStop);
                    settings.AutoStopAlgorithmReportsFilters = JsonConvert.SerializeObject(list);
                }
                return autoStop;
            }
        }

        private void WithAutoStopsRestored(Action test)
        {
            var settings = _bot.Alpha.State.Settings;
            string balance, reports;
            lock (_bot.Alpha.State)
                (balance, reports) = (settings.AutoStopAlgorithmBalanceFilters, settings.AutoStopAlgorithmReportsFilters);
            try
            {
                test();
            }
            finally
            {
                lock (_bot.Alpha.State)
                    (settings.AutoStopAlgorithmBalanceFilters, settings.AutoStopAlgorithmReportsFilters) = (balance, reports);
            }
        }
    }
}
