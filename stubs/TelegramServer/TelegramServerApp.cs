// Stand-in for the Telegram Bot API server: builds the app with the Bot API routes, the user side and the
// user-account side that the TdLib stand-in talks to.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace TelegramServer;

public static class TelegramServerApp
{
    public const string DefaultUrl = "http://127.0.0.1:8081";

    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        if (string.IsNullOrEmpty(builder.Configuration["urls"]))
            builder.WebHost.UseUrls(DefaultUrl);
        builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
        builder.Services.AddSingleton<BotState>();
        builder.Services.AddSingleton<AccountState>();
        var app = builder.Build();

        app.MapMethods("/bot{token}/{method}", ["GET", "POST"], BotApi.Handle);

        app.MapPost("/user/{chatId:long}/send", async (long chatId, HttpRequest request, BotState state) =>
        {
            var body = await ReadBody(request);
            string text = Text(body, "text");
            if (string.IsNullOrEmpty(text))
                return Results.BadRequest(new JsonObject { ["error"] = "expected JSON {\"text\": \"...\"}" });
            return Results.Ok(new JsonObject { ["message_id"] = state.UserSends(chatId, text).Id });
        });
        app.MapPost("/user/{chatId:long}/press", async (long chatId, HttpRequest request, BotState state) =>
        {
            var body = await ReadBody(request);
            int messageId = body?["message_id"] is JsonValue value && value.TryGetValue(out int number) ? number : 0;
            string data = Text(body, "callback_data");
            string id = state.UserPresses(chatId, messageId, data);
            if (id == null)
                return Results.NotFound(new JsonObject { ["error"] = $"chat {chatId} has no message {messageId} with a button \"{data}\"" });
            return Results.Ok(new JsonObject { ["callback_query_id"] = id });
        });
        app.MapGet("/user/{chatId:long}/chat", (long chatId, BotState state) => Results.Ok(state.ChatView(chatId)));
        AccountApi.Map(app);

        app.MapFallback(() => BotApi.Error(404, "Not Found"));
        return app;
    }

    internal static string Text(JsonObject body, string name) =>
        body?[name] is JsonValue value && value.TryGetValue(out string text) ? text : null;

    internal static async Task<JsonObject> ReadBody(HttpRequest request)
    {
        try
        {
            return await JsonNode.ParseAsync(request.Body) as JsonObject;
        }
        catch (JsonException)
        {
            return null;
        }
    }
}
