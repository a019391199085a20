// Stand-in for the TDLib .NET binding: a message in a chat; Date is in Unix seconds.
namespace TdLib;

public static partial class TdApi
{
    public sealed class Message
    {
        public long ChatId { get; set; }

        public int Date { get; set; }

        public MessageContent Content { get; set; }
    }
}
