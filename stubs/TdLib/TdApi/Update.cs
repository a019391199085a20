// Stand-in for the TDLib .NET binding: an update that TDLib pushes to the client.
namespace TdLib;

public static partial class TdApi
{
    public abstract partial class Update
    {
    }
}
