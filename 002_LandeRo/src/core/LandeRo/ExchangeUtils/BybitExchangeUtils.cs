/*
 * Supplies one exchange's fixed trading conventions to the core: constants, tables that map core
 * enums to the exchange's own strings or to localization keys, and parsers that turn exchange
 * strings into core enums. Each parser upper-cases its input and returns an UNKNOWN value for
 * null, empty or unrecognized text. Client order IDs carry a two-character algorithm signature
 * that ends at AlgorithmSignaturePosition, plus an instance marker three characters before that
 * position. WasCreatedByThisInstance finds the signature through GetAlgSignatureFromClientOrderId
 * before it reads the marker. GetTPSLsettings rewrites take-profit and stop-loss settings so that
 * the stop-loss is virtual and follows the take-profit.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using LandeRo.Structs;
using LandeRo.Types;

namespace LandeRo.Utils
{
    public class BybitExchangeUtils : IExchangeUtils
    {
        #region Constants and fields

        public ExchangeType ExchangeType => ExchangeType.BYBIT;

        public string BrokerID => "YOUR_BROKER_ID";

        public int MaxDecimals => 14;

        public string DefaultAsset => "usdt";

        public string BalanceTotalAsset => "total(usdt)";

        public int DefaultLeverageValue => 5;

        /// <summary>
        /// A value of 8 puts the signature at indices 6 and 7 of a client order ID, and the
        /// instance marker at index 5.
        /// </summary>
        public int AlgorithmSignaturePosition => 8;

        private readonly Uri _apiUri = new Uri("https://api.bybit.com");

        /// <summary>
        /// Both support flags are false, so the remaining values describe a dust conversion that
        /// this exchange never enables.
        /// </summary>
        public DustSettings DustSettings { get; } = new DustSettings()
        {
            IsDustRecognitionSupported = false,
            IsDustConvertSupported = false,

            DustMarketType = MarketType.SPOT,
            ConvertToAsset = "BIT",
            MainQuoteAssets = new [] { "BTC", "USDT", "USDC" },

            ConvertTimesPerInterval = 6, // ConvertTimesPerInterval <= 6
            ConvertInterval = TimeSpan.FromHours(24),
        };

        /// <summary>
        /// The same list instance is handed out by GetValidMarkets and is scanned by IsMarketValid,
        /// so a caller that edits the returned list changes the validity checks too.
        /// </summary>
        private readonly List<MarketType> _marketTypes = new List<MarketType>()
        {
            MarketType.SPOT,
            MarketType.FUTURES,
        };

        private readonly List<MarketType> _fundingMarketTypes = new List<MarketType>()
        {
            MarketType.FUTURES,
        };

        private readonly List<ClientOrderType> _clientOrderTypes = new List<ClientOrderType>()
        {
            ClientOrderType.LIMIT,
            ClientOrderType.MARKET,
        };

        private readonly List<OrderType> _slOrderTypes = new List<OrderType>()
        {
            OrderType.LIMIT,
            OrderType.MARKET,
        };

        /// <summary>
        /// Intraday intervals are sent as minute counts, for example HOUR_4 becomes "240" (4 × 60),
        /// while DAY_1, WEEK_1 and MONTH_1 become single letters.
        /// </summary>
        private readonly Dictionary<KlineInterval, string> _klineIntervals = new Dictionary<KlineInterval, string>()
        {
            {KlineInterval.MIN_1,   "1"},
            {KlineInterval.MIN_3,   "3"},
            {KlineInterval.MIN_5,   "5"},
            {KlineInterval.MIN_15,  "15"},
            {KlineInterval.MIN_30,  "30"},
            {KlineInterval.HOUR_1,  "60"},
            {KlineInterval.HOUR_2,  "120"},
            {KlineInterval.HOUR_4,  "240"},
            {KlineInterval.HOUR_6,  "360"},
            {KlineInterval.HOUR_12, "720"},
            {KlineInterval.DAY_1,   "D"},
            {KlineInterval.WEEK_1,  "W"},
            {KlineInterval.MONTH_1, "M"},
        };

        private readonly Dictionary<MarketType, string> _marketLocKeys = new Dictionary<MarketType, string>()
        {
            {MarketType.UNKNOWN,     "mt-unknown-lbl"},
            {MarketType.SPOT,        "mt-bybit-spot-lbl"},
            {MarketType.MARGIN,      "mt-bybit-margin-lbl"},
            {MarketType.FUTURES,     "mt-bybit-futures-lbl"},
            {MarketType.DELIVERY,    "mt-bybit-delivery-lbl"},
        };

        private readonly Dictionary<MarketType, string> _marketTooltipLocKeys = new Dictionary<MarketType, string>()
        {
            {MarketType.UNKNOWN,     "mt-unknown-tt"},
            {MarketType.SPOT,        "mt-bybit-spot-tt"},
            {MarketType.MARGIN,      "mt-bybit-margin-tt"},
            {MarketType.FUTURES,     "mt-bybit-futures-tt"},
            {MarketType.DELIVERY,    "mt-bybit-delivery-tt"},
        };

        private readonly Dictionary<MarketType, string> _marketAbbrLocKeys = new Dictionary<MarketType, string>()
        {
            {MarketType.UNKNOWN,     "mt-unknown-abbr-lbl"},
            {MarketType.SPOT,        "mt-bybit-spot-abbr-lbl"},
            {MarketType.MARGIN,      "mt-bybit-margin-abbr-lbl"},
            {MarketType.FUTURES,     "mt-bybit-futures-abbr-lbl"},
            {MarketType.DELIVERY,    "mt-bybit-delivery-abbr-lbl"},
        };

        #endregion

        #region Public methods

        /// <summary>
        /// The upper-casing makes the match case-insensitive, so "cross" and "Cross" both give
        /// CROSS.
        /// </summary>
        public MarginType GetMarginTypeFromString(string value)
        {
            var strUp = string.IsNullOrEmpty(value) ? "" : value.ToUpper();

            return strUp switch
            {
                "CROSS" => MarginType.CROSS,
                "ISOLATED" => MarginType.ISOLATED,
                _ => MarginType.UNKNOWN,
            };
        }

        public string GetMarketAbbrLocKey(MarketType marketType)
        {
            // When the market type has no entry, TryGetValue leaves result null, and null is
            // returned instead of an exception being thrown.
            _marketAbbrLocKeys.TryGetValue(marketType, out var result);
            return result;
        }

        public string GetMarketLocKey(MarketType marketType)
        {
            _marketLocKeys.TryGetValue(marketType, out var result);
            return result;
        }

        public string GetMarketTooltipLocKey(MarketType marketType)
        {
            _marketTooltipLocKeys.TryGetValue(marketType, out var result);
            return result;
        }

        public OrderStatus GetOrderStatusFromString(string value)
        {

            // Several exchange states fold into one core status: "Untriggered", "Triggered" and
            // "Active" all count as NEW, and "PartiallyFilledCanceled" counts as FILLED because
            // some quantity was executed.
            var strUp = string.IsNullOrEmpty(value) ? "" : value.ToUpper();

            return strUp switch
            {
                "CREATED" => OrderStatus.PREORDER,
                "NEW" => OrderStatus.NEW,
                "ACTIVE" => OrderStatus.NEW,
                "TRIGGERED" => OrderStatus.NEW,
                "UNTRIGGERED" => OrderStatus.NEW,
                "PARTIALLYFILLED" => OrderStatus.PARTIALLY_FILLED,
                "FILLED" => OrderStatus.FILLED,
                "PARTIALLYFILLEDCANCELED" => OrderStatus.FILLED,
                "CANCELLED" => OrderStatus.CANCELED,
                "DEACTIVATED" => OrderStatus.CANCELED,
                "REJECTED" => OrderStatus.CANCELED,
                _ => OrderStatus.UNKNOWN
            };
        }

        public OrderType GetOrderTypeFromString(string value)
        {
            var strUp = string.IsNullOrEmpty(value) ? "" : value.ToUpper();

            return strUp switch
            {
                "LIMIT" => OrderType.LIMIT,
                "MARKET" => OrderType.MARKET,
                _ => OrderType.UNKNOWN
            };
        }

        /// <summary>
        /// Stop variants collapse into their base client type, for example STOP_LIMIT gives LIMIT;
        /// any other unlisted order type is logged and gives UNKNOWN.
        /// </summary>
        public ClientOrderType GetClientOrderType(OrderType orderType)
        {
            switch (orderType)
            {
                case OrderType.UNKNOWN: return ClientOrderType.UNKNOWN;
                case OrderType.LIMIT:
                case OrderType.STOP_LIMIT: return ClientOrderType.LIMIT;
                case OrderType.MARKET:
                case OrderType.STOP_MARKET: return ClientOrderType.MARKET;
                default:
                    LandeRoUtils.MTLog(MTLogLevel.DEBUG, $"GetOrderType | unknown orderType");
                    return ClientOrderType.UNKNOWN;
            }
        }

        /// <summary>
        /// The result depends only on clientOrderType. LIMIT and MARKET both use GTC, and any other
        /// client type falls back to a LIMIT order with an UNKNOWN time in force.
        /// </summary>
        public void GetOrderProperties(MarketType marketType, ClientOrderType clientOrderType, out OrderType orderType, out TimeInForce timeInForce)
        {
            switch (clientOrderType)
            {
                case ClientOrderType.LIMIT:
                    orderType = OrderType.LIMIT;
                    timeInForce = TimeInForce.GTC;
                    break;

                case ClientOrderType.MARKET:
                    orderType = OrderType.MARKET;
                    timeInForce = TimeInForce.GTC;
                    break;

                default:
                    orderType = OrderType.LIMIT;
                    timeInForce = TimeInForce.UNKNOWN;
                    break;


            }

        }

        public PositionSide GetPositionSideFromString(string value)
        {

            var strUp = string.IsNullOrEmpty(value) ? "" : value.ToUpper();

            return strUp switch
            {
                "BOTH" => PositionSide.BOTH,
                "LONG" => PositionSide.LONG,
                "SHORT" => PositionSide.SHORT,
                _ => PositionSide.UNKNOWN
            };
        }

        /// <summary>
        /// The market type does not affect the result. An interval missing from the table gives an
        /// empty string and false.
        /// </summary>
        public bool GetKlineIntervalString(KlineInterval klineInterval, out string result, MarketType marketType)
        {
            if (_klineIntervals.ContainsKey(klineInterval))
            {
                result = _klineIntervals[klineInterval];
                return true;
            }
            else
            {
                result = "";
                return false;
            }
        }

        /// <summary>
        /// The input is not read, so every string, including null, gives GTC.
        /// </summary>
        public TimeInForce GetTimeInForceFromString(string value)
        {
            return TimeInForce.GTC;
        }

        public void GetTPSLsettings(TakeProfitSettings takeProfitSettings, StopLossSettings stopLossSettings,
            out TakeProfitSettings outTakeProfit, out StopLossSettings outStopLoss, ChangeType changeType = ChangeType.TAKE_PROFIT)
        {
            // bybit doesn't support stop-loss
            outTakeProfit = new TakeProfitSettings(takeProfitSettings)
            {
                orderType = takeProfitSettings.orderType == OrderType.MARKET ? OrderType.MARKET : OrderType.LIMIT,
                status = TPSLStatus.REAL,
            };

            // Any stop-loss order type other than MARKET becomes LIMIT; for example STOP_MARKET
            // becomes LIMIT. The stop-loss is always marked VIRTUAL, while the take-profit is
            // marked REAL.
            outStopLoss = new StopLossSettings(stopLossSettings)
            {
                orderType = stopLossSettings.orderType == OrderType.MARKET ? OrderType.MARKET : OrderType.LIMIT,
                status = TPSLStatus.VIRTUAL,
            };

            // These ref locals point at the isOn flags of the output settings, so the tuple
            // assignment below writes the new flags straight into outTakeProfit and outStopLoss.
            ref var tpOut = ref outTakeProfit.isOn;
            ref var slOut = ref outStopLoss.isOn;

            // The table keeps a stop-loss on only while the take-profit is on. Input (TAKE_PROFIT,
            // tp off, sl on) gives both off, because switching off the take-profit removes the
            // stop-loss. Input (STOP_LOSS, tp off, sl on) gives both on, because switching on the
            // stop-loss also enables the take-profit.
            var tpIn = takeProfitSettings.isOn;
            var slIn = stopLossSettings.isOn;

            (tpOut, slOut) = (changeType, tpIn, slIn) switch
            {
                (ChangeType.TAKE_PROFIT, false, true) => (false, false),

                (ChangeType.STOP_LOSS, false, true) => (true, true),

                (_, true, true) => (true, true),
                (_, true, false) => (true, false),
                (_, false, false) => (false, false),
            };
        }

        /// <summary>
        /// These four getters return the stored lists themselves rather than copies.
        /// </summary>
        public List<MarketType> GetValidMarkets() {
            return _marketTypes;
        }

        public List<MarketType> GetFundingValidMarkets() {
            return _fundingMarketTypes;
        }

        public List<OrderType> GetValidSlOrderTypes() {
            return _slOrderTypes;
        }

        public List<ClientOrderType> GetValidClientOrderTypes() {
            return _clientOrderTypes;
        }

        /// <summary>
        /// This is a linear scan of _marketTypes, so only SPOT and FUTURES give true.
        /// </summary>
        public bool IsMarketValid(MarketType marketType)
        {
            foreach (var validMarket in _marketTypes)
            {
                if (validMarket == marketType)
                    return true;
            }

            return false;
        }

        public string GetDefaultSymbol(MarketType marketType)
        {
            return "btcusdt";
        }
        
        /// <summary>
        /// The HMAC-SHA256 of key is computed with the UTF-8 bytes of secretKey and written as
        /// lowercase hex, two characters per byte. The 32-byte hash therefore always gives a
        /// 64-character string.
        /// </summary>
        public string CreateSignature(string secretKey, string key)
        {
            var hashMaker = new HMACSHA256(Encoding.UTF8.GetBytes(secretKey));
            var hash = hashMaker.ComputeHash(Encoding.UTF8.GetBytes(key));
            var stringBuilder = new StringBuilder(hash.Length * 2);
            foreach (var b in hash)
                stringBuilder.AppendFormat("{0:x2}", b);

            return stringBuilder.ToString();
        }

        public bool WasCreatedByThisInstance(string clientOrderId, string coreInstanceID)
        {
            // A non-empty signature means the ID has at least AlgorithmSignaturePosition
            // characters, so the index read below is within range.
            var algSignature = GetAlgSignatureFromClientOrderId(clientOrderId);

            // empty signature means no it was not created by any algorithms.
            if (String.IsNullOrEmpty(algSignature))
                return false;

            // check if created in current instance
            return clientOrderId[AlgorithmSignaturePosition - 3] == coreInstanceID[0];
        }

        public string GetAlgSignatureFromClientOrderId(string clientOrderId)
        {
            // IDs shorter than 8 characters cannot hold a signature, so they give an empty string,
            // which WasCreatedByThisInstance treats as not created by an algorithm.
            if (string.IsNullOrEmpty(clientOrderId) || clientOrderId.Length < AlgorithmSignaturePosition)
                return "";

            // This takes the two characters just before the position, so "abcdefghij" gives "gh".
            return clientOrderId.Substring(AlgorithmSignaturePosition - 2, 2);
        }

        public int GetDepthFrequency(MarketType marketType, bool useHighFrequency)
        {
            // The same 100-millisecond depth interval is returned whatever the market type or
            // high-frequency flag.
            return 100;
        }

        public bool TryGetSpotEquivalentSymbol(string symbol, out string equivalentSymbol)
        {
            // The symbol is returned unchanged and reported as found, so spot and derivative
            // symbols are treated as sharing names.
            equivalentSymbol = symbol;
            return true;
        }

        #endregion
    }
}
