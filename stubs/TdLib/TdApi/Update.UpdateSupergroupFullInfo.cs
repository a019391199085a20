// Stand-in for the TDLib .NET binding: a supergroup's or channel's full info has changed.
namespace TdLib;

public static partial class TdApi
{
    public abstract partial class Update
    {
        public sealed class UpdateSupergroupFullInfo : Update
        {
        }
    }
}
