/*
 * Declares three enums whose meaning lies in their numbers: a one-byte message-type code, a
 * one-byte priority, and an int marker identifier whose members also carry MarkerAttrubute
 * metadata. The file holds no methods or state, so other code depends only on these numeric values
 * and on the attributes read from MarkerType members. Most members take their number from their
 * position, one more than the member before. The only explicit values are the zero members and
 * EXTENDED_MNEMONIC = 255, so reordering or inserting members changes the numbers of everything
 * that follows.
 */
using Newtonsoft.Json;
using System.Runtime.InteropServices.ComTypes;
using LandeRo.Types;
using LiteNetLib;
using LiteNetLib.Utils;
using LandeRo.Utils;

namespace LandeRo.Network
{
    /// <summary>
    /// Backed by byte, so every code must lie in 0–255. The implicit numbering runs without gaps
    /// from INTERNAL = 1 to GENERIC_PRIVATE_GROUP = 135. If these values are stored or exchanged as
    /// raw bytes, inserting a member in the middle moves every later code by one, so new members
    /// belong just before EXTENDED_MNEMONIC.
    /// </summary>
    public enum NetworkMessageType : byte
    {
        /// <summary>
        /// As the zero member, UNKNOWN is also default(NetworkMessageType), so an unset field or a
        /// zero byte cast to this type reads as UNKNOWN.
        /// </summary>
        UNKNOWN = 0,
        INTERNAL,

        /// <summary>
        /// The command and reply pair take 2 and 3, counting on from INTERNAL = 1.
        /// </summary>
        CORE_SERVICE_COMMAND,
        CORE_SERVICE_REPLY,

        POSITION_MODE_INFO_UPDATE_DATA,
        MARGIN_TYPE_INFO_UPDATE_DATA,
        LEVERAGE_INFO_UPDATE_DATA,

        EXCHANGE_INFO_SUBSCRIBE,
        EXCHANGE_INFO_UNSUBSCRIBE,
        TRADE_PAIR_LIST_RESULT,
        TRADE_PAIR_PRICE_LIST_RESULT,
        MAX_API_LIMIT_RESULT,

        SUBSCRIBE_TRADE,
        UNSUBSCRIBE_TRADE,
        TRADE_UPDATE_RESULT,

        SUBSCRIBE_DEPTH,
        UNSUBSCRIBE_DEPTH,
        DEPTH_UPDATE_RESULT,

        SUBSCRIBE_KLINE,
        UNSUBSCRIBE_KLINE,
        KLINE_UPDATE_RESULT,
        KLINE_LIST_REQUEST,

        /// <summary>
        /// Counting down from UNKNOWN = 0, this group starts at UDS_SUBSCRIBE = 22 and ends at
        /// UDS_POSITIONS_RESULT = 31.
        /// </summary>
        UDS_SUBSCRIBE,
        UDS_UNSUBSCRIBE,
        UDS_ACCOUNT_INFO_RESULT,
        UDS_BALANCE_RESULT,
        UDS_BALANCE_LIST_RESULT,
        UDS_EXECUTION_RESULT,

        UDS_LIST_STATUS_RESULT,
        UDS_ORDER_LIST_RESULT,
        UDS_ORDER_UPDATE_RESULT,
        UDS_POSITIONS_RESULT,

        PLACE_ORDER,
        CANCEL_ORDER,
        CANCEL_ORDER_LIST,
        MOVE_ORDER,
        ORDER_RESULT,
        ORDER_TP_SL_UPDATE,
        POSITION_CLOSE_REQUEST,
        ORDER_JOIN_REQUEST,
        ORDER_SPLIT_REQUEST,

        /// <summary>
        /// Here the result comes between subscribe and unsubscribe: SUBSCRIBE_MARK_PRICE = 41,
        /// MARK_PRICE_UPDATE_RESULT = 42, UNSUBSCRIBE_MARK_PRICE = 43. Code must therefore not
        /// derive an unsubscribe code as the subscribe code plus one.
        /// </summary>
        SUBSCRIBE_MARK_PRICE,
        MARK_PRICE_UPDATE_RESULT,
        UNSUBSCRIBE_MARK_PRICE,

        REPORT_LIST_REQUEST,
        REPORT_LIST_RESULT,

        TRANSFER_FUNDS_REQUEST,
        TRANSFER_ACCOUNT_FUNDS_REQUEST,

