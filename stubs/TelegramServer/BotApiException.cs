// Stand-in for the Telegram Bot API server: an error answered as {"ok":false,"error_code":..,"description":..}.
namespace TelegramServer;

public sealed class BotApiException : Exception
{
    public readonly int Code;

    public BotApiException(int code, string description) : base(description)
    {
        Code = code;
    }

    public static BotApiException BadRequest(string reason) => new(400, "Bad Request: " + reason);
}
