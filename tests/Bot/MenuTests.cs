using Xunit;

namespace TorviNex.Tests.Bot
{
    [Collection("Bot")]
    public class MenuTests
    {
        private readonly BotFixture _bot;

        public MenuTests(BotFixture bot) => _bot = bot;

        [Fact]
        public void StartShowsTheMainMenuWhoseButtonsOpenTheirMenus()
        {
            var user = _bot.User;
            user.Send("/start");
            user.WaitForText("Menu");

            foreach (var (button, title) in new[] { ("Order", "Order"), ("Balance", "Balance"), ("Core", "Core"), ("Profile", "Profiles") })
            {
                user.Press(button);
                user.WaitForText(title);
                user.Press("Menu");
                ChatUser.WaitFor(() => user.LastBotMessage().Buttons.SelectMany(row => row).Any(b => b.Text == "Help") ? "" : null, "the main menu");
            }

            user.Press("Help");
            user.WaitForText("/addneworder", "/statuscore");
        }
    }
}
