// Stand-in for the TDLib .NET binding: a new message in one of the account's chats.
namespace TdLib;

public static partial class TdApi
{
    public abstract partial class Update
    {
        public sealed class UpdateNewMessage : Update
        {
            public Message Message { get; set; }
        }
    }
}
