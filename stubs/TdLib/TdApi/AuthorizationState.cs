// Stand-in for the TDLib .NET binding: where the client is in TDLib's log-in flow.
namespace TdLib;

public static partial class TdApi
{
    public abstract partial class AuthorizationState
    {
    }
}
