// Stand-in for the Telegram Bot API server: the in-memory state shared by the Bot API and the user side.
using System.Text.Json;
using System.Text.Json.Nodes;
using Telegram.Bot;
using Telegram.Bot.Requests;
using Telegram.Bot.Types;
using Telegram.Bot.Types.Enums;
using Telegram.Bot.Types.ReplyMarkups;

namespace TelegramServer;

public sealed class BotState
{
    private readonly object sync = new();
    private readonly List<Update> updates = new();
    private readonly Dictionary<string, int> nextUpdateIds = new();
    private readonly Dictionary<long, BotChat> chats = new();
    private readonly Dictionary<string, long> openQueries = new();
    private int lastUpdateId;
    private int lastQueryId;
    private TaskCompletionSource updateAdded = new(TaskCreationOptions.RunContinuationsAsynchronously);

    public Message UserSends(long chatId, string text)
    {
        lock (sync)
        {
            var chat = GetChat(chatId);
            MessageEntity[] entities = null;
            if (text.StartsWith('/'))
            {
                int length = text.IndexOfAny([' ', '\n']);
                entities = [new MessageEntity { Type = MessageEntityType.BotCommand, Offset = 0, Length = length < 0 ? text.Length : length }];
            }
            var message = NewMessage(chat, chat.User, text, entities, null);
            AddUpdate(new Update { Message = message });
            return message;
        }
    }

    public string UserPresses(long chatId, int messageId, string callbackData)
    {
        lock (sync)
        {
            if (!chats.TryGetValue(chatId, out var chat))
                return null;
            var message = chat.Find(messageId);
            if (message?.ReplyMarkup == null || !message.ReplyMarkup.InlineKeyboard.SelectMany(row => row).Any(b => b.CallbackData == callbackData))
                return null;
            string id = (++lastQueryId).ToString();
            openQueries[id] = chatId;
            chat.LastAnswer = null;
            AddUpdate(new Update
            {
                CallbackQuery = new CallbackQuery { Id = id, From = chat.User, Message = message, ChatInstance = chatId.ToString(), Data = callbackData }
            });
            return id;
        }
    }

    public JsonObject ChatView(long chatId)
    {
        lock (sync)
        {
            var messages = new JsonArray();
            chats.TryGetValue(chatId, out var chat);
            foreach (var message in chat?.Messages ?? [])
            {
                var rows = new JsonArray();
                foreach (var row in message.ReplyMarkup?.InlineKeyboard ?? [])
                {
                    var buttons = new JsonArray();
                    foreach (var button in row)
                    {
                        var item = new JsonObject { ["text"] = button.Text };
                        if (button.CallbackData != null)
                            item["callback_data"] = button.CallbackData;
                        if (button.Url != null)
                            item["url"] = button.Url;
                        buttons.Add(item);
                    }
                    rows.Add(buttons);
                }
                messages.Add(new JsonObject
                {
                    ["id"] = message.Id,
                    ["from"] = message.From.IsBot ? "bot" : "user",
                    ["text"] = message.Text,
                    ["buttons"] = rows
                });
            }
            var answer = chat?.LastAnswer;
            return new JsonObject
            {
                ["messages"] = messages,
                ["callback_answer"] = answer == null ? null : new JsonObject { ["text"] = answer.Text, ["show_alert"] = answer.ShowAlert }
            };
        }
    }

    // Each bot (token) confirms the updates it has seen for itself, so bots on other chats don't take each other's updates.
    public async Task<Update[]> GetUpdates(string token, int offset, int limit, int timeout, CancellationToken cancellationToken)
    {
        var deadline = DateTime.UtcNow.AddSeconds(timeout);
        while (true)
        {
            Task added;
            lock (sync)
            {
                nextUpdateIds.TryGetValue(token, out int next);
                if (offset > 0)
                    next = Math.Max(next, offset);
                else if (offset < 0 && updates.Count > -offset)
                    next = Math.Max(next, updates[updates.Count + offset].Id);
                nextUpdateIds[token] = next;
                var pending = updates.Where(u => u.Id >= next).Take(limit).ToArray();
                if (pending.Length > 0)
                    return pending;
                added = updateAdded.Task;
            }
            var left = deadline - DateTime.UtcNow;
            if (left <= TimeSpan.Zero)
                return [];
            try
            {
                await added.WaitAsync(left, cancellationToken);
            }
            catch (TimeoutException)
            {
                return [];
            }
        }
    }

    public Message SendMessage(User bot, long chatId, string text, MessageEntity[] entities, InlineKeyboardMarkup keyboard)
    {
        lock (sync)
        {
            var chat = GetChat(chatId);
            return NewMessage(chat, bot, text, entities, keyboard);
        }
    }

    public Message EditMessage(long chatId, int messageId, string text, MessageEntity[] entities, InlineKeyboardMarkup keyboard)
    {
        lock (sync)
        {
            var chat = chats.GetValueOrDefault(chatId);
            var message = chat?.Find(messageId) ?? throw BotApiException.BadRequest("message to edit not found");
            if (!message.From.IsBot)
                throw BotApiException.BadRequest("message can't be edited");
            var edited = new Message
            {
                Id = message.Id,
                From = message.From,
                Chat = message.Chat,
                Date = message.Date,
                EditDate = Now(),
                Text = text,
                Entities = entities,
                ReplyMarkup = keyboard
            };
            if (Content(edited) == Content(message))
                throw BotApiException.BadRequest("message is not modified: specified new message content and reply markup are exactly the same as a current content and reply markup of the message");
            chat.Messages[chat.Messages.IndexOf(message)] = edited;
            return edited;
        }
    }

    public void DeleteMessage(long chatId, int messageId)
    {
        lock (sync)
        {
            var chat = chats.GetValueOrDefault(chatId);
            var message = chat?.Find(messageId) ?? throw BotApiException.BadRequest("message to delete not found");
            chat.Messages.Remove(message);
        }
    }

    public void AnswerCallbackQuery(AnswerCallbackQueryRequest answer)
    {
        lock (sync)
        {
            if (answer.CallbackQueryId == null || !openQueries.Remove(answer.CallbackQueryId, out long chatId))
                throw BotApiException.BadRequest("query is too old and response timeout expired or query ID is invalid");
            chats[chatId].LastAnswer = answer;
        }
    }

    private BotChat GetChat(long chatId)
    {
        if (!chats.TryGetValue(chatId, out var chat))
            chats[chatId] = chat = new BotChat(chatId);
        return chat;
    }

    private Message NewMessage(BotChat chat, User from, string text, MessageEntity[] entities, InlineKeyboardMarkup keyboard)
    {
        var message = new Message
        {
            Id = ++chat.LastMessageId,
            From = from,
            Chat = chat.Chat,
            Date = Now(),
            Text = text,
            Entities = entities,
            ReplyMarkup = keyboard
        };
        chat.Messages.Add(message);
        return message;
    }

    private void AddUpdate(Update update)
    {
        update.Id = ++lastUpdateId;
        updates.Add(update);
        var added = updateAdded;
        updateAdded = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        added.SetResult();
    }

    private static string Content(Message message) =>
        message.Text + JsonSerializer.Serialize(message.Entities, JsonBotAPI.Options) + JsonSerializer.Serialize(message.ReplyMarkup, JsonBotAPI.Options);

    private static DateTime Now()
    {
        var now = DateTime.UtcNow;
        return now.AddTicks(-(now.Ticks % TimeSpan.TicksPerSecond));
    }
}
