using System.Text.RegularExpressions;
using LandeRo.Network;
using Xunit;

namespace TorviNex.Tests.Bot
{
    [Collection("Bot")]
    public class AlgorithmTests
    {
        private readonly BotFixture _bot;

        public AlgorithmTests(BotFixture bot) => _bot = bot;

        private List<AlgorithmData> Algorithms => _bot.Alpha.State.Algorithms.algorithms;

        [Fact]
        public void StartAllStartsEveryAlgorithmOfTheProfile()
        {
            WithAlgorithmsRestored(() =>
            {
                SetRunning(_ => false);

                RunOnAlpha("/startallalgorithm", "Start all");

                Assert.Empty(ManagementChoices("START_ALGORITHM"));
                Assert.Equal(Algorithms.Count, ManagementChoices("STOP_ALGORITHM").Count);
            });
        }

        [Fact]
        public void StopAllStopsEveryAlgorithmOfTheProfile()
        {
            WithAlgorithmsRestored(() =>
            {
                SetRunning(_ => true);

                RunOnAlpha("/stopallalgorithm", "Stop all");

                Assert.Empty(ManagementChoices("STOP_ALGORITHM"));
                Assert.Equal(Algorithms.Count, ManagementChoices("START_ALGORITHM").Count);
            });
        }

        [Fact]
        public void ManagementStopsTheChosenAlgorithm()
        {
            WithAlgorithmsRestored(() =>
            {
                SetRunning(_ => true);
                var user = _bot.User;

                Assert.Contains("BTC average id:[1]", ManagementChoices("STOP_ALGORITHM"));
                user.Press("1");
                ChatUser.WaitFor(() => user.LastBotMessage().Buttons.SelectMany(row => row).Any(b => b.Text.StartsWith("✅ BTC average")) ? "" : null, "BTC average chosen");
                user.Press("Execute");
                user.WaitForText("BTC average", "Success");

                Assert.DoesNotContain("BTC average id:[1]", ManagementChoices("STOP_ALGORITHM"));
                Assert.Contains("BTC average id:[1]", ManagementChoices("START_ALGORITHM"));
            });
        }

        [Fact]
        public void EditSavesTheChangedParameter()
        {
            WithAlgorithmsRestored(() =>
            {
                SetRunning(x => x.id != 2);
                var user = _bot.User;

                OpenEdit("ETH shot id:[2]", "Distance: 2%");
                user.Press("ALGORITHM_PARAMETERS");
                user.Press("distance");
                user.WaitForText("Input distance");
                user.Send("2.75");
                user.WaitForText("Distance: 2.75%");
                user.Press("Execute");
                user.WaitForText("alpha", "Success");

                OpenEdit("ETH shot id:[2]", "Distance: 2.75%", "Symbol: ETHUSDT");
            });
        }

        // Stop all / start all on alpha, waiting for its answer
        private void RunOnAlpha(string command, string title)
        {
            var user = _bot.User;
            user.Send(command);
            user.WaitForText(title, "Select profile");
            user.Press("alpha");
            user.WaitForText("Profile: alpha");
            user.Press("Next");
            user.WaitForText("Execute request?");
            user.Press("Execute");
            user.WaitForText("alpha", "Success");
        }

        // The algorithms that algorithm management offers for the action on alpha (the button texts)
        private List<string> ManagementChoices(string action)
        {
            var user = _bot.User;
            user.Send("/algorithmmanagement");
            user.WaitForText("Algorithm management", "Select profile");
            user.Press("alpha");
            user.WaitForText("Select action");
            var message = user.PressUntil(action, m => Regex.IsMatch(m.Text, "^(Select algorithm|No available algorithms)$", RegexOptions.Multiline));
            return message.Buttons.SelectMany(row => row).Where(b => b.Text.Contains("id:[")).Select(b => b.Text.Substring(b.Text.IndexOf(' ') + 1)).ToList();
        }

        // Edit algorithm on alpha from the menu, the algorithm chosen by its button
        private void OpenEdit(string algorithm, params string[] texts)
        {
            var user = _bot.User;
            user.Send("/start");
            user.WaitForText("Menu");
            user.Press("Algorithm");
            user.Press("Edit algorithm");
            user.WaitForText("Edit algorithm", "Select profile");
            user.Press("alpha");
            user.PressUntil(algorithm, m => texts.All(m.Text.Contains));
        }

        private void SetRunning(Func<AlgorithmData, bool> isRunning)
        {
            lock (_bot.Alpha.State)
                Algorithms.ForEach(x => x.isRunning = isRunning(x));
        }

        private void WithAlgorithmsRestored(Action test)
        {
            List<AlgorithmData> saved;
            lock (_bot.Alpha.State)
                saved = Algorithms.Select(x => new AlgorithmData(x)).ToList();
            try
            {
                test();
            }
            finally
            {
                lock (_bot.Alpha.State)
                {
                    Algorithms.Clear();
                    Algorithms.AddRange(saved);
                }
            }
        }
    }
}
