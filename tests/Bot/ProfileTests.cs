using System.Text;
using LandeRo.Types;
using Xunit;

namespace TorviNex.Tests.Bot
{
    [Collection("Bot")]
    public class ProfileTests
    {
        private readonly BotFixture _bot;

        public ProfileTests(BotFixture bot) => _bot = bot;

        private global::LandeRo.ProfileRecord Saved(string name) => ProfileSteps.Saved(_bot, name);

        private string SavedDefaultProfiles()
            => global::LandeRo.Managers.ProfileManager.LoadKVData(Path.Combine(_bot.DataDir, "bot.conf")).GetValueOrDefault("default_profiles");

        [Fact]
        public void AddProfileConnectsToTheCoreBeforeSavingIt()
        {
            var user = _bot.User;
            var name = ProfileSteps.NewName("add");
            var core = ProfileSteps.StartCore(name);
            try
            {
                var unreachable = ProfileSteps.AddProfile(user, name, ProfileSteps.Token, 99999);
                ProfileSteps.WaitForMessage(user, unreachable, "Answer: FAILED TO CONNECT");
                Assert.Null(Saved(name));

                var refused = ProfileSteps.AddProfile(user, name, "wrong-token", core.Port);
                ProfileSteps.WaitForMessage(user, refused, "Answer: FAILED TO CONNECT");
                ChatUser.WaitFor(() => user.CallbackAnswer() == "Failed to connect to the core" ? "" : null, "the refusal");
                Assert.Null(Saved(name));

                ProfileSteps.AddProfile(user, name, core);
                var saved = Saved(name);
                Assert.Equal(("127.0.0.1", core.Port, ExchangeType.BINANCE, ProfileSteps.Token),
                             (saved.clientConnect2Address, saved.clientConnect2Port, saved.clientExchange, Encoding.UTF8.GetString(Convert.FromBase64String(saved.clientToken))));
                Assert.Contains(name, ProfileSteps.Status(user, name).Text);
            }
            finally
            {
                if (Saved(name) != null)
                    ProfileSteps.RemoveProfile(user, name);
                core.Stop();
            }
        }

        [Fact]
        public void EditProfileRenamesItAndPointsItAtAnotherCore()
        {
            var user = _bot.User;
            var name = ProfileSteps.NewName("edit");
            var renamed = ProfileSteps.NewName("edited");
            var core = ProfileSteps.StartCore(name);
            var other = ProfileSteps.StartCore(renamed);
            try
            {
                ProfileSteps.AddProfile(user, name, core);

                var id = ProfileSteps.Start(user);
                user.Press(id, "Profile");
                user.Press(id, "Edit");
                user.Press(id, name);
                ProfileSteps.WaitForMessage(user, id, "Input profile name");
                user.Send(renamed);
                ProfileSteps.WaitForMessage(user, id, $"Profile Name: {renamed}");
                user.Press(id, "Next >");
                user.Press(id, "Next >");
                user.Press(id, "Next >");
                ProfileSteps.WaitForMessage(user, id, $"Port: {core.Port} ˂");
                user.Send(other.Port.ToString());
                ProfileSteps.WaitForMessage(user, id, "Execute request?", $"Port: {other.Port}");
                user.Press(id, "Execute");
                ProfileSteps.WaitForMessage(user, id, "Success changed");

                Assert.Null(Saved(name));
                Assert.Equal(other.Port, Saved(renamed).clientConnect2Port);
                Assert.Contains("License type: BINANCE", ProfileSteps.Status(user, renamed).Text);
            }
            finally
            {
                foreach (var profile in new[] { name, renamed }.Where(p => Saved(p) != null))
                    ProfileSteps.RemoveProfile(user, profile);
                core.Stop();
                other.Stop();
            }
        }

        [Fact]
        public void RemoveProfileDeletesItAndDropsItFromTheDefaults()
        {
            var user = _bot.User;
            var name = ProfileSteps.NewName("remove");
            var core = ProfileSteps.StartCore(name);
            try
            {
                ProfileSteps.AddProfile(user, name, core);
                ProfileSteps.SetDefaultProfiles(user, name);

                ProfileSteps.RemoveProfile(user, name);

                Assert.Null(Saved(name));
                Assert.Equal("", SavedDefaultProfiles());
                var id = ProfileSteps.Start(user);
                user.Press(id, "Profile");
                user.Press(id, "Remove");
                var list = ProfileSteps.WaitForMessage(user, id, "Select profile");
                Assert.DoesNotContain(list.Buttons.SelectMany(row => row), b => b.Data == name);
            }
            finally
            {
                if (Saved(name) != null)
                    ProfileSteps.RemoveProfile(user, name);
                core.Stop();
            }
        }

        [Fact]
        public void DefaultProfilesAreSavedAndPreselected()
        {
            var user = _bot.User;
            var name = ProfileSteps.NewName("default");
            var core = ProfileSteps.StartCore(name);
            try
            {
                ProfileSteps.AddProfile(user, name, core);
                ProfileSteps.SetDefaultProfiles(user, name);

                Assert.Equal(name, SavedDefaultProfiles());
                var id = ProfileSteps.Start(user);
                user.Press(id, "Core");
                user.Press(id, "Status");
                ProfileSteps.WaitForMessage(user, id, "Core status", $"Profile: {name}");
                ChatUser.WaitFor(() => user.Messages().FirstOrDefault(m => m.Id == id && m.Buttons.SelectMany(row => row).Any(b => b.Text == "✅ " + name)), $"{name} preselected");
            }
            finally
            {
                // Removing the profile also takes it out of the defaults, which the other tests expect empty.
                if (Saved(name) != null)
                    ProfileSteps.RemoveProfile(user, name);
                core.Stop();
            }
        }
    }
}
