// Stand-in for the TDLib .NET binding: the client's authorization state has changed.
namespace TdLib;

public static partial class TdApi
{
    public abstract partial class Update
    {
        public sealed class UpdateAuthorizationState : Update
        {
            public AuthorizationState AuthorizationState { get; set; }
        }
    }
}
