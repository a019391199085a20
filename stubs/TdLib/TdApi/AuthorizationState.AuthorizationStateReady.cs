// Stand-in for the TDLib .NET binding: the client is logged in.
namespace TdLib;

public static partial class TdApi
{
    public abstract partial class AuthorizationState
    {
        public sealed class AuthorizationStateReady : AuthorizationState
        {
        }
    }
}
