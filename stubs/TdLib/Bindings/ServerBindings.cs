// Stand-in for the TDLib .NET binding: in place of the native tdjson library, the address of the
// user-account side of stubs/TelegramServer.
namespace TdLib.Bindings;

internal sealed class ServerBindings : ITdLibBindings
{
    public readonly Uri Address;

    public ServerBindings(Uri address)
    {
        Address = address;
    }

    // The stand-in writes no TDLib log, so there is nothing to quiet.
    public void SetLogVerbosityLevel(TdLogLevel level)
    {
    }
}
