using LandeRo.Types;
using Xunit;

namespace TorviNex.Tests.Bot
{
    [Collection("Bot")]
    public class SettingsTests
    {
        private const long ChatId = 43;

        private readonly BotFixture _bot;

        public SettingsTests(BotFixture bot) => _bot = bot;

        [Fact]
        public void SettingsTakeEffectAtOnceAndAreThereAfterARestart()
        {
            // A bot of its own (its own token and chat) on its own data dir, so the shared bot keeps its settings.
            var dataDir = Directory.CreateTempSubdirectory("torvinex-settings-").FullName;
            var conf = Path.Combine(dataDir, "bot.conf");
            BotFixture.WriteConfig(dataDir, _bot.TelegramUrl, ChatId);
            new global::LandeRo.Managers.ProfileManager(dataDir + "/")
                .UpdateOrSaveProfile(BotFixture.Profile("alpha", ExchangeType.BINANCE, "secret-a", _bot.Alpha.Port), string.Empty);
            var user = new ChatUser(_bot.TelegramUrl, ChatId);
            var bot = _bot.StartBot(dataDir, signals: false);
            try
            {
                user.Send("/start");
                user.WaitForText("Menu");
                user.Press("Telegram settings");
                user.Press("Telegram layout");
                user.WaitForText("Edit cofiguration", "Select language");

                user.Press("Русский");
                user.WaitForText("Изменить настройки", "Язык: RU", "Введите максимальное количество активных команд");
                user.Send("4");
                user.WaitForText("Максимальное количество активных команд: 4", "Введите количество колонок кнопок");
                user.Send("1");
                user.WaitForText("Количество колонок кнопок: 1", "Присылать уведомления об отключении ядра?");
                user.Press("Да");
                var delays = user.WaitForText("Выберите задержку уведомлений");
                var delay = delays.Buttons.SelectMany(row => row).First(b => b.Text == "60s").Data;
                user.Press("60s");
                user.WaitForText("Количество попыток для подключения: 3 ˂");
                user.Send("4");
                user.WaitForText("Количество попыток для подключения: 4", "Выполнить запрос?");
                // Back to the connection notice and off: the delay and attempts are kept but no longer asked.
                user.Press("< Назад");
                user.Press("< Назад");
                user.Press("< Назад");
                user.WaitForText("Присылать уведомления об отключении ядра?");
                user.Press("Нет");
                user.WaitForText("Присылать уведомления о отключении ядра: ВЫКЛ", "Выполнить запрос?");

                user.Send("/getreports");
                var reports = user.WaitForText("Отчёты", "Выберите профиль");
                Assert.Equal(new[] { "☑️ alpha" }, reports.Buttons[0].Select(b => b.Text));

                bot.Dispose();
                bot = _bot.StartBot(dataDir, signals: false);
                user.Send("/changelanguage");
                user.WaitForText("Язык: RU", "Максимальное количество активных команд: 4", "Количество колонок кнопок: 1",
                    "Присылать уведомления о отключении ядра: ВЫКЛ");
                var saved = File.ReadAllLines(conf);
                Assert.Contains($"time_notification_delay:{delay}", saved);
                Assert.Contains("coun_attempts-connect:4", saved);
            }
            finally
            {
                bot.Dispose();
                Directory.Delete(dataDir, true);
            }
        }
    }
}
