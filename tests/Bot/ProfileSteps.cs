using Core;
using LandeRo.Types;

namespace TorviNex.Tests.Bot
{
    /// <summary>
    /// The user's steps with profiles and the Core menu, from /start, for tests that need a profile of their own
    /// (a Core stand-in of the test's own on a port of its own).
    /// </summary>
    public static class ProfileSteps
    {
        public const string Token = "secret-t";

        public static string NewName(string prefix) => prefix + Guid.NewGuid().ToString("N")[..6];

        public static CoreServer StartCore(string name)
        {
            var core = new CoreServer(name, 0, ExchangeType.BINANCE, Token);
            core.Start();
            return core;
        }

        /// <summary>The profile as the bot saved it (what it reads when it starts), or null.</summary>
        public static global::LandeRo.ProfileRecord Saved(BotFixture bot, string name)
            => new global::LandeRo.Managers.ProfileManager(bot.DataDir + "/").GetProfiles().FirstOrDefault(p => p.Name == name);

        /// <summary>Opens the main menu with /start and returns its message id.</summary>
        public static int Start(ChatUser user)
        {
            user.Send("/start");
            var sent = ChatUser.WaitFor(() => user.Messages().LastOrDefault(m => m.From == "user" && m.Text == "/start"), "/start");
            return ChatUser.WaitFor(() => user.Messages().FirstOrDefault(m => m.From == "bot" && m.Id > sent.Id && m.Text.Contains("Menu")), "the main menu").Id;
        }

        /// <summary>Waits until the message <paramref name="id"/> shows every one of <paramref name="texts"/>.</summary>
        public static ChatUser.Message WaitForMessage(ChatUser user, int id, params string[] texts)
            => ChatUser.WaitFor(() => user.Messages().FirstOrDefault(m => m.Id == id && texts.All(t => m.Text.Contains(t, StringComparison.OrdinalIgnoreCase))),
                                $"message {id} with {string.Join(", ", texts)}", 30);

        /// <summary>Presses a profile's check box on the message <paramref name="id"/> and waits until it is checked.</summary>
        public static void Select(ChatUser user, int id, string profile)
        {
            user.Press(id, "☑️ " + profile);
            ChatUser.WaitFor(() => user.Messages().FirstOrDefault(m => m.Id == id && m.Buttons.SelectMany(row => row).Any(b => b.Text == "✅ " + profile)), $"{profile} selected");
        }

        /// <summary>Profile → Add: name, token, address, port, exchange, Execute; returns the message id.</summary>
        public static int AddProfile(ChatUser user, string name, string token, int port, string exchange = "BINANCE")
        {
            var id = Start(user);
            user.Press(id, "Profile");
            user.Press(id, "Add");
            WaitForMessage(user, id, "Add profile");
            foreach (var (input, shown) in new[] { (name, $"Profile Name: {name}"), (token, $"Client token: {token}"), ("127.0.0.1", "Address: 127.0.0.1"), (port.ToString(), $"Port: {port}"), (exchange, "Execute request?") })
            {
                user.Send(input);
                WaitForMessage(user, id, shown);
            }
            user.Press(id, "Execute");
            return id;
        }

        public static void AddProfile(ChatUser user, string name, CoreServer core)
            => WaitForMessage(user, AddProfile(user, name, Token, core.Port), "Success added");

        /// <summary>Profile → Remove: the profile, Execute.</summary>
        public static void RemoveProfile(ChatUser user, string name)
        {
            var id = Start(user);
            user.Press(id, "Profile");
            user.Press(id, "Remove");
            WaitForMessage(user, id, "Remove profile");
            Select(user, id, name);
            user.Press(id, "Execute");
            ChatUser.WaitFor(() => user.CallbackAnswer() is { } answer && answer.Contains(name) ? answer : null, $"{name} removed");
        }

        /// <summary>Profile → Selected: the profile, Execute.</summary>
        public static void SetDefaultProfiles(ChatUser user, string name)
        {
            var id = Start(user);
            user.Press(id, "Profile");
            user.Press(id, "Selected");
            Select(user, id, name);
            user.Press(id, "Execute");
            ChatUser.WaitFor(() => user.CallbackAnswer() == "Success" ? "" : null, "the defaults saved");
        }

        /// <summary>Opens the Core menu's <paramref name="button"/>, selects the profiles and executes; returns the message id.</summary>
        public static int RunOnProfiles(ChatUser user, string button, params string[] profiles)
        {
            var id = Start(user);
            user.Press(id, "Core");
            user.Press(id, button);
            foreach (var profile in profiles)
                Select(user, id, profile);
            user.Press(id, "Execute");
            return id;
        }

        /// <summary>Sends a command's key as a text, selects the profiles and executes; returns the command's message id.</summary>
        public static int TypeOnProfiles(ChatUser user, string command, params string[] profiles)
        {
            user.Send(command);
            var sent = ChatUser.WaitFor(() => user.Messages().LastOrDefault(m => m.From == "user" && m.Text == command), command);
            var id = ChatUser.WaitFor(() => user.Messages().FirstOrDefault(m => m.From == "bot" && m.Id > sent.Id && m.Text.Contains("Select profile")), "the command " + command).Id;
            foreach (var profile in profiles)
                Select(user, id, profile);
            user.Press(id, "Execute");
            return id;
        }

        /// <summary>Core → Status for the profiles; returns the status message once every profile's status is there.</summary>
        public static ChatUser.Message Status(ChatUser user, params string[] profiles)
        {
            var id = RunOnProfiles(user, "Status", profiles);
            return ChatUser.WaitFor(() => user.Messages().FirstOrDefault(m => m.Id == id && m.Text.Split("Operating system").Length == profiles.Length + 1), "the status of " + string.Join(", ", profiles), 30);
        }
    }
}
