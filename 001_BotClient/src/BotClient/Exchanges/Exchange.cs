using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using TorviNex.Exchanges.Binance;
using TorviNex.Types;
using LandeRo.Types;

namespace TorviNex.Exchanges;

public abstract class Exchange
{
    private const string ExchangeApiVariable = "TORVINEX_EXCHANGE_API";

    protected readonly HttpClient _httpClient = new();
    protected readonly Dictionary<MarketType, HashSet<Symbol>> _symbols = new();

    public HashSet<MarketType> Markets { get; }
    public HashSet<MarketType> Wallets { get; }

    protected abstract Dictionary<MarketType, string> BaseAddress { get; set; }
    protected abstract Dictionary<MarketType, string> EndPointMarkPrice { get; set; }
    protected abstract Dictionary<MarketType, string> EndPointSymbolsInfo { get; set; }

    protected Exchange(HashSet<MarketType> markets, HashSet<MarketType> wallets)
    {
        Markets = markets;
        Wallets = wallets;

        foreach (MarketType market in Markets)
            _symbols[market] = new HashSet<Symbol>();

        // "https://<host>/<rest>" becomes "<setting>/<host>/<rest>", e.g. for the stubs/ExchangeApi stand-in
        string exchangeApi = Environment.GetEnvironmentVariable(ExchangeApiVariable);
        if (!string.IsNullOrEmpty(exchangeApi))
            BaseAddress = BaseAddress.ToDictionary(x => x.Key, x => exchangeApi.TrimEnd('/') + "/" + x.Value.Substring(x.Value.IndexOf("://", StringComparison.Ordinal) + 3));

        LoadSymbols();
    }

    protected abstract void LoadSymbols();

    public abstract bool TryGetPrice(string symbol, MarketType marketType, out SymbolPrice? symbolPrice);

    public IEnumerable<string> GetSymbols(MarketType marketType) => GetSymbolsInfo(marketType).Select(x => x.SymbolName);

    public IEnumerable<Symbol> GetSymbolsInfo(MarketType marketType) => _symbols.TryGetValue(marketType, out var symbols) ? symbols : Enumerable.Empty<Symbol>();
}
