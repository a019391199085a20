// Stand-in for the TDLib .NET binding: TDLib waits for SetTdlibParametersAsync.
namespace TdLib;

public static partial class TdApi
{
    public abstract partial class AuthorizationState
    {
        public sealed class AuthorizationStateWaitTdlibParameters : AuthorizationState
        {
        }
    }
}
