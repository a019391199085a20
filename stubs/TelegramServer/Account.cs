// Stand-in for Telegram's user-account side: an account that the TdLib stand-in logs in to, kept in memory.
namespace TelegramServer;

public sealed class Account
{
    public readonly string PhoneNumber;
    public readonly string Code;
    public readonly string Password;
    public readonly string FirstName;
    public readonly string Username;
    public readonly Dictionary<long, string> Channels;

    /// <param name="phoneNumber">Digits only, as TDLib gives it.</param>
    /// <param name="password">Null when the account has none.</param>
    /// <param name="channels">Channel id → title; these are all the account's chats.</param>
    public Account(string phoneNumber, string code, string password, string firstName, string username, Dictionary<long, string> channels)
    {
        PhoneNumber = phoneNumber;
        Code = code;
        Password = password;
        FirstName = firstName;
        Username = username;
        Channels = channels;
    }

    public static string Digits(string phoneNumber) => new(phoneNumber.Where(char.IsDigit).ToArray());
}
