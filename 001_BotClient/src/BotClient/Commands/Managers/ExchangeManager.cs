/*
 * Answers symbol, quote and base-asset questions for the bot's commands using one shared exchange
 * object per ExchangeType. Every query goes through GetExchange and then scans that exchange's
 * symbol list or symbol info for the chosen market, comparing names without regard to letter case.
 */
using TorviNex.Exchanges.Binance;
using TorviNex.Exchanges.ByBit;
using TorviNex.Exchanges.OKEx;
using LandeRo.Types;

namespace TorviNex.Commands.Managers;

public static class ExchangeManager
{
    /// <summary>
    /// Built once when the class is first used, so every caller shares these three exchange objects
    /// and whatever symbol data they hold.
    /// </summary>
    private static readonly Dictionary<ExchangeType, Exchanges.Exchange>
        _exchanges = new()
        {
            { ExchangeType.OKX, new OKExchange() },
            { ExchangeType.BINANCE, new BinanceExchange() },
            { ExchangeType.BYBIT, new ByBitExchange() }
        };

    /// <summary>
    /// The dictionary indexer throws KeyNotFoundException for any ExchangeType that is not one of
    /// the three keys above.
    /// </summary>
    public static Exchanges.Exchange GetExchange(ExchangeType exchangeType) => _exchanges[exchangeType];

    /// <summary>
    /// Splits on commas and spaces and drops empty pieces, so "btcusdt, ETHUSDT" becomes two
    /// entries before the array overload checks them.
    /// </summary>
    public static HashSet<string> ValidSymbols(ExchangeType exchangeType, MarketType marketType,
        string symbols, out HashSet<string> invalidSymbols)
        => ValidSymbols(exchangeType, marketType, symbols.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries), out invalidSymbols);

    public static HashSet<string> ValidSymbols(ExchangeType exchangeType, MarketType marketType,
        string[] symbols, out HashSet<string> invalidSymbols)
    {
        // A symbol is valid when the market's list holds it in any letter case. The set keeps the
        // caller's spelling and uses the default case-sensitive comparer, so "btcusdt" and
        // "BTCUSDT" both stay if both were typed. GetSymbols is called again for each input
        // symbol.
        var validSymbols = symbols.Where(x => GetExchange(exchangeType).GetSymbols(marketType).Contains(x, StringComparer.InvariantCultureIgnoreCase)).ToHashSet();
        // Everything not accepted above goes to invalidSymbols, so the two sets together cover the
        // whole input.
        invalidSymbols = symbols.Where(x => !validSymbols.Contains(x, StringComparer.InvariantCultureIgnoreCase)).ToHashSet();

        return validSymbols;
    }

    public static bool ContainsQuote(ExchangeType exchangeType, MarketType marketType, string quote)
    {
        foreach (var item in GetExchange(exchangeType).GetSymbolsInfo(marketType))
            if (string.Equals(item.QuoteAsset, quote, StringComparison.CurrentCultureIgnoreCase))
                return true;

        return false;
    }

    public static bool ContainsBaseAsset(ExchangeType exchangeType, MarketType marketType, string baseAsset)
    {
        foreach (var item in GetExchange(exchangeType).GetSymbolsInfo(marketType))
            if (string.Equals(item.BaseAsset, baseAsset, StringComparison.CurrentCultureIgnoreCase))
                return true;

        return false;
    }

    /// <summary>
    /// Matches a full symbol name, not a base asset. When no symbol matches, quote is set to null.
    /// </summary>
    public static bool TryGetQueteByAsset(ExchangeType exchangeType, MarketType marketType, string symbol, out string quote)
    {
        foreach (var item in GetExchange(exchangeType).GetSymbolsInfo(marketType))
        {
            if (string.Equals(item.SymbolName, symbol, StringComparison.CurrentCultureIgnoreCase))
            {
                quote = item.QuoteAsset;
                return true;
            }
        }

        quote = null;
        return false;
    }

    /// <summary>
    /// The HashSet drops repeated quote assets, but its comparison is case-sensitive.
    /// </summary>
    public static IEnumerable<string> GetQuotesList(ExchangeType exchange, MarketType market)
    {
        HashSet<string> quotes = new();
        foreach (var x in GetExchange(exchange).GetSymbolsInfo(market))
            quotes.Add(x.QuoteAsset);

        return quotes;
    }

    public static bool TryGetSymbolsByQuote(ExchangeType exchangeType, MarketType marketType, string quote, out HashSet<string> symbols)
    {
        symbols = new();
        foreach (var item in GetExchange(exchangeType).GetSymbolsInfo(marketType))
            if (string.Equals(item.QuoteAsset, quote, StringComparison.CurrentCultureIgnoreCase))
                symbols.Add(item.SymbolName);

        return symbols != null;
    }

    /// <summary>
    /// Scans every market of the exchange. The result is true only when at least one market lists a
    /// symbol with that quote.
    /// </summary>
    public static bool TryGetMarketsByQuote(ExchangeType exchangeType, string quote, out HashSet<MarketType> markets)
    {
        markets = new();
        foreach (var market in GetExchange(exchangeType).Markets)
        {
            foreach (var item in GetExchange(exchangeType).GetSymbolsInfo(market))
                if (string.Equals(item.QuoteAsset, quote, StringComparison.CurrentCultureIgnoreCase))
                    markets.Add(market);
        }

        return markets.Count > 0;
    }
}
