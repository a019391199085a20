// Stand-in for the TDLib .NET binding: finds the "native library", here the address of stubs/TelegramServer
// in TORVINEX_TDLIB_SERVER; without it, it fails as the real binding does when tdjson is missing.
namespace TdLib.Bindings;

public static class Interop
{
    private const string ServerVariable = "TORVINEX_TDLIB_SERVER";

    public static ITdLibBindings AutoDetectBindings()
    {
        string address = Environment.GetEnvironmentVariable(ServerVariable);
        if (string.IsNullOrWhiteSpace(address))
            throw new DllNotFoundException($"TDLib stand-in: {ServerVariable} is not set to the address of stubs/TelegramServer");
        return new ServerBindings(new Uri(address.Trim().TrimEnd('/') + "/"));
    }
}
