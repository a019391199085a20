// Stand-in for the TDLib .NET binding: TDLib's log verbosity levels that the bot sets.
namespace TdLib.Bindings;

public enum TdLogLevel
{
    Fatal = 0
}
