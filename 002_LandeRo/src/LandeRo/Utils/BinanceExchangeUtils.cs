/*
 * Supplies the exchange-specific settings and conversions behind IExchangeUtils: fixed constants,
 * lookup tables from internal enums to exchange interval strings and localization keys, and
 * parsers that turn the exchange's text fields into internal enums. The parsers upper-case their
 * input and send null, empty or unrecognized text to an UNKNOWN value. It also picks the order
 * type and time in force sent for each client order kind, and decides which of take-profit and
 * stop-loss goes out as a real order. It reads a two-character signature and an instance character
 * from client order ids, and sets depth frequencies and API limits per market.
 */
using LandeRo.Structs;
using LandeRo.Types;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace LandeRo.Utils
{
    public class BinanceExchangeUtils : IExchangeUtils
    {
        public ExchangeType ExchangeType => ExchangeType.BINANCE;
        public string BrokerID => "";
        public int MaxDecimals => 8;
        public string DefaultAsset => "usdt";
        public string BalanceTotalAsset => "total(usdt)";
        public int DefaultLeverageValue => 25;
        /// <summary>
        /// Client order ids must be at least this long to carry a signature, which sits at indices
        /// 12 and 13; the character at index 11 is compared with the instance id.
        /// </summary>
        public int AlgorithmSignaturePosition => 14;

        private readonly Uri _apiUri = new Uri("https://api.binance.com");

        /// <summary>
        /// Backs GetValidMarkets and IsMarketValid. MARGIN has localization keys but is not listed
        /// here, so IsMarketValid(MARGIN) returns false.
        /// </summary>
        private readonly List<MarketType> _marketTypes = new List<MarketType>
        {
            MarketType.SPOT,
            MarketType.FUTURES,
            MarketType.DELIVERY,
        };

        private readonly List<MarketType> _fundingMarketTypes = new List<MarketType>
        {
            MarketType.FUTURES,
            MarketType.DELIVERY,
        };

        private readonly List<ClientOrderType> _clientOrderTypes = new List<ClientOrderType>
        {
            ClientOrderType.LIMIT,
            ClientOrderType.POST_ONLY,
            ClientOrderType.STOP_LIMIT,
            ClientOrderType.STOP_MARKET,
            ClientOrderType.MARKET,
        };

        private readonly List<OrderType> _slOrderTypes = new List<OrderType>
        {
            OrderType.LIMIT,
            OrderType.STOP_LIMIT,
            OrderType.STOP_MARKET,
        };

        /// <summary>
        /// Holds the exchange interval strings for GetKlineIntervalString. I1 maps to one second
        /// and I1M, with a capital M, to one month, while I1m is one minute.
        /// </summary>
        private readonly Dictionary<KlineInterval, string> _klineIntervals = new Dictionary<KlineInterval, string>
        {
            { KlineInterval.I1, "1s" },
            { KlineInterval.I1m, "1m" },
            { KlineInterval.I3m, "3m" },
            { KlineInterval.I5m, "5m" },
            { KlineInterval.I15m, "15m" },
            { KlineInterval.I30m, "30m" },
            { KlineInterval.I1h, "1h" },
            { KlineInterval.I2h, "2h" },
            { KlineInterval.I4h, "4h" },
            { KlineInterval.I6h, "6h" },
            { KlineInterval.I12h, "12h" },
            { KlineInterval.I1d, "1d" },
            { KlineInterval.I3d, "3d" },
            { KlineInterval.I1w, "1w" },
            { KlineInterval.I1M, "1M" },
        };

        /// <summary>
        /// Lookups in these three tables return null for a market type missing from them, because
        /// TryGetValue leaves the out value at its default.
        /// </summary>
        private readonly Dictionary<MarketType, string> _marketLocKeys = new Dictionary<MarketType, string>
        {
            { MarketType.UNKNOWN, "mt-unknown-lbl" },
            { MarketType.SPOT, "mt-spot-lbl" },
            { MarketType.MARGIN, "mt-margin-lbl" },
            { MarketType.FUTURES, "mt-futures-lbl" },
            { MarketType.DELIVERY, "mt-delivery-lbl" },
        };

        private readonly Dictionary<MarketType, string> _marketTooltipLocKeys = new Dictionary<MarketType, string>
        {
            { MarketType.UNKNOWN, "mt-unknown-tt" },
            { MarketType.SPOT, "mt-spot-tt" },
            { MarketType.MARGIN, "mt-margin-tt" },
            { MarketType.FUTURES, "mt-futures-tt" },
            { MarketType.DELIVERY, "mt-delivery-tt" },
        };

        private readonly Dictionary<MarketType, string> _marketAbbrLocKeys = new Dictionary<MarketType, string>
        {
            { MarketType.UNKNOWN, "mt-unknown-abbr-lbl" },
            { MarketType.SPOT, "mt-spot-abbr-lbl" },
            { MarketType.MARGIN, "mt-margin-abbr-lbl" },
            { MarketType.FUTURES, "mt-futures-abbr-lbl" },
            { MarketType.DELIVERY, "mt-delivery-abbr-lbl" },
        };

        /// <summary>
        /// Dust is recognized and convertible on SPOT into ConvertToAsset, with
        /// ConvertTimesPerInterval set to one conversion per six-hour ConvertInterval.
        /// </summary>
        public DustSettings DustSettings { get; } = new DustSettings
        {
            IsDustRecognitionSupported = true,
            IsDustConvertSupported = true,
            DustMarketType = MarketType.SPOT,
            ConvertToAsset = "BNB",
            MainQuoteAssets = new[] { "BTC", "USDT", "BUSD" },
            ConvertTimesPerInterval = 1,
            ConvertInterval = TimeSpan.FromHours(6)
        };

        public MarginType GetMarginTypeFromString(string value)
        {
            // Upper-casing makes the match case-insensitive, so "cross" gives CROSS. Null or empty
            // text becomes "" and falls to UNKNOWN.
            return (string.IsNullOrEmpty(value) ? "" : value.ToUpper()) switch
            {
                "CROSS" => MarginType.CROSS,
                "ISOLATED" => MarginType.ISOLATED,
                _ => MarginType.UNKNOWN,
            };
        }
        public string GetMarketAbbrLocKey(MarketType marketType) {
            _marketAbbrLocKeys.TryGetValue(marketType, out var locKey);
            return locKey;
        }

        public string GetMarketLocKey(MarketType marketType)
        {
            _marketLocKeys.TryGetValue(marketType, out var locKey);
            return locKey;
        }

        public string GetMarketTooltipLocKey(MarketType marketType)
        {
            _marketTooltipLocKeys.TryGetValue(marketType, out var locKey);
            return locKey;
        }

        //enums
        public OrderStatus GetOrderStatusFromString(string value)
        {
            // Several exchange statuses collapse into CANCELED, so "expired_in_match" gives
            // CANCELED while plain "EXPIRED" keeps its own EXPIRED value.
            return (string.IsNullOrEmpty(value) ? "" : value.ToUpper()) switch
            {
                "NEW" => OrderStatus.NEW,
                "PARTIALLY_FILLED" => OrderStatus.PARTIALLY_FILLED,
                "FILLED" => OrderStatus.FILLED,
                "CANCELED" or "EXPIRED_IN_MATCH" or "TRADE_PREVENTION" => OrderStatus.CANCELED,
                "REJECTED" => OrderStatus.REJECTED,
                "EXPIRED" => OrderStatus.EXPIRED,
                _ => OrderStatus.UNKNOWN,
            };
        }

        public OrderType GetOrderTypeFromString(string value)
        {
            // Stop-loss names fold into STOP_LIMIT or STOP_MARKET, and take-profit and
            // trailing-stop types become UNMANAGED. For example, "STOP_LOSS" gives STOP_MARKET and
            // "TAKE_PROFIT_LIMIT" gives UNMANAGED.
            return (string.IsNullOrEmpty(value) ? "" : value.ToUpper()) switch
            {
                "LIMIT" => OrderType.LIMIT,
                "MARKET" => OrderType.MARKET,
                "STOP" or "STOP_LOSS_LIMIT" => OrderType.STOP_LIMIT,
                "STOP_LOSS" or "STOP_MARKET" => OrderType.STOP_MARKET,
                "LIMIT_MAKER" => OrderType.LIMIT_MAKER,
                "LIQUIDATION" => OrderType.LIQUIDATION,
                "TAKE_PROFIT" or "TAKE_PROFIT_LIMIT" or "TAKE_PROFIT_MARKET" or "TRAILING_STOP_MARKET" => OrderType.UNMANAGED,
                _ => OrderType.UNKNOWN,
            };
        }

        /// <summary>
        /// Only LIMIT, MARKET, STOP_LIMIT and STOP_MARKET have client counterparts. LIMIT_MAKER,
        /// LIQUIDATION, UNMANAGED and any other type except UNKNOWN log a debug message and return
        /// UNKNOWN, so a POST_ONLY order sent on SPOT as LIMIT_MAKER maps back to UNKNOWN.
        /// </summary>
        public ClientOrderType GetClientOrderType(OrderType orderType)
        {
            switch (orderType)
            {
                case OrderType.UNKNOWN:                
                    return ClientOrderType.UNKNOWN;
                case OrderType.LIMIT:
                    return ClientOrderType.LIMIT;
                case OrderType.MARKET:
                    return ClientOrderType.MARKET;
                case OrderType.STOP_LIMIT:
                    return ClientOrderType.STOP_LIMIT;
                case OrderType.STOP_MARKET:
                    return ClientOrderType.STOP_MARKET;
                default:
                    LandeRoUtils.MTLog(MTLogLevel.DEBUG, "GetOrderType | unknown orderType");
                    return ClientOrderType.UNKNOWN;
            }
        }

        /// <summary>
        /// The four plain kinds keep their own order type with GTC. POST_ONLY becomes LIMIT with
        /// GTX on FUTURES, and LIMIT_MAKER with UNKNOWN time in force on every other market,
        /// DELIVERY included. An unhandled kind gets LIMIT with UNKNOWN.
        /// </summary>
        public void GetOrderProperties(MarketType marketType, ClientOrderType clientOrderType, out OrderType orderType, out TimeInForce timeInForce)
        {
            switch (clientOrderType)
            {
                case ClientOrderType.MARKET:
                    orderType = OrderType.MARKET;
                    timeInForce = TimeInForce.GTC;
                    break;
                case ClientOrderType.LIMIT:
                    orderType = OrderType.LIMIT;
                    timeInForce = TimeInForce.GTC;
                    break;
                case ClientOrderType.STOP_LIMIT:
                    orderType = OrderType.STOP_LIMIT;
                    timeInForce = TimeInForce.GTC;
                    break;
                case ClientOrderType.STOP_MARKET:
                    orderType = OrderType.STOP_MARKET;
                    timeInForce = TimeInForce.GTC;
                    break;
                case ClientOrderType.POST_ONLY:
                    orderType = marketType == MarketType.FUTURES ? OrderType.LIMIT : OrderType.LIMIT_MAKER;
                    timeInForce = marketType == MarketType.FUTURES ? TimeInForce.GTX : TimeInForce.UNKNOWN;
                    break;
                default:
                    orderType = OrderType.LIMIT;
                    timeInForce = TimeInForce.UNKNOWN;
                    break;
            }
        }

        public PositionSide GetPositionSideFromString(string value)
        {
            return (string.IsNullOrEmpty(value) ? "" : value.ToUpper()) switch
            {
                "BOTH" => PositionSide.BOTH,
                "LONG" => PositionSide.LONG,
                "SHORT" => PositionSide.SHORT,
                _ => PositionSide.UNKNOWN,
            };
        }

        /// <summary>
        /// The market type is ignored. An interval missing from the table gives false and an empty
        /// string.
        /// </summary>
        public bool GetKlineIntervalString(KlineInterval klineInterval, out string result, MarketType _)
        {
            if (_klineIntervals.ContainsKey(klineInterval))
            {
                result = _klineIntervals[klineInterval];
                return true;
            }

            result = "";
            return false;
        }

        public TimeInForce GetTimeInForceFromString(string value)
        {
            // "gtx" and "GTX" both give GTX, and unmatched text gives UNKNOWN.
            return (string.IsNullOrEmpty(value) ? "" : value.ToUpper()) switch
            {
                "GTC" => TimeInForce.GTC,
                "IOC" => TimeInForce.IOC,
                "FOK" => TimeInForce.FOK,
                "GTX" => TimeInForce.GTX,
                _ => TimeInForce.UNKNOWN,
            };
        }

        /// <summary>
        /// Marks one leg REAL and the other VIRTUAL, checking the branches in order. A disabled
        /// stop-loss wins even when take-profit is off too, giving a REAL LIMIT take-profit. A
        /// disabled take-profit makes the stop-loss REAL and forces STOP_LIMIT. Combinations that
        /// match no branch keep the statuses and order types the new settings objects were built
        /// with.
        /// </summary>
        public void GetTPSLsettings(TakeProfitSettings takeProfitSettings, StopLossSettings stopLossSettings, 
            out TakeProfitSettings outTakeProfit, out StopLossSettings outStopLoss, ChangeType changedType = ChangeType.TAKE_PROFIT)
        {
            outTakeProfit = new TakeProfitSettings(takeProfitSettings);
            outStopLoss = new StopLossSettings(stopLossSettings);

            if (!stopLossSettings.isOn)
            {
                outTakeProfit.status = TPSLStatus.REAL;
                outStopLoss.status = TPSLStatus.VIRTUAL;
                outTakeProfit.orderType = OrderType.LIMIT;
            }
            else if (!takeProfitSettings.isOn)
            {
                outStopLoss.status = TPSLStatus.REAL;
                outTakeProfit.status = TPSLStatus.VIRTUAL;

                if (stopLossSettings.orderType != OrderType.STOP_LIMIT)
                    outStopLoss.orderType = OrderType.STOP_LIMIT;
            }

            else if (takeProfitSettings.orderType == OrderType.LIMIT && stopLossSettings.orderType == OrderType.LIMIT ||
                takeProfitSettings.orderType == OrderType.LIMIT && stopLossSettings.orderType == OrderType.MARKET)
            {
                // A LIMIT take-profit with a LIMIT or MARKET stop-loss goes out as the real order.
                outTakeProfit.status = TPSLStatus.REAL;
                outStopLoss.status = TPSLStatus.VIRTUAL;
            }
            else if ((takeProfitSettings.orderType == OrderType.MARKET && stopLossSettings.orderType == OrderType.STOP_LIMIT) ||
                (takeProfitSettings.orderType == OrderType.MARKET && stopLossSettings.orderType == OrderType.STOP_MARKET) ||
                (takeProfitSettings.orderType == OrderType.LIMIT && stopLossSettings.orderType == OrderType.STOP_LIMIT) ||
                (takeProfitSettings.orderType == OrderType.LIMIT && stopLossSettings.orderType == OrderType.STOP_MARKET))
            {
                // A stop-type stop-loss is placed for real, while a MARKET or LIMIT take-profit
                // stays virtual.
                outTakeProfit.status = TPSLStatus.VIRTUAL;
                outStopLoss.status = TPSLStatus.REAL;
            }
            else if (takeProfitSettings.orderType == OrderType.MARKET && stopLossSettings.orderType == OrderType.LIMIT ||
                (takeProfitSettings.orderType == OrderType.MARKET && stopLossSettings.orderType == OrderType.MARKET))
            {
                // The LIMIT or MARKET stop-loss is sent as a STOP_LIMIT. For example, TP MARKET
                // with SL MARKET gives a REAL STOP_LIMIT stop-loss and a VIRTUAL take-profit.
                outStopLoss.orderType = OrderType.STOP_LIMIT;
                outStopLoss.status = TPSLStatus.REAL;
                outTakeProfit.status = TPSLStatus.VIRTUAL;
            }
        }

        /// <summary>
        /// These getters hand out the field lists themselves, so changes made by a caller are seen
        /// by every later call and by IsMarketValid.
        /// </summary>
        public List<MarketType> GetValidMarkets()
        {
            return _marketTypes;
        }

        public List<MarketType> GetFundingValidMarkets()
        {
            return _fundingMarketTypes;
        }

        public List<OrderType> GetValidSlOrderTypes()
        {
            return _slOrderTypes;
        }

        public List<ClientOrderType> GetValidClientOrderTypes()
        {
            return _clientOrderTypes;
        }

        //symbols
        public string GetDefaultSymbol(MarketType marketType)
        {
            // Returns the same symbol for every market type.
            return "btcusdt";
        }

        //common
        public bool IsMarketValid(MarketType marketType)
        {
            foreach (var item in _marketTypes)
            {
                if (item == marketType)
                    return true;
            }

            return false;
        }

        public string CreateSignature(string arg1, string arg2)
        {
            return "WRONG-SIGNATURE-STUB";
        }

        public bool WasCreatedByThisInstance(string clientOrderId, string coreInstanceID)
        {
            // An id without a readable signature never counts as this instance's. Otherwise index
            // 11 is compared with the first character of coreInstanceID, so an id with 'a' at
            // index 11 matches instance "a7".
            var signature = GetAlgSignatureFromClientOrderId(clientOrderId);
            if (string.IsNullOrEmpty(signature))
                return false;

            return clientOrderId[AlgorithmSignaturePosition - 3] == coreInstanceID[0];
        }

        public string GetAlgSignatureFromClientOrderId(string clientOrderId)
        {
            // Ids shorter than 14 characters give an empty string, and a 14-character id yields
            // its last two characters, at indices 12 and 13.
            if (string.IsNullOrEmpty(clientOrderId) || clientOrderId.Length < AlgorithmSignaturePosition)
                return "";

            return clientOrderId.Substring(AlgorithmSignaturePosition - 2, 2);
        }

        public int GetDepthFrequency(MarketType marketType, bool useHighFrequency)
        {
            // useHighFrequency gives 100 on any market. Otherwise SPOT and MARGIN get 1000,
            // FUTURES and DELIVERY get 500, and other markets get 100.
            return marketType switch
            {
                MarketType.SPOT or MarketType.MARGIN => useHighFrequency ? 100 : 1000,
                MarketType.FUTURES or MarketType.DELIVERY => useHighFrequency ? 100 : 500,
                _ => 100
            };
        }

        public short GetDefaultMaxApiLimit(MarketType marketType)
        {
            // Only the four trading markets have limits, and UNKNOWN or any other value throws
            // ArgumentException.
            return marketType switch
            {
                MarketType.SPOT or MarketType.MARGIN => 6000,
                MarketType.FUTURES or MarketType.DELIVERY => 2400,
                _ => throw new ArgumentException($"Unexpected value: {marketType}", nameof(marketType)),
            };
        }

        public bool TryGetSpotEquivalentSymbol(string symbol, out string equivalentSymbol)
        {
            // Binance has same SPOT and FUTURES symbols
            equivalentSymbol = symbol;
            // Always succeeds, returning the symbol unchanged as its own spot equivalent.
            return true;
        }
    }
}
