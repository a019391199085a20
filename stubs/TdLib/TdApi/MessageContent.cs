// Stand-in for the TDLib .NET binding: what a message holds.
namespace TdLib;

public static partial class TdApi
{
    public abstract partial class MessageContent
    {
    }
}
