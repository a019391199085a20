using System.Globalization;
using Xunit;

namespace TorviNex.Tests.Bot
{
    [Collection("Bot")]
    public class ReportsTests
    {
        private readonly BotFixture _bot;

        public ReportsTests(BotFixture bot) => _bot = bot;

        [Fact]
        public void ReportsOfTypedDatesListOnlyTheReportsClosedBetweenThem()
        {
            // The Core stand-in seeds reports closed 20, 10, 3 and 1 days ago; only the one of 10 days ago is in the range.
            var from = DateTime.Now.AddDays(-15);
            var to = DateTime.Now.AddDays(-5);
            var user = _bot.User;
            user.Send("/start");
            user.WaitForText("Menu");
            user.Press("Reports");
            var message = user.WaitForText("Reports", "Select profile");
            if (!message.Text.Contains("Profile: ALPHA"))
                user.Press("alpha");
            user.WaitForText("Profile: ALPHA");
            user.Press("Next");
            user.WaitForText("Input date");

            user.Send(from.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture));
            user.WaitForText($"From: [ {from.Year}/{from.Month}/{from.Day} ]");
            user.Send(to.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture));
            user.WaitForText($"To: [ {to.Year}/{to.Month}/{to.Day} ]", "Select markets");
            user.Press("Execute");

            var result = user.WaitForText("alpha:", "Orders: 1");
            Assert.Contains("Avg Order: 1304.00 USDT", result.Text);
            Assert.Contains("Total: 16.00 USDT", result.Text);
        }
    }
}
