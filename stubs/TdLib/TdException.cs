// Stand-in for the TDLib .NET binding: a request that TDLib (here stubs/TelegramServer) answered with an error.
namespace TdLib;

public sealed class TdException : Exception
{
    public TdException(string message) : base(message)
    {
    }
}
