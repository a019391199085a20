// Stand-in for the trading Core service: what one profile's Core holds in memory, and how a trade changes it.
using System.Collections.Concurrent;
using LandeRo.Algorithms;
using LandeRo.Network;
using LandeRo.Structs;
using LandeRo.Types;
using LandeRo.Utils;
using Newtonsoft.Json;

namespace Core
{
    public class CoreState
    {
        private const short DefaultLeverage = 20;
        private const short MaxLeverage = 125;

        private long _lastId = 1000;

        public string ProfileName { get; }
        public ExchangeType Exchange { get; }
        public long StartTime { get; set; } = Now;
        public bool IsRunning { get; set; }
        public CoreServiceCommand LastCommand { get; set; }
        public int UpdateCount { get; set; }

        public Dictionary<MarketType, Dictionary<string, TradePairData>> Pairs { get; }
        public Dictionary<MarketType, AccountInfoData> Accounts { get; } = new();
        public Dictionary<MarketType, OrderListData> Orders { get; } = new();
        public LeverageInfoData Leverages { get; } = new();
        public MarginTypeInfoData MarginTypes { get; } = new();
        public AlgorithmListData Algorithms { get; } = new() { isConfigList = false };
        public TPSLInfoListData TPSLs { get; }
        // The exact quantity of the TP/SL records made by fills (a record's qty is a double on the wire)
        public Dictionary<TPSLInfoData, decimal> TPSLQuantities { get; } = new();
        public List<ReportData> Reports { get; } = new();
        public ConcurrentDictionary<string, string> SettingsMap { get; } = new();
        public ProfileSettings Settings { get; }
        public List<SignalData> Signals { get; } = new();

        // What changed since the last pushes to the subscribers
        public HashSet<MarketType> ChangedMarkets { get; } = new();
        public bool AlgorithmsChanged { get; set; }
        public bool TPSLsChanged { get; set; }
        public bool StatusChanged { get; set; }

        public IEnumerable<MarketType> Markets => Pairs.Keys;

        public static long Now => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        public CoreState(string profileName, ExchangeType exchange)
        {
            ProfileName = profileName;
            Exchange = exchange;
            Pairs = PriceTable.For(exchange);
            TPSLs = new TPSLInfoListData { requestExchangeType = exchange };

            foreach (var market in Markets)
            {
                Accounts[market] = new AccountInfoData(market) { canTrade = true };
                Orders[market] = new OrderListData(market);
                Balance(market, "usdt").totalAmount = 10000;
                if (market == MarketType.SPOT)
                {
                    Balance(market, "btc").totalAmount = 0.05;
                }
                else
                {
                    foreach (var symbol in Pairs[market].Keys)
                    {
                        Leverages.AddOrUpdateMaxLeverage(market, symbol, MaxLeverage);
                        Leverages.AddOrUpdateLeverage(market, symbol, LeverageType.UNKNOWN, DefaultLeverage);
                        MarginTypes.AddOrUpdate(market, symbol, MarginType.CROSS);
                    }
                }
                Recalculate(market);
            }

            const long day = 24 * 60 * 60 * 1000;
            Algorithms.groups.Add(new AlgorithmGroupData { id = 1, name = "Averages", groupType = AlgorithmGroupType.AVERAGES });
            Algorithms.groups.Add(new AlgorithmGroupData { id = 2, name = "Shots", groupType = AlgorithmGroupType.SHOT });
            Algorithms.groups.Add(new AlgorithmGroupData { id = 3, name = "Signals", groupType = AlgorithmGroupType.SIGNALS });
            Algorithms.algorithms.Add(new AlgorithmData { id = 1, groupID = 1, groupType = AlgorithmGroupType.AVERAGES, name = "BTC average", signature = "average", isTradingAlgo = true, isRunning = true, created = Now - 30 * day, updated = Now - 2 * day,
                argsJson = Args(Trading("BTC average", MarketType.FUTURES, "BTCUSDT", null, OrderSideType.BUY, 100).Concat(new (string, object)[] { ("algorithmParameters", new AverageParameters()), ("multiOrdersIsOn", false), ("multiOrdersCount", 2), ("multiOrdersDistance", 1f), ("multiOrdersSizeIncrease", 1f) })) });
            Algorithms.algorithms.Add(new AlgorithmData { id = 2, groupID = 2, groupType = AlgorithmGroupType.SHOT, name = "ETH shot", signature = "shot", isTradingAlgo = true, created = Now - 30 * day, updated = Now - 30 * day,
                argsJson = Args(Trading("ETH shot", MarketType.SPOT, "ETHUSDT", null, OrderSideType.BUY, 50).Concat(new (string, object)[] { ("distance", 2f), ("buffer", 0.5f), ("followPriceDelay", 3f), ("useTickerSource", true) })) });
            Algorithms.algorithms.Add(new AlgorithmData { id = 3, groupID = 3, groupType = AlgorithmGroupType.SIGNALS, name = "Channel signals", signature = "signals", isTradingAlgo = true, isRunning = true, created = Now - 7 * day, updated = Now - 7 * day,
                argsJson = Args(Trading("Channel signals", MarketType.FUTURES, null, "USDT", OrderSideType.BUY, 20).Append(("channelList", "Crypto Signals"))) });

            var spot = Pairs[MarketType.SPOT].Values.ToList();
            var futures = Pairs[MarketType.FUTURES].Values.ToList();
            AddReport(spot[0], OrderSideType.BUY, 0.01m, 61000m, 62500m, "BTC average", Now - 20 * day);
            AddReport(futures[0], OrderSideType.SELL, 0.02m, 66000m, 65200m, "manual", Now - 10 * day);
            AddReport(futures[1], OrderSideType.BUY, 0.5m, 3250m, 3180m, "Channel signals", Now - 3 * day);
            AddReport(spot[1], OrderSideType.BUY, 1m, 3100m, 3190m, "ETH shot", Now - 1 * day);

            Settings = new ProfileSettings(SettingsMap)
            {
                BlackListMarketTypes = "[]",
                BlackListQuotes = "[]",
                BlackListSymbols = "[]",
                AutoStopAlgorithmBalanceFilters = "[]",
                AutoStopAlgorithmReportsFilters = "[]",
                NotificationsEmulationEnabled = false,
                NotificationsSendOrderFilled = true,
                NotificationsSendUserNotification = true,
                NotificationsSendAlgorithmNotification = true,
                NotificationsSendPerformanceAlerts = true,
                NotificationsSendReportNotification = true,
                NotificationsSendReportHourNotification = false,
                NotificationsSendBanNotification = true,
                NotificationsSendLicenseNotification = true,
                NotificationsSendUpdateNotification = true,
                NotificationsSendListingNotification = false,
                NotificationsSendLeverageNotification = true,
                NotificationsTelegramIsEnabled = false,
                NotificationsTelegramChatId = "",
                NotificationsTelegramUseCustomBot = false,
                NotificationsTelegramCustomBotToken = ""
            };
            ChangedMarkets.Clear();
        }