        MODIFY_LEVERAGE_REQUEST,
        MODIFY_LEVERAGE_BUY_SELL_REQUEST,
        MODIFY_MARGIN_TYPE_REQUEST,

        TICKER_PRICE_24_REQUEST,
        TICKER_PRICE_24_RESULT,

        CORE_STATUS_SUBSCRIBE,
        CORE_STATUS_RESULT,

        MULTI_ASSET_MODE_REQUEST,

        /// <summary>
        /// CORE_STATUS_UNSUBSCRIBE is 56, separated from CORE_STATUS_SUBSCRIBE = 53 by
        /// CORE_STATUS_RESULT = 54 and MULTI_ASSET_MODE_REQUEST = 55, so the core-status codes do
        /// not form one contiguous range.
        /// </summary>
        CORE_STATUS_UNSUBSCRIBE,

        SUBSCRIBE_TICKER,
        UNSUBSCRIBE_TICKER,

        ALL_BOOK_TICKERS_SUBSCRIBE,
        ALL_BOOK_TICKERS_RESULT,
        ALL_BOOK_TICKERS_UNSUBSCRIBE,

        NOTIFICATION_SUBSCRIBE,
        NOTIFICATION_MESSAGE,
        NOTIFICATION_UNSUBSCRIBE,

        PANIC_SELL_REQUEST,

        CHANGE_POSITION_MARGIN,

        TRADES_REQUEST,
        TRADES_RESULT,


        SUBSCRIBE_LIVE_MARKET,
        SUBSCRIBE_LIVE_MARKET_PROCESSOR,
        UNSUBSCRIBE_LIVE_MARKET,
        UNSUBSCRIBE_LIVE_MARKET_PROCESSOR,
        LIVE_MARKET_RESULT,

        PROFILE_SETTINGS_REQUEST,

        GET_POSITION_MODE_TYPE,
        SET_POSITION_MODE_TYPE,

        TICKER_LIST_DATA_RESULT,

        ALGORITHM_PROFILING_DATA_SUBSCRIBE,
        ALGORITHM_PROFILING_DATA_UNSUBSCRIBE,
        ALGORITHM_PROFILING_DATA,
        ALGORITHM_PROFILING_DATA_REQUEST,

        SIGNAL_DATA_SUBSCRIBE,
        SIGNAL_DATA_UNSUBSCRIBE,
        SIGNAL_DATA,
        SIGNAL_DATA_REQUEST,

        REPORTS_FIELD_REQUEST,
        REPORTS_FIELD_RESULT,

        RESET_TP_SL_REQUEST,
        
        CLOSE_POSITON_BY_TP_SL,

        BYBIT_ORDER_UPDATE_RESULT,

        OKEX_BALANCE_POSITION_RESULT,

        TRADE_PAIR_LISTING_RESULT,

        FUNDING_ACCOUNT_RESULT,

        CLIENT_SUBSCRIBE_DEPTH,

        /// <summary>
        /// The two peer codes take 95 and 96 and are ordinary positional values like every other
        /// member.
        /// </summary>
        ON_PEER_CONNECTED_INTERNAL,

        ON_PEER_DISCONNECTED_INTERNAL,

        CONNECTION_INFO_REQUEST,
        CONNECTION_INFO_RESULT,
        CORE_RESTART_NOTIFICATION,

        /// <summary>
        /// The twelve members from ALGORITHMS_SUBSCRIBE to ALGORITHM_STATUS_DATA take 100 through
        /// 111 in the order listed.
        /// </summary>
        ALGORITHMS_SUBSCRIBE,
        ALGORITHMS_UNSUBSCRIBE,
        ALGORITHMS_TP_SL_SUBSCRIBE,
        ALGORITHMS_TP_SL_UNSUBSCRIBE,
        ALGORITHM_LIST_RESULT,
        ALGORITHMS_CONFIG_REQUEST,
        ALGORITHM_CONFIG_UPDATE,
        ALGORITHM_REQUEST,
        ALGORITHM_LIST_REQUEST,
        ALGORITHMS_TP_SL_UPDATE,
        ALGORITHMS_TP_SL_CHANGEREQUEST,
        ALGORITHM_STATUS_DATA,

        ALGORITHM_DATA_RESULT,
        ALGORITHM_SYMBOL_STATUS_DATA,

        TP_SL_INFO_CANCEL_REQUEST,
        TP_SL_INFO_PANIC_SELL_REQUEST,
        TP_SL_INFO_SPLIT_REQUEST,
        TP_SL_INFO_JOIN_REQUEST,

