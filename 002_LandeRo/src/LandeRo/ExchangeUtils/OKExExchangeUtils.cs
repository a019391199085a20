/*
 * Translates between the exchange's text values and the program's order, market, position and
 * margin enums, and supplies fixed per-exchange settings through IExchangeUtils. Most members are
 * stateless lookups: the string parsers upper-case their input, treat null as empty and fall back
 * to an UNKNOWN value, the localisation getters return null for unmapped markets, and the list
 * getters return the readonly fields themselves. Client order ids are read by position, with a
 * two-character signature ending at AlgorithmSignaturePosition and one instance character just
 * before it. CreateSignature returns a Base64 HMAC-SHA256 digest.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using LandeRo.Structs;
using LandeRo.Types;

namespace LandeRo.Utils
{
    public class OKExExchangeUtils : IExchangeUtils
    {
        private readonly Uri _apiUri = new Uri("https://www.okex.com");

        /// <summary>
        /// Markets that IsMarketValid accepts; MARGIN has localisation keys below but is absent
        /// here, so it is reported as invalid.
        /// </summary>
        private readonly List<MarketType> _marketTypes = new()
        {
            MarketType.SPOT,
            MarketType.FUTURES,
            MarketType.DELIVERY
        };

        private readonly List<MarketType> _fundingMarketTypes = new()
        {
            MarketType.FUTURES
        };

        private readonly List<ClientOrderType> _clientOrderTypes = new()
        {
            ClientOrderType.LIMIT,
            ClientOrderType.MARKET,
        };

        private readonly List<OrderType> _slOrderTypes = new()
        {
            OrderType.STOP_LIMIT,
            OrderType.STOP_MARKET
        };

        /// <summary>
        /// Minute codes use a lowercase "m" and the month code an uppercase "M", so MINUTE_1 gives
        /// "1m" while MONTH_1 gives "1M"; the case must be kept.
        /// </summary>
        private readonly Dictionary<KlineInterval, string> _klineIntervals = new()
        {
            {KlineInterval.MINUTE_1, "1m"},
            {KlineInterval.MINUTE_3, "3m"},
            {KlineInterval.MINUTE_5, "5m"},
            {KlineInterval.MINUTE_15, "15m"},
            {KlineInterval.MINUTE_30, "30m"},
            {KlineInterval.HOUR_1, "1H"},
            {KlineInterval.HOUR_2, "2H"},
            {KlineInterval.HOUR_4, "4H"},
            {KlineInterval.HOUR_6, "6H"},
            {KlineInterval.HOUR_12, "12H"},
            {KlineInterval.DAY_1, "1D"},
            {KlineInterval.DAY_3, "3D" },
            {KlineInterval.WEEK_1, "1W"},
            {KlineInterval.MONTH_1, "1M"}
        };

        /// <summary>
        /// Only these five market types have keys; any other value makes the matching getter return
        /// null.
        /// </summary>
        private readonly Dictionary<MarketType, string> _marketLocKeys = new()
        {
            {MarketType.UNKNOWN, "mt-unknown-lbl"},
            {MarketType.SPOT, "mt-okx-spot-lbl" },
            {MarketType.MARGIN, "mt-okx-margin-lbl" },
            {MarketType.FUTURES, "mt-okx-futures-lbl" },
            {MarketType.DELIVERY, "mt-okx-delivery-lbl" }
        };

        private readonly Dictionary<MarketType, string> _marketTooltipLocKeys = new()
        {
            {MarketType.UNKNOWN, "mt-unknown-tt"},
            {MarketType.SPOT, "mt-okx-spot-tt" },
            {MarketType.MARGIN, "mt-okx-margin-tt" },
            {MarketType.FUTURES, "mt-okx-futures-tt" },
            {MarketType.DELIVERY, "mt-okx-delivery-tt" }
        };

        private readonly Dictionary<MarketType, string> _marketAbbrLocKeys = new()
        {
            {MarketType.UNKNOWN, "mt-unknown-abbr-lbl"},
            {MarketType.SPOT, "mt-okx-spot-abbr-lbl" },
            {MarketType.MARGIN, "mt-okx-margin-abbr-lbl" },
            {MarketType.FUTURES, "mt-okx-futures-abbr-lbl" },
            {MarketType.DELIVERY, "mt-okx-delivery-abbr-lbl" }
        };

        public ExchangeType ExchangeType => ExchangeType.OKX;

        public string CoreConfigID => "OKEX";
        public string BrokerID => "";

        public int MaxDecimals => 14;

        public string DefaultAsset => "usdt";

        public string BalanceTotalAsset => "total(usdt)";

        /// <summary>
        /// Dust is recognised only on SPOT and not converted; the conversion fields are still
        /// filled in.
        /// </summary>
        public DustSettings DustSettings { get; } = new()
        {
            IsDustRecognitionSupported = true,
            IsDustConvertSupported = false,
            DustMarketType = MarketType.SPOT,
            ConvertToAsset = "OKB",
            MainQuoteAssets = new[] { "BTC", "USDT", "USDC" },
            ConvertTimesPerInterval = 6,
            ConvertInterval = TimeSpan.FromDays(1)
        };

        public int DefaultLeverageValue => 3;

        public int AlgorithmSignaturePosition => 20;

        public MarginType GetMarginTypeFromString(string value)
        {
            // Matching is case-insensitive because of ToUpper, so "cross" and "Cross" both give
            // CROSS, and null becomes "" and falls through to UNKNOWN.
            return (value?.ToUpper() ?? "") switch
            {
                "CROSS" => MarginType.CROSS,
                "ISOLATED" => MarginType.ISOLATED,
                _ => MarginType.UNKNOWN
            };
        }

        public string GetMarketAbbrLocKey(MarketType marketType)
        {
            // A missing key leaves key as the default for string, so the result is null rather
            // than an exception.
            _marketAbbrLocKeys.TryGetValue(marketType, out var key);

            return key;
        }

        public string GetMarketLocKey(MarketType marketType)
        {
            _marketLocKeys.TryGetValue(marketType, out var key);

            return key;
        }

        public string GetMarketTooltipLocKey(MarketType marketType)
        {
            _marketTooltipLocKeys.TryGetValue(marketType, out var key);

            return key;
        }

        public OrderStatus GetOrderStatusFromString(string value)
        {
            // The exchange's "live" state is what maps to NEW; every unrecognised or null value
            // gives UNKNOWN.
            return (value?.ToUpper() ?? "") switch
            {
                "LIVE" => OrderStatus.NEW,
                "PARTIALLY_FILLED" => OrderStatus.PARTIALLY_FILLED,
                "FILLED" => OrderStatus.FILLED,
                "CANCELED" => OrderStatus.CANCELED,
                _ => OrderStatus.UNKNOWN
            };
        }

        public OrderType GetOrderTypeFromString(string value)
        {
            // Both liquidation kinds collapse into the single LIQUIDATION value, so the full or
            // partial distinction is lost after parsing.
            return (value?.ToUpper() ?? "") switch
            {
                "LIMIT" => OrderType.LIMIT,
                "MARKET" => OrderType.MARKET,
                "POST_ONLY" => OrderType.POST_ONLY,
                "FULL_LIQUIDATION" => OrderType.LIQUIDATION,
                "PARTIAL_LIQUIDATION" => OrderType.LIQUIDATION,
                _ => OrderType.UNKNOWN
            };
        }

        public ClientOrderType GetClientOrderType(OrderType orderType)
        {
            // Stop types map to the client type of their execution style, so STOP_LIMIT gives
            // LIMIT and STOP_MARKET gives MARKET; POST_ONLY, LIQUIDATION and any other type reach
            // the default branch, which logs and returns UNKNOWN.
            switch (orderType)
            {
                case OrderType.UNKNOWN:
                    return ClientOrderType.UNKNOWN;
                case OrderType.LIMIT:
                case OrderType.STOP_LIMIT:
                    return ClientOrderType.LIMIT;
                case OrderType.STOP_MARKET:
                case OrderType.MARKET:
                    return ClientOrderType.MARKET;
                default:
                    LandeRoUtils.MTLog(MTLogLevel.DEBUG, $"GetOrderType | unknown orderType");
                    return ClientOrderType.UNKNOWN;
            }
        }

        public void GetOrderProperties(MarketType marketType, ClientOrderType clientOrderType, out OrderType orderType,
            out TimeInForce timeInForce)
        {
            // marketType does not affect the result; LIMIT and MARKET both get GTC, and any other
            // client type still yields a LIMIT order type but with UNKNOWN time in force.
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
                    timeInForce = TimeInForce.UNKNOWN;
                    orderType = OrderType.LIMIT;
                    break;
            }
        }

        public PositionSide GetPositionSideFromString(string value)
        {
            return (value?.ToUpper() ?? "") switch
            {
                "NET" => PositionSide.BOTH,
                "LONG" => PositionSide.LONG,
                "SHORT" => PositionSide.SHORT,
                _ => PositionSide.UNKNOWN
            };
        }

        /// <summary>
        /// marketType is not consulted; for example HOUR_4 sets result to "4H" and returns true,
        /// and an unmapped interval sets result to "" and returns false.
        /// </summary>
        public bool GetKlineIntervalString(KlineInterval klineInterval, out string result, MarketType marketType)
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
            // The input is ignored and every value parses as GTC.
            return TimeInForce.GTC;
        }

        public void GetTPSLsettings(TakeProfitSettings takeProfitSettings, StopLossSettings stopLossSettings,
            out TakeProfitSettings outTakeProfit, out StopLossSettings outStopLoss,
            ChangeType changeType = ChangeType.TAKE_PROFIT)
        {
            // Copies both settings objects and normalises their order types: anything other than
            // MARKET, including stop types, becomes LIMIT. Take profit is marked REAL and stop
            // loss VIRTUAL.
            outTakeProfit = new TakeProfitSettings(takeProfitSettings)
            {
                orderType =
                    takeProfitSettings.orderType == OrderType.MARKET ? OrderType.MARKET : OrderType.LIMIT,
                status = TPSLStatus.REAL
            };

            outStopLoss = new StopLossSettings(stopLossSettings)
            {
                orderType =
                    stopLossSettings.orderType == OrderType.MARKET ? OrderType.MARKET : OrderType.LIMIT,
                status = TPSLStatus.VIRTUAL
            };

            // Ref locals let the tuple assignment below write straight into the isOn fields of the
            // two copies just built.
            ref bool takeProfitIsOn = ref outTakeProfit.isOn;
            ref bool stopLossIsOn = ref outStopLoss.isOn;

            (takeProfitIsOn, stopLossIsOn) = (changeType, takeProfitSettings.isOn, stopLossSettings.isOn) switch
            {
                (ChangeType.TAKE_PROFIT, false, true) => (false, false),
                (ChangeType.STOP_LOSS, false, true) => (true, true),
                (_, true, true) => (true, true),
                (_, true, false) => (true, false),
                (_, false, false) => (false, false)
            };
        }

        /// <summary>
        /// Returns the field itself, not a copy, so changes a caller makes to the list are seen by
        /// later calls and by IsMarketValid.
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

        public bool IsMarketValid(MarketType marketType)
        {
            foreach (var type in _marketTypes)
            {
                if (type == marketType) return true;
            }

            return false;
        }

        public string GetDefaultSymbol(MarketType marketType)
        {
            // Only FUTURES gets the "-swap" perpetual symbol; SPOT, MARGIN, DELIVERY and every
            // other type fall to "btc-usdt".
            return marketType switch
            {
                MarketType.FUTURES => "btc-usdt-swap",
                MarketType.MARGIN => "btc-usdt",
                _ => "btc-usdt",
            };
        }

        public string CreateSignature(string secretKey, string key)
        {
            // The secret and the message are both UTF-8 encoded before hashing, and the digest is
            // returned as Base64 text.
            var encryptor = new HMACSHA256(Encoding.UTF8.GetBytes(secretKey));

            return Convert.ToBase64String(encryptor.ComputeHash(Encoding.UTF8.GetBytes(key)));
        }

        public bool WasCreatedByThisInstance(string clientOrderId, string coreInstanceID)
        {
            // Ids shorter than AlgorithmSignaturePosition have no signature and are treated as
            // foreign.
            if (string.IsNullOrEmpty(GetAlgSignatureFromClientOrderId(clientOrderId)))
                return false;

            // With the position at 20, the instance marker is character index 17, just before the
            // signature at indices 18 and 19, and it is compared with the first character of
            // coreInstanceID.
            return clientOrderId[AlgorithmSignaturePosition - 3] == coreInstanceID[0];
        }

        public string GetAlgSignatureFromClientOrderId(string clientOrderId)
        {
            // For a 20-character id the signature is the last two characters; for longer ids it is
            // still taken from indices 18 and 19, not from the end.
            if (string.IsNullOrEmpty(clientOrderId) || clientOrderId.Length < AlgorithmSignaturePosition) return "";
            return clientOrderId.Substring(AlgorithmSignaturePosition - 2, 2);
        }

        public int GetDepthFrequency(MarketType marketType, bool useHighFrequency)
        {
            // The same 100 is returned whatever the market or the high-frequency flag.
            return 100;
        }

        public bool TryGetSpotEquivalentSymbol(string symbol, out string equivalentSymbol)
        {
            // Keeps the first two dash-separated parts, so "btc-usdt-swap" gives "btc-usdt" and
            // true. "btcusdt" or "-usdt" return false with the symbol unchanged.
            var symbolArr = symbol.Split("-");

            if (symbolArr.Length > 1 && !string.IsNullOrEmpty(symbolArr[0]) && !string.IsNullOrEmpty(symbolArr[1]))
            {
                equivalentSymbol = symbolArr[0] + "-" + symbolArr[1];
                return true;
            }
            else
            {
                equivalentSymbol = symbol;
                return false;
            }
        }
    }
}
