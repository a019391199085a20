// Stand-in for the TDLib .NET binding: the ids of the chats in a chat list.
namespace TdLib;

public static partial class TdApi
{
    public sealed class Chats
    {
        public long[] ChatIds { get; set; }
    }
}
