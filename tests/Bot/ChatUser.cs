using System.Diagnostics;
using System.Net.Http.Json;
using System.Text.Json.Nodes;

namespace TorviNex.Tests.Bot
{
    /// <summary>
    /// The chat's user on the Telegram stand-in: sends texts, presses buttons and reads the chat as the user sees it.
    /// </summary>
    public sealed class ChatUser
    {
        public record Message(int Id, string From, string Text, List<List<(string Text, string Data)>> Buttons);

        private readonly HttpClient _http;
        private readonly long _chatId;

        public ChatUser(string telegramUrl, long chatId)
        {
            _http = new HttpClient { BaseAddress = new Uri(telegramUrl) };
            _chatId = chatId;
        }

        public void Send(string text)
        {
            _http.PostAsJsonAsync($"/user/{_chatId}/send", new { text }).Result.EnsureSuccessStatusCode();
        }

        /// <summary>Presses the newest button whose text or data is <paramref name="label"/> (ignoring case).</summary>
        public void Press(string label)
        {
            var message = WaitFor(() => Messages().LastOrDefault(m => m.Buttons.SelectMany(row => row).Any(b => Is(b, label))), $"a button '{label}'");
            var button = message.Buttons.SelectMany(row => row).First(b => Is(b, label));
            _http.PostAsJsonAsync($"/user/{_chatId}/press", new { message_id = message.Id, callback_data = button.Data }).Result.EnsureSuccessStatusCode();
        }

        /// <summary>Presses the button whose text is <paramref name="text"/> (ignoring case) on message <paramref name="messageId"/>, once it shows it.</summary>
        public void Press(int messageId, string text)
        {
            var message = WaitFor(() => Messages().FirstOrDefault(m => m.Id == messageId && m.Buttons.SelectMany(row => row).Any(b => string.Equals(b.Text, text, StringComparison.OrdinalIgnoreCase))), $"a button '{text}' on message {messageId}");
            var button = message.Buttons.SelectMany(row => row).First(b => string.Equals(b.Text, text, StringComparison.OrdinalIgnoreCase));
            _http.PostAsJsonAsync($"/user/{_chatId}/press", new { message_id = messageId, callback_data = button.Data }).Result.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Presses <paramref name="label"/> on the newest bot message until that message is <paramref name="shown"/>; returns it.
        /// While a command loads its data it drops presses and edits its message, so a press is repeated after a while.
        /// </summary>
        public Message PressUntil(string label, Func<Message, bool> shown)
        {
            var sincePress = new Stopwatch();
            return WaitFor(() =>
            {
                var message = LastBotMessage();
                if (message != null && shown(message))
                    return message;
                var button = message?.Buttons.SelectMany(row => row).FirstOrDefault(b => Is(b, label));
                if (button?.Data != null && (!sincePress.IsRunning || sincePress.Elapsed.TotalSeconds > 3)
                    && _http.PostAsJsonAsync($"/user/{_chatId}/press", new { message_id = message.Id, callback_data = button.Value.Data }).Result.IsSuccessStatusCode)
                    sincePress.Restart();
                return null;
            }, $"the answer to '{label}'", 30);
        }

        public List<Message> Messages()
        {
            var chat = JsonNode.Parse(_http.GetStringAsync($"/user/{_chatId}/chat").Result)!;
            return chat["messages"]!.AsArray().Select(m => new Message(
                (int)m!["id"]!, (string)m["from"]!, (string)m["text"] ?? "",
                m["buttons"]!.AsArray().Select(row => row!.AsArray().Select(b => ((string)b!["text"]!, (string)b["callback_data"] ?? (string)b["url"])).ToList()).ToList())).ToList();
        }

        public string CallbackAnswer()
        {
            var chat = JsonNode.Parse(_http.GetStringAsync($"/user/{_chatId}/chat").Result)!;
            return (string)chat["callback_answer"]?["text"];
        }

        public Message LastBotMessage() => Messages().LastOrDefault(m => m.From == "bot");

        /// <summary>Waits until the newest bot message contains every one of <paramref name="texts"/>; returns it.</summary>
        public Message WaitForText(params string[] texts)
            => WaitFor(() => LastBotMessage() is { } m && texts.All(t => m.Text.Contains(t, StringComparison.OrdinalIgnoreCase)) ? m : null, string.Join(", ", texts));

        public static T WaitFor<T>(Func<T> probe, string what, int seconds = 20) where T : class
        {
            var watch = Stopwatch.StartNew();
            while (watch.Elapsed.TotalSeconds < seconds)
            {
                if (probe() is { } found)
                    return found;
                Thread.Sleep(100);
            }
            throw new TimeoutException($"No {what} after {seconds} s");
        }

        private static bool Is((string Text, string Data) button, string label)
            => string.Equals(button.Text, label, StringComparison.OrdinalIgnoreCase) || string.Equals(button.Data, label, StringComparison.OrdinalIgnoreCase);
    }
}
