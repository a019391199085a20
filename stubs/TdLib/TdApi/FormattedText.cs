// Stand-in for the TDLib .NET binding: a message text.
namespace TdLib;

public static partial class TdApi
{
    public sealed class FormattedText
    {
        public string Text { get; set; }
    }
}
