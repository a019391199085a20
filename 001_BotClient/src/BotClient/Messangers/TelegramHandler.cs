using TorviNex.Commands;
using TorviNex.Commands.Managers;
using TorviNex.Commands.Messages;
using TorviNex.Types;
using TorviNex.Types.Enums;
using TorviNex.Utils;
using LandeRo;
using Telegram.Bot;
using Telegram.Bot.Polling;
using Telegram.Bot.Types;
using Telegram.Bot.Types.Enums;
using Telegram.Bot.Types.ReplyMarkups;

namespace TorviNex.Messangers;

/// <summary>
/// Serves the configured chat through the Telegram Bot API: routes texts and button presses to the commands and shows their messages.
/// </summary>
public sealed class TelegramHandler : Manager, IMessangerHandler
{
    private readonly TelegramBotClient _client;
    private string _answeredCallbackID = string.Empty;

    public TelegramHandler(BotController botController) : base(botController)
    {
        var baseUrl = string.IsNullOrEmpty(FileConfig.BotApiUrl) ? null : FileConfig.BotApiUrl;
        _client = new TelegramBotClient(new TelegramBotClientOptions(FileConfig.TelegramToken, baseUrl));
        _client.StartReceiving(OnUpdate, OnError, new ReceiverOptions { AllowedUpdates = new[] { UpdateType.Message, UpdateType.CallbackQuery } });
        SetCommand();
    }

    private Task OnUpdate(ITelegramBotClient client, Update update, CancellationToken cancellationToken)
    {
        try
        {
            if (update.Message is { Text: { } text } message && message.Chat.Id == FileConfig.ChatID)
                OnText(text.Trim());
            else if (update.CallbackQuery is { Data: { } data, Message: { } callbackMessage } query && callbackMessage.Chat.Id == FileConfig.ChatID)
                OnButton(query.Id, callbackMessage.MessageId, data);
        }
        catch (Exception ex)
        {
            MTLogger.Error(ex, "Telegram update failed");
        }

        return Task.CompletedTask;
    }

    private Task OnError(ITelegramBotClient client, Exception exception, HandleErrorSource source, CancellationToken cancellationToken)
    {
        MTLogger.Error(exception, $"Telegram {source}");
        return Task.CompletedTask;
    }

    private void OnText(string text)
    {
        if (CommandParserManager.TryParseCommand(text, out Command command, out _) || CommandsManager.TryGetCommand(text, out command))
        {
            var message = command.Handle(text);
            if (message != null)
                LastMessageId = Send(message);
            CurrentCommand = command;
        }
        else if (CommandsManager.TryHandleCommand(text, CurrentCommand, out var message))
        {
            EditMessage(LastMessageId, message);
        }
    }

    private void OnButton(string callbackID, int messageId, string data)
    {
        LastCallBackID = callbackID;
        LastMessageId = messageId;

        if (Enum.IsDefined(typeof(MessageBooksManager.PageEvent), data))
        {
            var page = MessageBooksManager.GetPageOrCreateBook(messageId, Enum.Parse<MessageBooksManager.PageEvent>(data), null);
            if (page != null)
                Edit(messageId, page);
        }
        else if (data == CommandType.REMOVE.Description())
        {
            ProfileManager.StopNotification();
            CommandsManager.ClearNotifications();
            CommandsManager.RemoveCommand(messageId);
            RemoveMessage(messageId);
        }
        else if (OpensCommand(data) && CommandsManager.TryGetCommand(data, out Command command))
        {
            CurrentCommand = command;
            var message = command.Handle(data);
            if (message != null)
                EditMessage(messageId, message);
        }
        else if (CommandsManager.TryHandleCommand(data, CurrentCommand, out var message))
        {
            EditMessage(messageId, message);
        }

    }

    /// <summary>
    /// Menu buttons open commands; inside a command its own buttons answer it, but for the menu, help and add-profile buttons.
    /// </summary>
    private bool OpensCommand(string data)
        => CurrentCommand is CommandMenu || Enum.TryParse(data, out CommandType commandType) && commandType is CommandType.START or CommandType.HELP or CommandType.ADD_PROFILE;

    public void SendCommand(MessageData messageData)
    {
        LastMessageId = Send(messageData);
    }

    public void SendNotification(MessageData messageData)
    {
        CommandsManager.AddNotification(Send(messageData));
    }

    public void EditMessage(int messageId, MessageData messageData)
        => EditMessage(messageId, messageData, default);

    public void EditMessage(int messageId, MessageData messageData, CancellationToken cancellationToken)
    {
        MessageBooksManager.Update(messageId, messageData);
        Edit(messageId, MessageBooksManager.GetPageOrCreateBook(messageId, MessageBooksManager.PageEvent.CURRENT_PAGE, messageData), cancellationToken);
    }

    public void RemoveMessage(int messageId)
    {
        MessageBooksManager.RemoveMessageBook(messageId);
        Call(() => _client.DeleteMessage(FileConfig.ChatID, messageId));
    }

    public void SendCallback(string callbackId, string text)
    {
        if (string.IsNullOrEmpty(callbackId) || _answeredCallbackID == callbackId)
            return;

        _answeredCallbackID = callbackId;
        Call(() => _client.AnswerCallbackQuery(callbackId, text));
    }

    public void SetCommand()
    {
        var commands = ChatMessages.GroupCommands.Values.SelectMany(group => group)
            .Select(command => new BotCommand { Command = command.Key.TrimStart('/'), Description = command.Value });
        Call(() => _client.SetMyCommands(commands));
    }

    private int Send(MessageData messageData)
    {
        var page = MessageBooksManager.GetTempPage(messageData);
        var message = Call(() => _client.SendMessage(FileConfig.ChatID, page.BaseText, ParseMode.Html, replyMarkup: Keyboard(page.Buttons)));
        if (message == null)
            return 0;

        MessageBooksManager.Add(message.MessageId, messageData);
        return message.MessageId;
    }

    private void Edit(int messageId, MessageData page, CancellationToken cancellationToken = default)
    {
        Call(() => _client.EditMessageText(FileConfig.ChatID, messageId, page.BaseText, ParseMode.Html, replyMarkup: Keyboard(page.Buttons), cancellationToken: cancellationToken));
    }

    private static InlineKeyboardMarkup Keyboard(ButtonsData buttons)
    {
        var rows = (buttons?.AdvancedButtons ?? new()).Concat(buttons?.BaseButtons ?? new())
            .Select(row => row.Select(button => button.Action switch
            {
                Button.ActionType.URL => InlineKeyboardButton.WithUrl(button.Text, button.Data),
                Button.ActionType.WEB_APP => InlineKeyboardButton.WithWebApp(button.Text, new WebAppInfo(button.Data)),
                _ => InlineKeyboardButton.WithCallbackData(button.Text, button.Data)
            }).ToArray())
            .Where(row => row.Length > 0)
            .ToArray();

        return rows.Length == 0 ? null : new InlineKeyboardMarkup(rows);
    }

    private static T Call<T>(Func<Task<T>> request)
    {
        try
        {
            return request().GetAwaiter().GetResult();
        }
        catch (Exception ex)
        {
            MTLogger.Error(ex, "Telegram request failed");
            return default;
        }
    }

    private static void Call(Func<Task> request)
    {
        try
        {
            request().GetAwaiter().GetResult();
        }
        catch (Exception ex)
        {
            MTLogger.Error(ex, "Telegram request failed");
        }
    }
}
