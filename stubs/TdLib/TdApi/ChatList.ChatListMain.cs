// Stand-in for the TDLib .NET binding: the main chat list.
namespace TdLib;

public static partial class TdApi
{
    public abstract partial class ChatList
    {
        public sealed class ChatListMain : ChatList
        {
        }
    }
}
