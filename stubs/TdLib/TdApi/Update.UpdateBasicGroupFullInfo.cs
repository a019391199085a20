// Stand-in for the TDLib .NET binding: a basic group's full info has changed.
namespace TdLib;

public static partial class TdApi
{
    public abstract partial class Update
    {
        public sealed class UpdateBasicGroupFullInfo : Update
        {
        }
    }
}