        public long NextId() => ++_lastId;

        // An algorithm's arguments as the Core keeps them in AlgorithmData.argsJson (LandeRo's AlgorithmArguments)
        private static string Args(IEnumerable<(string name, object value)> arguments)
        {
            return JsonConvert.SerializeObject(AlgorithmArguments.Args(arguments.Select(x => new Argument { name = x.name, value = x.value }).ToArray()));
        }

        // The arguments every trading algorithm has: on one symbol, or (symbol null) a group on the quote assets
        private static IEnumerable<(string name, object value)> Trading(string info, MarketType market, string symbol, string quoteAssets, OrderSideType side, double orderSizeUSDT)
        {
            var arguments = new List<(string name, object value)>
            {
                ("info", info), ("marketType", market), ("isEmulated", false), ("orderIsIceberg", false), ("side", side),
                ("orderSizeUSDT", new ValueToggleButton<double>(orderSizeUSDT, false)),
                ("takeProfitIsOn", true), ("takeProfitPercentage", 1.5f), ("stopLossIsOn", true), ("stopLossPercentage", 3f),
                ("stopLossTrailingIsOn", false), ("stopLossTrailingSpread", 0.5f)
            };
            arguments.AddRange(symbol != null
                ? new (string, object)[] { ("symbol", symbol) }
                : new (string, object)[] { ("quoteAssets", quoteAssets), ("whiteList", ""), ("blackList", "") });
            return arguments;
        }

        public bool TryGetPair(MarketType market, string symbol, out TradePairData pair)
        {
            pair = null;
            return Pairs.TryGetValue(market, out var pairs) && pairs.TryGetValue((symbol ?? "").ToLower(), out pair);
        }

        public BalanceData Balance(MarketType market, string asset)
        {
            return Accounts[market].balances.GetOrAdd(asset.ToLower(), key => new BalanceData { marketType = market, asset = key });
        }

        public short Leverage(TradePairData pair)
        {
            Leverages.TryGetLeverage(pair.marketType, pair.symbol, LeverageType.UNKNOWN, out var leverage);
            return (short)leverage;
        }

        public PositionData Position(TradePairData pair)
        {
            var positions = Accounts[pair.marketType].positionList.positions;
            if (positions.TryGetValue(pair.symbol, out var sides) && sides.TryGetValue(PositionSide.BOTH, out var position))
            {
                return position;
            }

            MarginTypes.TryGetValue(pair.marketType, pair.symbol, out var marginType);
            return new PositionData
            {
                marketType = pair.marketType,
                symbol = pair.symbol,
                positionSide = PositionSide.BOTH,
                positionStatus = PositionStatus.CLOSED,
                leverage = Leverage(pair),
                marginType = marginType
            };
        }

        // What an order takes from the wallet: the quote (buy) or the base (sell) on spot; on futures the margin
        // of the part that opens or grows the position (the part that reduces it takes nothing).
        public (string asset, decimal amount) Cost(TradePairData pair, OrderSideType side, decimal qty, decimal price)
        {
            if (pair.marketType == MarketType.SPOT)
            {
                return side == OrderSideType.BUY ? (pair.quoteAsset, qty * price) : (pair.baseAsset, qty);
            }

            var held = Position(pair).positionAmount;
            var opening = held == 0 || held > 0 == (side == OrderSideType.BUY) ? qty : Math.Max(0, qty - Math.Abs(held));
            return (pair.marginAsset, opening * price / Leverage(pair));
        }

