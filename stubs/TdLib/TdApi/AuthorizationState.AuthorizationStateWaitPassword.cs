// Stand-in for the TDLib .NET binding: TDLib waits for the account's password.
namespace TdLib;

public static partial class TdApi
{
    public abstract partial class AuthorizationState
    {
        public sealed class AuthorizationStateWaitPassword : AuthorizationState
        {
        }
    }
}
