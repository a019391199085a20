namespace MTCore.LandeRo.Network
{
    /// <summary>
    /// Byte-backed with every value explicit, so reasons must stay within 0–255, and a new one
    /// needs an unused number such as 19.
    /// </summary>
    public enum AlgorithmStopReason : byte
    {
        UNKNOWN = 0,
        OUT_OF_WORKING_TIME = 1,
        AUTO_RESTART_DISABLED = 2,
        CORE_SHUTDOWN = 3,
        PERFORMANCE_FILTER = 4,
        SYSTEM_OVERLOAD = 5,
        OUT_OF_SORTING = 6,
        STOPED_BY_USER = 7,
        AUTOSTOP_ON_BALANCE = 8,
        AUTOSTOP_ON_REPORTS = 9,
        AUTOSTOP_ON_TOTAL_ASSETS = 10,
        STOP_ON_TRIGGER = 11,

        DELTA_FILTER = 12, // NOTE: работа алгоритма была остановлена по фильтру дельты
        DELTA_OUT_OF_RANGE = 13, // NOTE: дельта вышла за границы через которые алгоритм прекращает свою  работу

        QUOTE_VOLUME_FILTER = 14, // NOTE: работа алгоритма была остановлена по фильтру объемов

        PRICE_STEP_FILTER = 15, // NOTE: работа алгоритма была остановлена по фильтру шага цены
        
        MARK_PRICE_FILTER   = 16, // NOTE: работа алгоритма была остановлена по фильтру цены фьючерса

        FUNDING_RATE_FILTER = 17, // NOTE: работа алгоритма была остановлена по фильтру трафика фьючерса        
        FUNDING_TIME_FILTER = 18, // NOTE: работа алгоритма была остановлена по фильтру временного интервала трафика фьючерса
    }
}
