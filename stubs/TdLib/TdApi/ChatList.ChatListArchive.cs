// Stand-in for the TDLib .NET binding: the archived chats.
namespace TdLib;

public static partial class TdApi
{
    public abstract partial class ChatList
    {
        public sealed class ChatListArchive : ChatList
        {
        }
    }
}