        public decimal Available(MarketType market, string asset)
        {
            return (decimal)Balance(market, asset).AvailableAmount;
        }

        // A filled trade: moves base and quote on spot; on futures reduces (and reports) or grows the position,
        // the realised profit going to the margin wallet.
        public void Fill(TradePairData pair, OrderSideType side, decimal qty, decimal price, string comment)
        {
            var market = pair.marketType;
            var sign = side == OrderSideType.BUY ? 1 : -1;
            if (market == MarketType.SPOT)
            {
                Balance(market, pair.baseAsset).totalAmount += (double)(sign * qty);
                Balance(market, pair.quoteAsset).totalAmount -= (double)(sign * qty * price);
                Recalculate(market);
                return;
            }

            var position = Position(pair);
            var held = position.positionAmount;
            if (held != 0 && held > 0 != sign > 0)
            {
                var closed = Math.Min(qty, Math.Abs(held));
                var report = AddReport(pair, held > 0 ? OrderSideType.BUY : OrderSideType.SELL, closed, position.entryPrice, price, comment, Now);
                Balance(market, pair.marginAsset).totalAmount += report.profitUSDT;
                position.positionAmount += sign * closed;
                qty -= closed;
            }
            if (qty > 0)
            {
                var amount = Math.Abs(position.positionAmount);
                position.entryPrice = (amount * position.entryPrice + qty * price) / (amount + qty);
                position.positionAmount += sign * qty;
            }
            if (!position.IsOpen)
            {
                position.entryPrice = 0;
            }

            position.positionStatus = position.IsOpen ? PositionStatus.OPEN : PositionStatus.CLOSED;
            Accounts[market].positionList.SetPosition(pair.symbol, position);
            Recalculate(market);
        }

        public ReportData AddReport(TradePairData pair, OrderSideType side, decimal qty, decimal priceOpen, decimal priceClose, string comment, long time)
        {
            var profit = (double)(qty * (priceClose - priceOpen) * (side == OrderSideType.BUY ? 1 : -1));
            var report = new ReportData
            {
                id = NextId(),
                reportOpenTime = time,
                reportTime = time,
                exchangeType = Exchange,
                marketType = pair.marketType,
                symbol = pair.symbol,
                priceOpen = (double)priceOpen,
                priceClose = (double)priceClose,
                qty = (double)qty,
                executedQty = (double)qty,
                profit = profit,
                profitPercentage = (float)(profit / (double)(qty * priceOpen) * 100),
                orderSideType = side,
                profitUSDT = profit,
                totalUSDT = profit,
                executedQtyUSDT = (double)(qty * priceClose),
                orderInfo = new OrderInfoData { orderComment = comment }
            };
            Reports.Add(report);
            return report;
        }

        // Derives what is locked (open orders, position margins), the positions' profit and the USDT totals of a market.
        public void Recalculate(MarketType market)
        {
            var account = Accounts[market];
            foreach (var (_, balance) in account.balances)
            {
                balance.lockedAmount = 0;
            }
            foreach (var (_, order) in Orders[market].orders)
            {
                if (LandeRoUtils.IsOpen(order) && TryGetPair(market, order.symbol, out var pair))
                {
                    var (asset, amount) = Cost(pair, order.side, order.qty - order.executedQty, order.price);
                    Balance(market, asset).lockedAmount += (double)amount;
                }
            }
            foreach (var (symbol, sides) in account.positionList.positions)
            {
                foreach (var (_, position) in sides)
                {
                    TryGetPair(market, symbol, out var pair);
                    position.markPrice = pair.TickerPrice;
                    position.margin = Math.Abs(position.positionAmount) * position.entryPrice / Math.Max((short)1, position.leverage);
                    position.unrealizedPNL = (double)(((decimal)pair.TickerPrice - position.entryPrice) * position.positionAmount);
                    position.ROE = position.margin == 0 ? 0 : position.unrealizedPNL / (double)position.margin * 100;
                    Balance(market, pair.marginAsset).lockedAmount += (double)position.margin;
                }
            }

            var total = 0.0;
            foreach (var (asset, balance) in account.balances)
            {
                balance.estimation = balance.totalAmount * UsdtPrice(asset);
                total += balance.estimation;
            }
            account.balances.SetTotalUSDT(total);
            account.balances.SetLastUpdate(DateTimeOffset.UtcNow.ToUnixTimeSeconds());
            account.eventTime = Now;
            ChangedMarkets.Add(market);
        }

        private double UsdtPrice(string asset)
        {
            if (asset == "usdt")
            {
                return 1;
            }
            var pair = Pairs[MarketType.SPOT].Values.FirstOrDefault(x => x.baseAsset == asset && x.quoteAsset == "usdt");
            return pair?.TickerPrice ?? 0;
        }
    }
}
