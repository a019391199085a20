// Stand-in for the TDLib .NET binding: the bindings a TdClient is made from.
namespace TdLib.Bindings;

public interface ITdLibBindings
{
    void SetLogVerbosityLevel(TdLogLevel level);
}
