// Stand-in for the TDLib .NET binding: the TDLib API objects the bot reads, each nested in TdApi.
namespace TdLib;

public static partial class TdApi
{
}
