/*
 * Loads symbol lists and current prices over HTTP for spot and linear contract markets. One host
 * serves both markets, and a category query parameter picks between them. Instrument lists and
 * tickers both use the same response envelope, Result.List. Each entry is turned into the shared
 * Symbol type or into a SymbolPrice.
 */
using TorviNex.Exchanges.Binance;
using TorviNex.Types;
using LandeRo;
using LandeRo.Types;
using Newtonsoft.Json;

namespace TorviNex.Exchanges.ByBit;

public class ByBitExchange : Exchange
{
    #region Implementation of IExchange

    protected override Dictionary<MarketType, string> BaseAddress { get; set; } = new()
    {
        { MarketType.SPOT, "https://api.bybit.com/" },
        { MarketType.FUTURES, "https://api.bybit.com/" }
    };

    protected override Dictionary<MarketType, string> EndPointMarkPrice { get; set; } = new()
    {
        { MarketType.SPOT, "v5/market/tickers?category=spot&symbol=" },
        { MarketType.FUTURES, "v5/market/tickers?category=linear&symbol=" }
    };

    protected override Dictionary<MarketType, string> EndPointSymbolsInfo { get; set; } = new()
    {
        { MarketType.SPOT, "v5/market/instruments-info?category=spot" },
        { MarketType.FUTURES, "v5/market/instruments-info?category=linear" }
    };

    /// <summary>
    /// The first set contains only spot, while the second also includes futures.
    /// </summary>
    public ByBitExchange() : base(new HashSet<MarketType> { MarketType.SPOT },
        new HashSet<MarketType> { MarketType.SPOT, MarketType.FUTURES })
    {
    }

    /// <summary>
    /// Blocking fetch per market. An exception ends the loop, and its message goes to the console.
    /// </summary>
    protected override void LoadSymbols()
    {
        try
        {
            foreach (MarketType market in Markets)
            {
                var address = BaseAddress[market] + EndPointSymbolsInfo[market];
                // The ticker DTOs are reused for the instrument list, since only symbol, baseCoin
                // and quoteCoin are needed here.
                List<ByBitSymbolPrice> symbolsInfo = JsonConvert.DeserializeObject<ByBitSymbolPriceInfo>(_httpClient.GetStringAsync(address).Result).Result.List;
                HashSet<Symbol> marketSymbols = new();
                foreach (ByBitSymbolPrice symbol in symbolsInfo)
                {
                    marketSymbols.Add(new Symbol() { SymbolName = symbol.Symbol, BaseAsset = symbol.BaseAsset, QuoteAsset = symbol.QuoteAsset });
                }

                // Replaces the market's set even when the response was empty.
                _symbols[market] = marketSymbols;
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
            var address = BaseAddress[marketType] + EndPointMarkPrice[marketType] + symbol.ToUpper();
            // "Result" binds to the response's result field because Newtonsoft falls back to
            // case-insensitive matching.
            ByBitSymbolPriceInfo? result = JsonConvert.DeserializeObject<ByBitSymbolPriceInfo>(_httpClient.GetStringAsync(address).Result);

            // Only the first ticker is read. An empty list throws and ends up in the catch, and a
            // missing price returns false.
            if (result.Result.List[0].MarkPrice != null)
            {
                // The returned price carries the symbol exactly as the caller passed it, not
                // uppercased.
                symbolPrice = new SymbolPrice(symbol, result.Result.List[0].MarkPrice!.Value);
            }

            return symbolPrice != null;
        }
        catch
        {
            MTLogger.Error($"Failed to load Bybit mark price for {symbol.ToUpper()} on {marketType}");
            return false;
        }
    }

    #endregion
}

public struct ByBitSymbolPrice
{
    [JsonProperty(PropertyName = "symbol")] public string Symbol { get; set; }
    [JsonProperty(PropertyName = "baseCoin")] public string BaseAsset { get; set; }
    [JsonProperty(PropertyName = "quoteCoin")] public string QuoteAsset { get; set; }
    [JsonProperty(PropertyName = "markPrice")] public decimal? MarkPrice { get; set; }
    /// <summary>
    /// Shares storage with MarkPrice. If a response has both fields, the one parsed last wins, so
    /// spot tickers, which have no markPrice, still fill MarkPrice from lastPrice.
    /// </summary>
    [JsonProperty(PropertyName = "lastPrice")] public decimal? LastPrice
    {
        get => MarkPrice;
        set => MarkPrice = value;
    }
}

public class ByBitSymbolPriceResult
{
    [JsonProperty(PropertyName = "list")] public List<ByBitSymbolPrice> List { get; set; }
}

public class ByBitSymbolPriceInfo
{
    /// <summary>
    /// Envelope for both instrument and ticker responses.
    /// </summary>
    [JsonProperty(PropertyName = "Result")] public ByBitSymbolPriceResult Result { get; set; }
}
