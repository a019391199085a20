// Stand-in for the TDLib .NET binding: one of the account's chats or channels.
namespace TdLib;

public static partial class TdApi
{
    public sealed class Chat
    {
        public string Title { get; set; }
    }
}
