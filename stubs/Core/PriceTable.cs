// Stand-in for the trading Core service: the symbols it trades and their fixed prices (as in stubs/ExchangeApi/exchanges.json).
using LandeRo.Network;
using LandeRo.Types;

namespace Core
{
    public static class PriceTable
    {
        // Smallest order value: 5 USDT (USD), or 0.0001 BTC on BTC-quoted pairs
        private const double MinNotional = 5;
        private const double MinNotionalBTC = 0.0001;

        public static Dictionary<MarketType, Dictionary<string, TradePairData>> For(ExchangeType exchange)
        {
            return exchange switch
            {
                ExchangeType.BYBIT => new()
                {
                    [MarketType.SPOT] = Pairs(MarketType.SPOT, ("BTCUSDT", "BTC", "USDT", 65001.00), ("ETHUSDT", "ETH", "USDT", 3200.90)),
                    [MarketType.FUTURES] = Pairs(MarketType.FUTURES, ("BTCUSDT", "BTC", "USDT", 65011.50), ("ETHUSDT", "ETH", "USDT", 3201.70))
                },
                ExchangeType.OKX => new()
                {
                    [MarketType.SPOT] = Pairs(MarketType.SPOT, ("BTC-USDT", "BTC", "USDT", 65002.30), ("ETH-USDT", "ETH", "USDT", 3200.40)),
                    [MarketType.FUTURES] = Pairs(MarketType.FUTURES, ("BTC-USDT-SWAP", "BTC", "USDT", 65012.60), ("ETH-USDT-SWAP", "ETH", "USDT", 3201.20)),
                    [MarketType.DELIVERY] = Pairs(MarketType.DELIVERY, ("BTC-USD-261225", "BTC", "USD", 66100.00), ("ETH-USD-261225", "ETH", "USD", 3255.00))
                },
                _ => new()
                {
                    [MarketType.SPOT] = Pairs(MarketType.SPOT, ("BTCUSDT", "BTC", "USDT", 65000.10), ("ETHUSDT", "ETH", "USDT", 3200.55), ("ETHBTC", "ETH", "BTC", 0.04924)),
                    [MarketType.FUTURES] = Pairs(MarketType.FUTURES, ("BTCUSDT", "BTC", "USDT", 65010.20), ("ETHUSDT", "ETH", "USDT", 3201.10)),
                    [MarketType.DELIVERY] = Pairs(MarketType.DELIVERY, ("BTCUSD_PERP", "BTC", "USD", 65020.30), ("ETHUSD_PERP", "ETH", "USD", 3202.40))
                }
            };
        }

        // Symbols and assets in lower case, as the Core keys them; futures are margined in USDT
        private static Dictionary<string, TradePairData> Pairs(MarketType market, params (string symbol, string baseAsset, string quoteAsset, double price)[] pairs)
        {
            var result = new Dictionary<string, TradePairData>();
            foreach (var (symbol, baseAsset, quoteAsset, price) in pairs)
            {
                result[symbol.ToLower()] = new TradePairData
                {
                    marketType = market,
                    symbol = symbol.ToLower(),
                    baseAsset = baseAsset.ToLower(),
                    quoteAsset = quoteAsset.ToLower(),
                    marginAsset = market == MarketType.SPOT ? quoteAsset.ToLower() : "usdt",
                    TickerPrice = price,
                    useMinNotional = true,
                    minNotional = quoteAsset == "BTC" ? MinNotionalBTC : MinNotional
                };
            }
            return result;
        }
    }
}
