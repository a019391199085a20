using Xunit;

namespace TorviNex.Tests.Bot
{
    [Collection("Bot")]
    public class NotificationTests
    {
        private readonly BotFixture _bot;

        public NotificationTests(BotFixture bot) => _bot = bot;

        [Fact]
        public void NotificationsPickedAreTheCoresProfileSettings()
        {
            var user = _bot.User;
            user.Send("/start");
            user.WaitForText("Menu");
            user.Press("Telegram settings");
            user.Press("Change notifications");
            var message = user.WaitForText("Notification", "Select profile");
            if (!message.Text.Contains("Profile: BETA"))
                user.Press("beta");
            user.WaitForText("Profile: BETA");
            user.Press("Next");
            user.WaitForText("Select notifications");

            // All start off: Order Fill and Listing on; Leverage (on in the Core) stays off.
            user.Press("Order Fill");
            user.WaitForText("Order Fill: ON");
            user.Press(">>");
            user.Press("Listing notification");
            user.WaitForText("Listing notification: ON", "Leverage notification: OFF");
            user.Press("Execute");
            user.WaitForText("beta", "Success: 1");

            var settings = _bot.Beta.State.Settings;
            Assert.True(settings.NotificationsSendOrderFilled);
            Assert.True(settings.NotificationsSendListingNotification);
            Assert.False(settings.NotificationsSendLeverageNotification);
            Assert.False(settings.NotificationsSendAlgorithmNotification);
        }

        [Fact]
        public void TelegramNotificationsOfACustomBotAreSetAndTurnedOffWithoutAskingForTheBot()
        {
            var user = _bot.User;
            user.Send("/start");
            user.WaitForText("Menu");
            user.Press("Telegram settings");
            user.Press("Telegram Enabled");
            var message = user.WaitForText("Telegram enabled", "Select profile");
            if (!message.Text.Contains("Profile: ALPHA"))
                user.Press("alpha");
            user.WaitForText("Profile: ALPHA");
            user.Press("Next");
            user.WaitForText("Enable notifications?");
            user.Press("Yes");
            user.WaitForText("Use custom bot?");
            user.Press("Yes");
            user.WaitForText("Input bot token");
            user.Send("123:ABC");
            user.WaitForText("Input chat id");
            user.Send("777");
            user.WaitForText("Execute request?");
            user.Press("Execute");
            user.WaitForText("alpha", "Success: 1");

            var settings = _bot.Alpha.State.Settings;
            Assert.True(settings.NotificationsTelegramIsEnabled);
            Assert.True(settings.NotificationsTelegramUseCustomBot);
            Assert.Equal("123:ABC", settings.NotificationsTelegramCustomBotToken);
            Assert.Equal("777", settings.NotificationsTelegramChatId);

            user.Press("Repeat");
            user.WaitForText("Enable notifications?");
            user.Press("No");
            user.WaitForText("Telegram enabled: OFF", "Execute request?");
            user.Press("Execute");
            ChatUser.WaitFor(() => settings.NotificationsTelegramIsEnabled ? null : "", "the Core's Telegram notifications off");
        }
    }
}
