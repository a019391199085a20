/*
 * Loads instruments and last-trade prices over HTTP for spot, perpetual swap and dated futures
 * markets. The swap and dated futures markets are stored under FUTURES and DELIVERY. For these
 * contracts the base and quote assets are taken from contract fields that depend on whether the
 * contract is inverse. Prices come from ticker endpoints, which take either an instrument id or an
 * underlying.
 */
using TorviNex.Exchanges.Binance;
using TorviNex.Exchanges.OKX;
using TorviNex.Types;
using LandeRo;
using LandeRo.Types;
using Newtonsoft.Json;

namespace TorviNex.Exchanges.OKEx;

public class OKExchange : Exchange
{
    #region Implementation of IExchange

    /// <summary>
    /// One host serves every market, and endpoint paths add the instrument type.
    /// </summary>
    protected override Dictionary<MarketType, string> BaseAddress { get; set; } = new()
    {
        { MarketType.SPOT, "https://www.okx.com/api/v5" },
        { MarketType.FUTURES, "https://www.okx.com/api/v5" },
        { MarketType.DELIVERY, "https://www.okx.com/api/v5" },
    };

    protected override Dictionary<MarketType, string> EndPointMarkPrice { get; set; } = new()
    {
        { MarketType.SPOT, "/market/ticker?instId=" },
        { MarketType.FUTURES, "/market/tickers?instType=SWAP&uly=" },
        { MarketType.DELIVERY, "/market/tickers?instType=FUTURES&uly=" }
    };

    protected override Dictionary<MarketType, string> EndPointSymbolsInfo { get; set; } = new()
    {
        { MarketType.SPOT, "/public/instruments?instType=SPOT" },
        { MarketType.FUTURES, "/public/instruments?instType=SWAP" },
        { MarketType.DELIVERY, "/public/instruments?instType=FUTURES" }
    };

    public OKExchange() : base(new HashSet<MarketType>() { MarketType.SPOT },
        new HashSet<MarketType>()
        {
            MarketType.SPOT,
            MarketType.FUTURES,
            MarketType.DELIVERY,
        })
    {
    }

    /// <summary>
    /// Markets are fetched one after another. An exception, including a null response body, ends
    /// the loop and is written to the console.
    /// </summary>
    protected override void LoadSymbols()
    {
        try
        {
            foreach (MarketType market in Markets)
            {
                HashSet<Symbol> marketSymbols = new();

                OKExchangeInfo? exchangeInfo = JsonConvert.DeserializeObject<OKExchangeInfo>(_httpClient.GetStringAsync(BaseAddress[market] + EndPointSymbolsInfo[market]).Result);

                foreach (Datum symbol in exchangeInfo?.Symbols!)
                {
                    marketSymbols.Add(new Symbol()
                    {
                        SymbolName = symbol.instId,
                        BaseAsset = market is MarketType.DELIVERY or MarketType.FUTURES ? string.Equals(symbol.ctType, "inverse", StringComparison.InvariantCultureIgnoreCase) ? symbol.settleCcy : symbol.ctValCcy : symbol.baseCcy,
                        QuoteAsset = market is MarketType.DELIVERY or MarketType.FUTURES ? string.Equals(symbol.ctType, "inverse", StringComparison.InvariantCultureIgnoreCase) ? symbol.ctValCcy : symbol.settleCcy : symbol.quoteCcy
                    });
                }
                // An empty result keeps the previous symbol set.
                if (marketSymbols != null && marketSymbols.Any())
                {
                    _symbols[market] = marketSymbols;
                }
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
            // A symbol such as "btc-usdt-swap" becomes "BTC-USDT", which is the form the
            // underlying filter takes.
            var address = BaseAddress[marketType] + EndPointMarkPrice[marketType] + symbol.Replace("-SWAP", null, StringComparison.InvariantCultureIgnoreCase).ToUpper();
            OKXSymbolPrice? result = JsonConvert.DeserializeObject<OKXSymbolPrice>(_httpClient.GetStringAsync(address).Result);
            if (result?.data?.Count > 0)
            {
                // Uses the first ticker's own instrument id and its last traded price.
                symbolPrice = new SymbolPrice(result.data[0].instId, result.data[0].last);
                return true;
            }
            else
            {
                symbolPrice = null;
                return false;
            }
        }
        catch
        {
            // Failures are logged and reported as false, with symbolPrice left null.
            MTLogger.Error($"Failed to load OKX mark price for {symbol.ToUpper()} on {marketType}");
            return false;
        }
    }

    #endregion
}
