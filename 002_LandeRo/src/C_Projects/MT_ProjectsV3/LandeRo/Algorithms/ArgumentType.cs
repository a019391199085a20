namespace LandeRo.Algorithms
{
    /// <summary>
    /// Backed by a byte, so every value must fit 0–255. Numbers are assigned by hand and out of
    /// order; a new member needs an unused one, such as 6, 46 or anything from 59 to 97.
    /// </summary>
    public enum ArgumentType : byte
    {
        UNKNOWN = 0,
        BYTE = 1, INT32 = 2, INT64 = 3, FLOAT = 4, DOUBLE = 5, BOOL = 11,
        EXCHANGE_TYPE = 7,
        MARKET_TYPE = 8,
        STRING = 9, LONG_STRING = 23,
        TIME_FRAME = 16, TIME_FRAME_MIN = 17,
        ORDER_SIDE_TYPE = 10, ORDER_TYPE = 12, TPSL_STATUS = 13, CLIENT_ORDER_TYPE = 14, MULTILINE_STRING = 15,
        ALGO_AUTO_RESTART_TYPE = 35, ALGO_NAMING_RULE = 36,
        ALGO_QUANTITIVE_RULES = 31, NAME_PREVIEW = 52,
        ORDER_SIZE=54,

        MIN_MAX_FLOAT = 18, MIN_MAX_DOUBLE = 19, MIN_MAX_INT = 47,
        TOGGLE_MIN_MAX_FLOAT = 33, TOGGLE_MIN_MAX_DOUBLE = 34, TOGGLE_MIN_MAX_INT = 45,

        TOGGLE_DOUBLE = 50,
        TOGGLE_STRING = 43,

        DATA_SOURCE_TYPE = 20,
        TP_ORDER_TYPE = 21, SL_ORDER_TYPE = 22, TP_TYPE = 51,

        SYMBOL_LIST = 24, QUOTE_LIST = 25, // NOTE: используются только для подбора игнор списока и имеют свою логику разработаных гридов
        SYMBOL = 32,

        RELATIVE_TO_TYPE = 26,
        DELTA_FILTER_LIST = 27,

        ACTIVE_MARKETS_FILTER = 28,
        
        IS_EMULATED_BOOL = 29,
        CHANNEL_LIST = 30,

        AUTO_STOP_FILTER_LIST = 37, AUTO_STOP_ACTION_TYPE = 38, AUTO_STOP_SOURCE_TYPE = 39, // NOTE: нужны только до начала работы алгоритма, поэтому пыль и реп захардкодены
        AUTO_STOP_SYMBOL = 40, AUTO_STOP_TIMEFRAME = 41,

        RANGE_VALUE_TYPE = 42,
        ALGORITHM_ACTION_TYPE = 44, // NOTE: задает действия которые выполняет алгоритм в конкретной ситуации (например сработал автостоп)

        TP_BOOL = 48, SL_BOOL = 49,

        AVERAGES_PARAMETERS = 53,

        WORKIN_HOURS = 55,

        TRIGGER_LIST = 56, TRIGGER_ACTION_LIST = 57,

        MARKET_WATCHER_SIGNAL_TYPE = 58,

        /// <summary>
        /// Separator and label entries sit at 98–100, apart from the data types numbered below 60.
        /// </summary>
        SUB_GROUP_SEPARATOR = 98,
        SEPARATOR = 99, // NOTE: используется только на клиенте
        LABEL = 100,

    }
}
