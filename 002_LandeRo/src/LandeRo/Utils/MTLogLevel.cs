namespace LandeRo.Utils
{
    // Lower value = more severe: MTLogger drops a message whose level is above MTLogger.LogLevel.
    public enum MTLogLevel
    {
        CRITICAL = 20,
        ERROR = 30,
        WARNING = 40,
        WARN = WARNING,
        NOTICE = 50,
        INFO = 60,
        DEBUG = 70,
        TRACE = 80,
    }
}