        DEPOSIT_REQUEST,

        ARCHIVE_REQUEST,
        ARCHIVE_RESULT,

        TRADING_PERFORMANCE_SUBSCRIBE,
        TRADING_PERFORMANCE_UNSUBSCRIBE,
        TRADING_PERFORMANCE_RESULT,
        TRADING_PERFORMANCE_REQUEST,

        DUST_REQUEST,
        DUST_RESULT,


        LIVE_MARKET_ALGORITHM_REQUEST,
        LIVE_MARKET_ALGORITHMS_RESULT,

        AUTO_STOPS_ALGORITHM_REQUEST,
        AUTO_STOPS_ALGORITHMS_RESULT,

        TRIGGESRS_SUBSCRIBE,
        TRIGGESRS_UNSUBSCRIBE,
        TRIGGESRS_REQUEST,


        /// <summary>
        /// GENERIC_PUBLIC_GROUP = 134 and GENERIC_PRIVATE_GROUP = 135 are the last positional
        /// codes. Codes 136–254 are unassigned, so a member added right after this one without an
        /// explicit value takes 136.
        /// </summary>
        GENERIC_PUBLIC_GROUP,  


        GENERIC_PRIVATE_GROUP,  


        /// <summary>
        /// Pinned to 255, the largest byte value, so its code does not move when members are added
        /// above it. A member declared after it without an explicit value would need 256, which
        /// does not compile for a byte-backed enum.
        /// </summary>
        EXTENDED_MNEMONIC = 255
    }

    /// <summary>
    /// Values rise with urgency, LOW = 0, DEFAULT = 1, MEDIUM = 2, HIGH = 3, so ordinary numeric
    /// comparisons rank priorities in this order. Note that default(NetworkMessagePriority) is LOW,
    /// not DEFAULT, because LOW is the zero member.
    /// </summary>
    public enum NetworkMessagePriority : byte
    {
        LOW = 0,
        DEFAULT,
        MEDIUM,
        HIGH
    }

