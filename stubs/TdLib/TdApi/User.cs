// Stand-in for the TDLib .NET binding: the logged-in user; Usernames is the username as text (the bot only prints it)
// and PhoneNumber has no leading '+', as in TDLib.
namespace TdLib;

public static partial class TdApi
{
    public sealed class User
    {
        public string FirstName { get; set; }

        public string Usernames { get; set; }

        public string PhoneNumber { get; set; }
    }
}
