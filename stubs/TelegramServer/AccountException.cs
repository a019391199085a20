// Stand-in for Telegram's user-account side: a TDLib-style error, answered as {"code": .., "message": ..}.
namespace TelegramServer;

public sealed class AccountException : Exception
{
    public readonly int Code;

    public AccountException(int code, string message) : base(message)
    {
        Code = code;
    }

    public static AccountException Unexpected(string request) => new(400, $"Call to {request} unexpected");
}
