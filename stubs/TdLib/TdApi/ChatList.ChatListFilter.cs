// Stand-in for the TDLib .NET binding: the chats of a chat filter (folder).
namespace TdLib;

public static partial class TdApi
{
    public abstract partial class ChatList
    {
        public sealed class ChatListFilter : ChatList
        {
        }
    }
}
