/*
 * String key constants naming algorithm arguments. Because they are const, every caller compiles
 * the value in, so an assembly built against an older value keeps using it until it is rebuilt.
 */
namespace LandeRo.Algorithms
{
    public static class ArgumentName
    {
        public const string INFO = "info";
        public const string REPLACE_DELAY = "replaceDelay";

        public const string TRIGGER_LIST = "triggerList";
        public const string TRIGGER_ACTION_LIST = "triggerActionList";
        public const string SYMBOL = "symbol";
        public const string QUOTE_ASSETS = "quoteAssets";
        public const string WHITE_LIST = "whiteList";
        public const string BLACK_LIST = "blackList";
        public const string WORKING_DAILY_TIME = "workingDailyTime";
        public const string CRITICAL_ERROR_RESTART_DELAY = "criticalErrorRestartDelay";
    }
}