    /// <summary>
    /// Backed by int and numbered by position from UNKNOWN = 0 to QUOTE_VOLUME_48H = 93.
    /// MarkerAttrubute appears in three forms: a field type alone; a field type plus the member
    /// itself; or a field type, a MarkerValueType, a TimeFrameType unit and a count. Reordering
    /// members changes their numbers while each attribute stays with its member.
    /// </summary>
    [ScriptingPermission(true, true)]
    public enum MarkerType : int
    {
        /// <summary>
        /// UNKNOWN, TRADES_PER_SECOND and VOLUME_PER_SECOND use only the one-argument form with
        /// MarkerValueFieldType.UNKNOWN. UNKNOWN is also default(MarkerType).
        /// </summary>
        [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.UNKNOWN)]
        UNKNOWN = 0,
        [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.UNKNOWN)]
        TRADES_PER_SECOND,
        [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.UNKNOWN)]
        VOLUME_PER_SECOND,
        /// <summary>
        /// From here to LATENCY, each attribute passes the member itself as its second argument.
        /// AVERAGE_DEPTH_PRICE is 3, after the three field-type-only members.
        /// </summary>
        [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.DOUBLE, MarkerType.AVERAGE_DEPTH_PRICE)]
        AVERAGE_DEPTH_PRICE,
        [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.DOUBLE, MarkerType.MARK_PRICE)]
        MARK_PRICE,
        [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.FLOAT, MarkerType.PRICE_STEP)]
        PRICE_STEP,
        [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.DOUBLE, MarkerType.LAST_BUY_PRICE)]
        LAST_BUY_PRICE,
        [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.DOUBLE, MarkerType.LAST_SELL_PRICE)]
        LAST_SELL_PRICE,
        [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.DOUBLE, MarkerType.LAST_BUY_VOLUME)]
        LAST_BUY_VOLUME,
        [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.DOUBLE, MarkerType.LAST_SELL_VOLUME)]
        LAST_SELL_VOLUME,
        [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.DOUBLE, MarkerType.LAST_WEIGHTED_PRICE)]
        LAST_WEIGHTED_PRICE,
        /// <summary>
        /// LATENCY = 11 is the last of the fixed markers before the windowed block begins.
        /// </summary>
        [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.DOUBLE, MarkerType.LATENCY)]
        LATENCY,

       /// <summary>
       /// Windowed markers come in triples per window, ABSOLUTE_DELTA, RELATIVE_DELTA and
       /// AVERAGE_VALUE, each tagged with the window's unit and count. The first triple starts at
       /// DELTA_5SEC = 12, so the k-th seconds window, counting from zero, starts at 12 + 3k; for
       /// example, DELTA_30SEC = 12 + 3×5 = 27.
       /// </summary>
       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.FLOAT
                                      , MarkerValueType.ABSOLUTE_DELTA, TimeFrameType.SEC, 5)] DELTA_5SEC,
       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.INT
                                      , MarkerValueType.RELATIVE_DELTA, TimeFrameType.SEC, 5)] RELATIVE_DELTA_5SEC,
       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.DOUBLE
                                 , MarkerValueType.AVERAGE_VALUE, TimeFrameType.SEC, 5)] AVG_5SEC,

       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.FLOAT
                                      , MarkerValueType.ABSOLUTE_DELTA, TimeFrameType.SEC, 10)] DELTA_10SEC,
       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.INT
                                      , MarkerValueType.RELATIVE_DELTA, TimeFrameType.SEC, 10)] RELATIVE_DELTA_10SEC,
       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.DOUBLE
                                 , MarkerValueType.AVERAGE_VALUE, TimeFrameType.SEC, 10)] AVG_10SEC,

       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.FLOAT
                                      , MarkerValueType.ABSOLUTE_DELTA, TimeFrameType.SEC, 15)] DELTA_15SEC,
       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.INT
                                      , MarkerValueType.RELATIVE_DELTA, TimeFrameType.SEC, 15)] RELATIVE_DELTA_15SEC,
       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.DOUBLE
                                 , MarkerValueType.AVERAGE_VALUE, TimeFrameType.SEC, 15)] AVG_15SEC,
       
       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.FLOAT
                                      , MarkerValueType.ABSOLUTE_DELTA, TimeFrameType.SEC, 20)] DELTA_20SEC,
       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.INT
                                      , MarkerValueType.RELATIVE_DELTA, TimeFrameType.SEC, 20)] RELATIVE_DELTA_20SEC,
       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.DOUBLE
                                 , MarkerValueType.AVERAGE_VALUE, TimeFrameType.SEC, 20)] AVG_20SEC,

       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.FLOAT
                                      , MarkerValueType.ABSOLUTE_DELTA, TimeFrameType.SEC, 25)] DELTA_25SEC,
       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.INT
                                      , MarkerValueType.RELATIVE_DELTA, TimeFrameType.SEC, 25)] RELATIVE_DELTA_25SEC,
       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.DOUBLE
                                 , MarkerValueType.AVERAGE_VALUE, TimeFrameType.SEC, 25)] AVG_25SEC,

       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.FLOAT
                                      , MarkerValueType.ABSOLUTE_DELTA, TimeFrameType.SEC, 30)] DELTA_30SEC,
       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.INT
                                      , MarkerValueType.RELATIVE_DELTA, TimeFrameType.SEC, 30)] RELATIVE_DELTA_30SEC,
       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.DOUBLE
                                 , MarkerValueType.AVERAGE_VALUE, TimeFrameType.SEC, 30)] AVG_30SEC,

       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.FLOAT
                                      , MarkerValueType.ABSOLUTE_DELTA, TimeFrameType.SEC, 35)] DELTA_35SEC,
       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.INT
                                      , MarkerValueType.RELATIVE_DELTA, TimeFrameType.SEC, 35)] RELATIVE_DELTA_35SEC,
       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.DOUBLE
                                 , MarkerValueType.AVERAGE_VALUE, TimeFrameType.SEC, 35)] AVG_35SEC,

       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.FLOAT
                                      , MarkerValueType.ABSOLUTE_DELTA, TimeFrameType.SEC, 40)] DELTA_40SEC,
       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.INT
                                      , MarkerValueType.RELATIVE_DELTA, TimeFrameType.SEC, 40)] RELATIVE_DELTA_40SEC,
       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.DOUBLE
                                 , MarkerValueType.AVERAGE_VALUE, TimeFrameType.SEC, 40)] AVG_40SEC,

       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.FLOAT
                                      , MarkerValueType.ABSOLUTE_DELTA, TimeFrameType.SEC, 45)] DELTA_45SEC,
       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.INT
                                      , MarkerValueType.RELATIVE_DELTA, TimeFrameType.SEC, 45)] RELATIVE_DELTA_45SEC,
       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.DOUBLE
                                 , MarkerValueType.AVERAGE_VALUE, TimeFrameType.SEC, 45)] AVG_45SEC,

       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.FLOAT
                                      , MarkerValueType.ABSOLUTE_DELTA, TimeFrameType.SEC, 50)] DELTA_50SEC,
       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.FLOAT
                                      , MarkerValueType.RELATIVE_DELTA, TimeFrameType.SEC, 50)] RELATIVE_DELTA_50SEC,
       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.DOUBLE
                                 , MarkerValueType.AVERAGE_VALUE, TimeFrameType.SEC, 50)] AVG_50SEC,

       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.FLOAT
                                      , MarkerValueType.ABSOLUTE_DELTA, TimeFrameType.SEC, 55)] DELTA_55SEC,
       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.INT
                                      , MarkerValueType.RELATIVE_DELTA, TimeFrameType.SEC, 55)] RELATIVE_DELTA_55SEC,
       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.DOUBLE
                                 , MarkerValueType.AVERAGE_VALUE, TimeFrameType.SEC, 55)] AVG_55SEC,

       /// <summary>
       /// Minute windows continue the count directly: AVG_55SEC is 44, so DELTA_1MIN is 45, and the
       /// count in the attribute is now in MIN units (1, 3, 5, 15, 30). This puts DELTA_30MIN at
       /// 57.
       /// </summary>
       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.FLOAT
                                      , MarkerValueType.ABSOLUTE_DELTA, TimeFrameType.MIN, 1)] DELTA_1MIN,
       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.INT
                                      , MarkerValueType.RELATIVE_DELTA, TimeFrameType.MIN, 1)] RELATIVE_DELTA_1MIN,
       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.DOUBLE
                                 , MarkerValueType.AVERAGE_VALUE, TimeFrameType.MIN, 1)] AVG_1MIN,

       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.FLOAT
                                      , MarkerValueType.ABSOLUTE_DELTA, TimeFrameType.MIN, 3)] DELTA_3MIN,
       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.INT
                                      , MarkerValueType.RELATIVE_DELTA, TimeFrameType.MIN, 3)] RELATIVE_DELTA_3MIN,
       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.DOUBLE
                                 , MarkerValueType.AVERAGE_VALUE, TimeFrameType.MIN, 3)] AVG_3MIN,

       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.FLOAT
                                      , MarkerValueType.ABSOLUTE_DELTA, TimeFrameType.MIN, 5)] DELTA_5MIN,
       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.INT
                                      , MarkerValueType.RELATIVE_DELTA, TimeFrameType.MIN, 5)] RELATIVE_DELTA_5MIN,
       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.DOUBLE
                                 , MarkerValueType.AVERAGE_VALUE, TimeFrameType.MIN, 5)] AVG_5MIN,

       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.FLOAT
                                      , MarkerValueType.ABSOLUTE_DELTA, TimeFrameType.MIN, 15)] DELTA_15MIN,
       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.INT
                                      , MarkerValueType.RELATIVE_DELTA, TimeFrameType.MIN, 15)] RELATIVE_DELTA_15MIN,
       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.DOUBLE
                                 , MarkerValueType.AVERAGE_VALUE, TimeFrameType.MIN, 15)] AVG_15MIN,

       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.FLOAT
                                      , MarkerValueType.ABSOLUTE_DELTA, TimeFrameType.MIN, 30)] DELTA_30MIN,
       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.INT
                                      , MarkerValueType.RELATIVE_DELTA, TimeFrameType.MIN, 30)] RELATIVE_DELTA_30MIN,
       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.DOUBLE
                                 , MarkerValueType.AVERAGE_VALUE, TimeFrameType.MIN, 30)] AVG_30MIN,

       /// <summary>
       /// The 60MIN names carry TimeFrameType.HOUR with a count of 1, so the attribute's unit
       /// differs from the name's. This window also adds HIGH_VALUE and VOLUME_VALUE after the
       /// usual triple, giving DELTA_60MIN = 60 through VOLUME_60MIN = 64.
       /// </summary>
       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.FLOAT
                                      , MarkerValueType.ABSOLUTE_DELTA, TimeFrameType.HOUR, 1)] DELTA_60MIN,
       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.INT
                                      , MarkerValueType.RELATIVE_DELTA, TimeFrameType.HOUR, 1)] RELATIVE_DELTA_60MIN,
       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.DOUBLE
                                 , MarkerValueType.AVERAGE_VALUE, TimeFrameType.HOUR, 1)] AVG_60MIN,
       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.DOUBLE
                                 , MarkerValueType.HIGH_VALUE, TimeFrameType.HOUR, 1)] HIGH_60MIN,
       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.DOUBLE
                                 , MarkerValueType.VOLUME_VALUE, TimeFrameType.HOUR, 1)] VOLUME_60MIN,

       /// <summary>
       /// The 24-hour window has no absolute delta or average member; it begins at
       /// RELATIVE_DELTA_24H = 65 and adds HIGH_24H = 66.
       /// </summary>
       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.INT
                                      , MarkerValueType.RELATIVE_DELTA, TimeFrameType.HOUR, 24)] RELATIVE_DELTA_24H,
       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.DOUBLE
                                 , MarkerValueType.HIGH_VALUE, TimeFrameType.HOUR, 24)] HIGH_24H,
       /// <summary>
       /// BASE_VOLUME_24H uses the self-referencing form, while QUOTE_VOLUME_24H, right below, uses
       /// the windowed form with VOLUME_VALUE over HOUR, 24. Code reading the window from the
       /// attribute therefore finds one for the quote volume and not for the base volume.
       /// </summary>
       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.DOUBLE, MarkerType.BASE_VOLUME_24H)] BASE_VOLUME_24H,
       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.DOUBLE
                                 , MarkerValueType.VOLUME_VALUE, TimeFrameType.HOUR, 24)] QUOTE_VOLUME_24H,

       

       /// <summary>
       /// BID_AVG_3MIN and ASK_AVG_3MIN (69 and 70) use the self-referencing form, unlike AVG_3MIN
       /// = 50, which carries AVERAGE_VALUE over MIN, 3.
       /// </summary>
       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.DOUBLE, MarkerType.BID_AVG_3MIN)] BID_AVG_3MIN,
       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.DOUBLE, MarkerType.ASK_AVG_3MIN)] ASK_AVG_3MIN,
       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.DOUBLE, MarkerType.TICKER_PRICE)] TICKER_PRICE,

       /// <summary>
       /// The funding markers pair a LONG field for each time with a DOUBLE field for each rate,
       /// taking 72 through 75.
       /// </summary>
       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.LONG, MarkerType.NEXT_FUNDING_TIME)] NEXT_FUNDING_TIME,
       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.DOUBLE, MarkerType.NEXT_FUNDING_RATE)] NEXT_FUNDING_RATE,

       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.LONG, MarkerType.LAST_FUNDING_TIME)] LAST_FUNDING_TIME,
       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.DOUBLE, MarkerType.LAST_FUNDING_RATE)] LAST_FUNDING_RATE,

       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.DOUBLE, MarkerType.PRICE_2_SEC_AGO)] PRICE_2_SEC_AGO,

       /// <summary>
       /// The long and short order counts are tagged INT and take 77 and 78.
       /// </summary>
       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.INT, MarkerType.ORDER_LONG_COUNT)] ORDER_LONG_COUNT,
       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.INT, MarkerType.ORDER_SHORT_COUNT)] ORDER_SHORT_COUNT,

       /// <summary>
       /// WORKING_TIME = 79 is the last member with a MarkerAttrubute. Inserting a new attributed
       /// member above the legacy block below would shift every legacy value by one.
       /// </summary>
       [LandeRo.Utils.MarkerAttrubute(MarkerValueFieldType.LONG, MarkerType.WORKING_TIME)] WORKING_TIME,

       // legacy markers, mapped onto current ones by AlgorithmValidator
       DELTA_2MIN,
       /// <summary>
       /// The legacy block runs from DELTA_2MIN = 80 to QUOTE_VOLUME_48H = 93, and none of its
       /// members carries a MarkerAttrubute.
       /// </summary>
       RELATIVE_DELTA_2MIN,
       DELTA_4MIN,
       RELATIVE_DELTA_4MIN,
       DELTA_10MIN,
       RELATIVE_DELTA_10MIN,
       DELTA_20MIN,
       RELATIVE_DELTA_20MIN,
       DELTA_40MIN,
       RELATIVE_DELTA_40MIN,
       DELTA_80MIN,
       RELATIVE_DELTA_80MIN,
       RELATIVE_DELTA_48H,
       /// <summary>
       /// QUOTE_VOLUME_48H = 93 is the highest marker value. Appending a new member after it gives
       /// 94 and leaves every existing value unchanged.
       /// </summary>
       QUOTE_VOLUME_48H

    }
}
