// Stand-in for the Telegram Bot API server: answers /bot{token}/{method} in the Bot API's JSON shapes.
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Telegram.Bot;
using Telegram.Bot.Requests;
using Telegram.Bot.Types;
using Telegram.Bot.Types.ReplyMarkups;

namespace TelegramServer;

public static class BotApi
{
    private static readonly Regex CommandName = new("^[a-z0-9_]{1,32}$");

    public static async Task<IResult> Handle(HttpContext context, string token, string method, BotState state, IHostApplicationLifetime lifetime)
    {
        try
        {
            var args = await ReadArgs(context.Request);
            object result;
            switch (method.ToLowerInvariant())
            {
                case "getupdates":
                    using (var cancel = CancellationTokenSource.CreateLinkedTokenSource(context.RequestAborted, lifetime.ApplicationStopping))
                    {
                        try
                        {
                            result = await state.GetUpdates(token, (int)(Long(args, "offset") ?? 0), (int)Math.Clamp(Long(args, "limit") ?? 100, 1, 100),
                                (int)(Long(args, "timeout") ?? 0), cancel.Token);
                        }
                        catch (OperationCanceledException)
                        {
                            result = Array.Empty<Update>();
                        }
                    }
                    break;
                case "sendmessage":
                    var entities = new List<MessageEntity>();
                    string text = Text(args, entities);
                    result = state.SendMessage(Bot(token), ChatId(args), text, entities.Count > 0 ? entities.ToArray() : null, Keyboard(args));
                    break;
                case "editmessagetext":
                    var newEntities = new List<MessageEntity>();
                    string newText = Text(args, newEntities);
                    result = state.EditMessage(ChatId(args), MessageId(args), newText, newEntities.Count > 0 ? newEntities.ToArray() : null, Keyboard(args));
                    break;
                case "deletemessage":
                    state.DeleteMessage(ChatId(args), MessageId(args));
                    result = true;
                    break;
                case "answercallbackquery":
                    state.AnswerCallbackQuery(new AnswerCallbackQueryRequest
                    {
                        CallbackQueryId = String(args, "callback_query_id"),
                        Text = String(args, "text"),
                        ShowAlert = String(args, "show_alert") == "true"
                    });
                    result = true;
                    break;
                case "setmycommands":
                    CheckCommands(args);
                    result = true;
                    break;
                default:
                    throw new BotApiException(404, "Not Found");
            }
            return Results.Content(new JsonObject
            {
                ["ok"] = true,
                ["result"] = JsonSerializer.SerializeToNode(result, result.GetType(), JsonBotAPI.Options)
            }.ToJsonString(), "application/json");
        }
        catch (BotApiException e)
        {
            return Error(e.Code, e.Message);
        }
        catch (JsonException)
        {
            return Error(400, "Bad Request: can't parse JSON");
        }
    }

    public static IResult Error(int code, string description) =>
        Results.Content(new JsonObject { ["ok"] = false, ["error_code"] = code, ["description"] = description }.ToJsonString(), "application/json", null, code);

    private static async Task<JsonObject> ReadArgs(HttpRequest request)
    {
        string body = await new StreamReader(request.Body).ReadToEndAsync();
        var args = body.Trim().Length > 0 ? JsonNode.Parse(body) as JsonObject ?? throw new JsonException() : new JsonObject();
        foreach (var (key, value) in request.Query)
            args.TryAdd(key, value.ToString());
        return args;
    }

    private static User Bot(string token) => new()
    {
        Id = long.TryParse(token.Split(':')[0], out long id) ? id : 1,
        IsBot = true,
        FirstName = "StandIn",
        Username = "standin_bot",
        CanJoinGroups = true
    };

    private static string Text(JsonObject args, List<MessageEntity> entities)
    {
        string text = String(args, "text") ?? "";
        if (string.Equals(String(args, "parse_mode"), "html", StringComparison.OrdinalIgnoreCase))
            text = HtmlText.Parse(text, entities);
        if (text.Trim().Length == 0)
            throw BotApiException.BadRequest("message text is empty");
        if (text.Length > 4096)
            throw BotApiException.BadRequest("message is too long");
        return text;
    }

    private static long ChatId(JsonObject args)
    {
        if (args["chat_id"] == null)
            throw BotApiException.BadRequest("chat_id is empty");
        return Long(args, "chat_id") ?? throw BotApiException.BadRequest("chat not found");
    }

    private static int MessageId(JsonObject args) =>
        (int)(Long(args, "message_id") ?? throw BotApiException.BadRequest("message identifier is not specified"));

    private static InlineKeyboardMarkup Keyboard(JsonObject args)
    {
        var node = args["reply_markup"];
        if (node is JsonValue value && value.TryGetValue(out string json))
            node = JsonNode.Parse(json);
        if (node?["inline_keyboard"] == null)
            return null;
        var keyboard = node.Deserialize<InlineKeyboardMarkup>(JsonBotAPI.Options);
        foreach (var button in keyboard.InlineKeyboard.SelectMany(row => row))
        {
            if (button.CallbackData == null && button.Url == null)
                throw BotApiException.BadRequest("can't parse inline keyboard button: Text buttons are unallowed in the inline keyboard");
            if (button.CallbackData != null && System.Text.Encoding.UTF8.GetByteCount(button.CallbackData) is 0 or > 64)
                throw BotApiException.BadRequest("BUTTON_DATA_INVALID");
        }
        return keyboard.InlineKeyboard.Any(row => row.Any()) ? keyboard : null;
    }

    private static void CheckCommands(JsonObject args)
    {
        var node = args["commands"];
        if (node is JsonValue value && value.TryGetValue(out string json))
            node = JsonNode.Parse(json);
        var commands = node?.Deserialize<BotCommand[]>(JsonBotAPI.Options) ?? throw BotApiException.BadRequest("parameter \"commands\" is required");
        foreach (var command in commands)
        {
            if (command.Command == null || !CommandName.IsMatch(command.Command))
                throw BotApiException.BadRequest("BOT_COMMAND_INVALID");
            if (string.IsNullOrWhiteSpace(command.Description) || command.Description.Length > 256)
                throw BotApiException.BadRequest("BOT_COMMAND_DESCRIPTION_INVALID");
        }
    }

    private static string String(JsonObject args, string name) => args[name] switch
    {
        null => null,
        JsonValue value when value.TryGetValue(out string text) => text,
        var node => node.ToJsonString()
    };

    private static long? Long(JsonObject args, string name)
    {
        if (args[name] is not JsonValue value)
            return null;
        if (value.TryGetValue(out long number))
            return number;
        return value.TryGetValue(out string text) && long.TryParse(text, out number) ? number : null;
    }
}
