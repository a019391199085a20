// Stand-in for the TDLib .NET binding: TDLib waits for the log-in code sent to the account.
namespace TdLib;

public static partial class TdApi
{
    public abstract partial class AuthorizationState
    {
        public sealed class AuthorizationStateWaitCode : AuthorizationState
        {
        }
    }
}
