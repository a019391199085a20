/*
 * Mark prices and symbol lists for spot, futures and delivery markets, fetched over HTTP. Each
 * market type has a base address and endpoint paths, and the JSON responses are mapped with
 * Newtonsoft.Json into the shared Symbol and SymbolPrice types.
 */
using TorviNex.Types;
using LandeRo;
using LandeRo.Types;
using Newtonsoft.Json;

namespace TorviNex.Exchanges.Binance
{
    public class BinanceExchange : Exchange
    {
        #region Implementation of IExchange

        /// <summary>
        /// Host per market type. Endpoint paths below are appended directly to it.
        /// </summary>
        protected override Dictionary<MarketType, string> BaseAddress { get; set; } = new()
        {
            { MarketType.SPOT, "https://api.binance.com" },
            { MarketType.FUTURES, "https://fapi.binance.com" },
            { MarketType.DELIVERY, "https://dapi.binance.com" }
        };

        protected override Dictionary<MarketType, string> EndPointMarkPrice { get; set; } = new()
        {
            { MarketType.SPOT, "/api/v1/ticker/price?symbol=" },
            { MarketType.FUTURES, "/fapi/v1/ticker/price?symbol=" },
            { MarketType.DELIVERY, "/dapi/v1/ticker/price?symbol=" }
        };

        protected override Dictionary<MarketType, string> EndPointSymbolsInfo { get; set; } = new()
        {
            { MarketType.SPOT, "/api/v3/exchangeInfo" },
            { MarketType.FUTURES, "/fapi/v1/exchangeInfo" },
            { MarketType.DELIVERY, "/dapi/v1/exchangeInfo" }
        };

        public BinanceExchange() : base(new HashSet<MarketType>
            {
                MarketType.DELIVERY,
                MarketType.SPOT,
                MarketType.FUTURES
            }, new HashSet<MarketType>
            {
                MarketType.DELIVERY,
                MarketType.SPOT,
                MarketType.FUTURES
            })
        {
        }

        /// <summary>
        /// Fetches each market in turn, blocking on every request.
        /// </summary>
        protected override void LoadSymbols()
        {
            try
            {
                foreach (MarketType market in Markets)
                {
                    var address = BaseAddress[market] + EndPointSymbolsInfo[market];
                    // A null result keeps the previous set. An exception ends the loop, so later
                    // markets keep their old symbols.
                    _symbols[market] = JsonConvert.DeserializeObject<BinanceExchangeInfo>(_httpClient.GetStringAsync(address).Result)?.Symbols ?? _symbols[market];
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        public override bool TryGetPrice(string symbol, MarketType marketType, out SymbolPrice? symbolPrice)
        {
            symbolPrice = null;
            try
            {
                // Request URL is base plus endpoint plus the uppercased symbol.
                var address = BaseAddress[marketType] + EndPointMarkPrice[marketType] + symbol.ToUpper();
                var answer = _httpClient.GetStringAsync(address).Result;
                // The delivery endpoint answers with an array, so its first element is used. Other
                // markets return a single object.
                symbolPrice = marketType == MarketType.DELIVERY ? JsonConvert.DeserializeObject<List<SymbolPrice>>(answer)?.FirstOrDefault() : JsonConvert.DeserializeObject<SymbolPrice>(answer);
                return symbolPrice != null;
            }
            catch
            {
                MTLogger.Error($"Failed to load Binance mark price for {symbol.ToUpper()} on {marketType}");
                // Any network or parse failure is logged and reported as false, with symbolPrice
                // null.
                return false;
            }
        }

        #endregion
    }

    /// <summary>
    /// Symbol entry shared by the exchange classes. As a struct in a HashSet, entries with equal
    /// name and assets collapse into one.
    /// </summary>
    public struct Symbol
    {
        [JsonProperty(PropertyName = "symbol")] public string SymbolName { get; set; }
        [JsonProperty(PropertyName = "baseAsset")] public string BaseAsset { get; set; }
        [JsonProperty(PropertyName = "quoteAsset")] public string QuoteAsset { get; set; }
    }

    public class BinanceExchangeInfo
    {
        /// <summary>
        /// Filled from the "symbols" field, since Newtonsoft matches property names without regard
        /// to case when there is no exact match.
        /// </summary>
        public HashSet<Symbol> Symbols { get; set; }
    }
}
