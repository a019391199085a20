using TorviNex.Messangers;

namespace TorviNex;

public static class BotClient
{
    public static bool telegamClientIsEnable;

    /// <param name="args">The data directory (bot.conf, profiles, telegram); the current directory when none is given.</param>
    public static void Main(string[] args)
    {
        var directory = args.Length > 0 ? args[0] : ".";
        if (!directory.EndsWith(Path.DirectorySeparatorChar))
            directory += Path.DirectorySeparatorChar;

        Directory.CreateDirectory(directory);
        new TrelegramBot(directory);
        Thread.Sleep(Timeout.Infinite);
    }
}
