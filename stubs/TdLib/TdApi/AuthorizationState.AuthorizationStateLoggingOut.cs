// Stand-in for the TDLib .NET binding: the client is logging out.
namespace TdLib;

public static partial class TdApi
{
    public abstract partial class AuthorizationState
    {
        public sealed class AuthorizationStateLoggingOut : AuthorizationState
        {
        }
    }
}
