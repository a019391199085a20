using System;
using System.Runtime.CompilerServices;

namespace LandeRo.Utils
{
    // Reports states that must never happen (Bug) and exceptions caught where none was expected (Crash).
    public static class Achtung
    {
        public static void Bug(string message, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            MTLogger.Error("BUG: " + message, memberName, sourceFilePath, sourceLineNumber);
        }

        public static void Crash(Exception e, string message, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            MTLogger.Critical(e, message, memberName, sourceFilePath, sourceLineNumber);
        }
    }
}
