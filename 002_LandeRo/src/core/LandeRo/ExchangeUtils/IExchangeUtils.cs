using System;
using System.Collections.Generic;
using LandeRo.Structs;
using LandeRo.Types;

namespace LandeRo.Utils
{
    /// <summary>
    /// Per-exchange constants and translations between exchange strings and core enums. Each
    /// exchange supplies one implementation.
    /// </summary>
    public interface IExchangeUtils
    {
        public ExchangeType ExchangeType { get; }
        /// <summary>
        /// The enum name upper-cased, e.g. ExchangeType.BYBIT gives "BYBIT". Invariant culture
        /// keeps the ID the same under every locale.
        /// </summary>
        public string CoreConfigID => ExchangeType.ToString().ToUpperInvariant();
        public string BrokerID { get; }

        public int MaxDecimals { get; }
        public int DefaultLeverageValue { get; }

        /// <summary>
        /// In BybitExchangeUtils this index ends the two-character algorithm signature inside a
        /// client order id. The instance marker sits one character before the signature.
        /// </summary>
        public int AlgorithmSignaturePosition { get; }

        public string DefaultAsset { get; }
        public string BalanceTotalAsset { get; }
        public DustSettings DustSettings { get; }
        /// <summary>
        /// BybitExchangeUtils does not supply this, so calling it on that implementation throws
        /// NotSupportedException.
        /// </summary>
        public short GetDefaultMaxApiLimit(MarketType marketType) => throw new NotSupportedException();

        public List<MarketType> GetValidMarkets();
        public List<MarketType> GetFundingValidMarkets();
        public List<OrderType> GetValidSlOrderTypes();
        public List<ClientOrderType> GetValidClientOrderTypes();
        public string GetDefaultSymbol(MarketType marketType);


        public bool IsMarketValid(MarketType marketType);

        /// <summary>
        /// Searches for exchanges specific of representation of KlineInterval timeInterval value.
        /// </summary>
        /// <param name="marketType"></param>
        /// <param name="klineInterval"></param>
        /// <returns></returns>
        public bool GetKlineIntervalString(KlineInterval klineInterval, out string result, MarketType marketType = MarketType.UNKNOWN);


        /// <summary>
        /// Processeses TP and SL settings as the exchange demands based on the order type of SL and TP.
        /// For example, bybit doesn't support regular stop-loss (with the order that executes lower than current price)
        /// which Binance futures has. So this method will alter the stop loss settings (if demanded).
        /// </summary>
        /// <param name="takeProfitSettings"></param>
        /// <param name="stopLossSettings"></param>
        public void GetTPSLsettings(TakeProfitSettings takeProfitSettings, StopLossSettings stopLossSettings,
            out TakeProfitSettings outTakeProfit, out StopLossSettings outStopLoss, ChangeType changeType = ChangeType.TAKE_PROFIT);
        /// <summary>
        /// The Bybit parsers return an UNKNOWN member for unrecognised strings instead of throwing.
        /// </summary>
        public OrderStatus GetOrderStatusFromString(string value);

        public OrderType GetOrderTypeFromString(string value);

        public ClientOrderType GetClientOrderType(OrderType orderType);

        /// <summary>
        /// Gets a common pair of OrderType and TimeInForce values to use in an order
        /// that corresponds as close as possible to a given ClientOrderType.
        /// </summary>
        /// <param name="marketType"></param>
        /// <param name="clientOrderType"></param>
        /// <param name="timeInForce"></param>
        public void GetOrderProperties(MarketType marketType, ClientOrderType clientOrderType, 
            out OrderType orderType, out TimeInForce timeInForce);

        public TimeInForce GetTimeInForceFromString(string value);

        public MarginType GetMarginTypeFromString(string value);

        public PositionSide GetPositionSideFromString(string value);

        /// <summary>
        /// Converts a futures/derivatives symbol to its spot equivalent.
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="equivalentSymbol"></param>
        /// <returns>True if an equivalent spot symbol was found, false otherwise.</returns>
        public bool TryGetSpotEquivalentSymbol(string symbol, out string equivalentSymbol);

        /// <summary>
        /// The Bybit lookups return null for a market type that has no key.
        /// </summary>
        public string GetMarketLocKey(MarketType marketType);
        public string GetMarketAbbrLocKey(MarketType marketType);
        public string GetMarketTooltipLocKey(MarketType marketType);

        /// <summary>
        /// Creates a signature to append to a client order id based on the secret key and key specific to the instance of MoonTrader.
        /// </summary>
        /// <param name="secretKey"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public string CreateSignature(string secretKey, string key);

        /// <summary>
        /// Retrieves a algorithm signature from the client order id associated with an algorithms task
        /// and checks if task ids from MoonTrader and MoonTrader core instance are the same.
        /// </summary>
        /// <param name="clientOrderId"></param>
        /// <param name="coreInstanceID"></param>
        /// <returns></returns>
        public bool WasCreatedByThisInstance(string clientOrderId, string coreInstanceID);

        /// <summary>
        /// In BybitExchangeUtils this returns an empty string for null or too-short ids, and
        /// WasCreatedByThisInstance reads that as "not created by an algorithm".
        /// </summary>
        public string GetAlgSignatureFromClientOrderId(string clientOrderId);

        /// <summary>
        /// Returns value in milliseconds.
        /// </summary>
        /// <param name="marketType"></param>
        /// <returns></returns>
        public int GetDepthFrequency(MarketType marketType, bool useHighFrequency);
    }

}
