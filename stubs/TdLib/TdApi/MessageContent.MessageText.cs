// Stand-in for the TDLib .NET binding: a text message.
namespace TdLib;

public static partial class TdApi
{
    public abstract partial class MessageContent
    {
        public sealed class MessageText : MessageContent
        {
            public FormattedText Text { get; set; }
        }
    }
}
