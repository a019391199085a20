// Stand-in for Telegram's user-account side: /tdlib/<session>/... for the TdLib stand-in (log-in steps, me,
// chats, long-polled updates, log-out) and /account/... to set up accounts and post to their channels.
// Errors are answered TDLib-style as {"code": .., "message": ..}.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace TelegramServer;

public static class AccountApi
{
    public static void Map(WebApplication app)
    {
        app.MapGet("/tdlib/{session}/state", (string session, AccountState state) =>
            Answer(() => StateAnswer(state.GetState(session))));
        app.MapPost("/tdlib/{session}/phone", async (string session, HttpRequest request, AccountState state) =>
        {
            var body = await TelegramServerApp.ReadBody(request);
            return Answer(() => StateAnswer(state.SetPhoneNumber(session, TelegramServerApp.Text(body, "phone_number"))));
        });
        app.MapPost("/tdlib/{session}/code", async (string session, HttpRequest request, AccountState state) =>
        {
            var body = await TelegramServerApp.ReadBody(request);
            return Answer(() => StateAnswer(state.CheckCode(session, TelegramServerApp.Text(body, "code"))));
        });
        app.MapPost("/tdlib/{session}/password", async (string session, HttpRequest request, AccountState state) =>
        {
            var body = await TelegramServerApp.ReadBody(request);
            return Answer(() => StateAnswer(state.CheckPassword(session, TelegramServerApp.Text(body, "password"))));
        });
        app.MapGet("/tdlib/{session}/me", (string session, AccountState state) => Answer(() =>
        {
            var account = state.Me(session);
            return new JsonObject
            {
                ["first_name"] = account.FirstName,
                ["username"] = account.Username,
                ["phone_number"] = account.PhoneNumber
            };
        }));
        app.MapGet("/tdlib/{session}/chats", (string session, string list, int limit, AccountState state) =>
            Answer(() => new JsonObject { ["chat_ids"] = new JsonArray(state.ChatIds(session, list, limit).Select(id => (JsonNode)id).ToArray()) }));
        app.MapGet("/tdlib/{session}/chats/{chatId:long}", (string session, long chatId, AccountState state) =>
            Answer(() => new JsonObject { ["id"] = chatId, ["title"] = state.ChatTitle(session, chatId) }));
        app.MapGet("/tdlib/{session}/updates", async (string session, int timeout, HttpContext context, AccountState state, IHostApplicationLifetime lifetime) =>
        {
            using var cancel = CancellationTokenSource.CreateLinkedTokenSource(context.RequestAborted, lifetime.ApplicationStopping);
            try
            {
                return Results.Ok(new JsonArray(await state.GetUpdates(session, timeout, cancel.Token)));
            }
            catch (OperationCanceledException)
            {
                return Results.Ok(new JsonArray());
            }
            catch (AccountException e)
            {
                return Error(e.Code, e.Message);
            }
        });
        app.MapPost("/tdlib/{session}/logout", (string session, AccountState state) =>
        {
            state.LogOut(session);
            return Results.Ok(new JsonObject());
        });

        app.MapPost("/account", async (HttpRequest request, AccountState state) =>
        {
            var body = await TelegramServerApp.ReadBody(request);
            string phoneNumber = Account.Digits(TelegramServerApp.Text(body, "phone_number") ?? "");
            string code = TelegramServerApp.Text(body, "code");
            var channels = new Dictionary<long, string>();
            foreach (var channel in body?["channels"] as JsonArray ?? [])
            {
                if (channel?["id"] is not JsonValue id || !id.TryGetValue(out long chatId) || TelegramServerApp.Text(channel as JsonObject, "title") is not string title)
                    return Error(400, "expected channels as [{\"id\": -100123, \"title\": \"...\"}]");
                channels[chatId] = title;
            }
            if (phoneNumber.Length == 0 || string.IsNullOrEmpty(code))
                return Error(400, "expected JSON {\"phone_number\": \"...\", \"code\": \"...\"}");
            state.SetAccount(new Account(phoneNumber, code, TelegramServerApp.Text(body, "password"), TelegramServerApp.Text(body, "first_name") ?? "", TelegramServerApp.Text(body, "username") ?? "", channels));
            return Results.Ok(new JsonObject { ["phone_number"] = phoneNumber });
        });
        app.MapPost("/account/channel/{chatId:long}/post", async (long chatId, HttpRequest request, AccountState state) =>
        {
            var body = await TelegramServerApp.ReadBody(request);
            string text = TelegramServerApp.Text(body, "text");
            if (string.IsNullOrEmpty(text))
                return Error(400, "expected JSON {\"text\": \"...\"}");
            int sessions = state.Post(chatId, text);
            if (sessions < 0)
                return Error(404, $"no account has channel {chatId}");
            return Results.Ok(new JsonObject { ["sessions"] = sessions });
        });
    }

    private static IResult Answer(Func<JsonObject> answer)
    {
        try
        {
            return Results.Ok(answer());
        }
        catch (AccountException e)
        {
            return Error(e.Code, e.Message);
        }
    }

    private static JsonObject StateAnswer(string state) => new() { ["state"] = state };

    private static IResult Error(int code, string message) =>
        Results.Json(new JsonObject { ["code"] = code, ["message"] = message }, statusCode: code);
}
