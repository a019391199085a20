// Stand-in for the TDLib .NET binding: a list of the account's chats.
namespace TdLib;

public static partial class TdApi
{
    public abstract partial class ChatList
    {
    }
}
