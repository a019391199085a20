using LandeRo.Managers;
using LandeRo.Network;
using LandeRo.Types;
using LandeRo.Utils;
using Xunit;
using static LandeRo.Types.MarketType;

namespace TorviNex.Tests.LandeRo
{
    public class TrackingTests
    {
        private static readonly IExchangeUtils Binance = new BinanceExchangeUtils();

        private static TradePairData Pair(MarketType market, string b, string q, double price, double minQty = 0, double minNotional = 0, SymbolStatusType status = SymbolStatusType.TRADING)
        {
            var pair = new TradePairData
            {
                marketType = market, symbol = b + q, baseAsset = b, quoteAsset = q, quoteName = q, status = status, minQty = minQty, minNotional = minNotional,
                flags = TradePairData.PackFlags(isSpotTradingAllowed: market == SPOT, isFuturesTradingAllowed: market == FUTURES, isDeliveryTradingAllowed: market == DELIVERY)
            };
            pair.TickerPrice = price;
            return pair;
        }

        private static BalanceData Balance(MarketType market, string asset, double total, double locked = 0)
            => new() { marketType = market, asset = asset, totalAmount = total, lockedAmount = locked };

        // SPOT: btc/usdt 30000, eth/usdt 2000, eth/btc 0.05, bnb/eth 0.2, xrp/usdt 0.5, ada/usdt on break; one pair each on FUTURES and DELIVERY.
        private static TradePairManager Markets(IExchangeUtils utils, bool withPrices = true)
        {
            var manager = new TradePairManager(utils.ExchangeType, utils);
            var pairs = new Dictionary<MarketType, TradePairData[]>
            {
                [SPOT] = new[] { Pair(SPOT, "btc", "usdt", 30000, 0.0001, 10), Pair(SPOT, "eth", "usdt", 2000), Pair(SPOT, "eth", "btc", 0.05), Pair(SPOT, "bnb", "eth", 0.2), Pair(SPOT, "xrp", "usdt", 0.5, 1, 5), Pair(SPOT, "ada", "usdt", 0.3, status: SymbolStatusType.BREAK) },
                [FUTURES] = new[] { Pair(FUTURES, "btc", "usdt", 30010) },
                [DELIVERY] = new[] { Pair(DELIVERY, "btc", "usd", 30020) },
            };
            foreach (var market in utils.GetValidMarkets())
            {
                var list = new TradePairListData { marketType = market };
                foreach (var pair in pairs[market]) list.Add(pair);
                manager.InitOrUpdate(list, out _);
                if (!withPrices) continue;
                var prices = new TradePairPriceListData();
                prices.prices.AddRange(pairs[market].Select(p => new TradePairPriceUpdateData { marketType = market, symbol = p.symbol, price = p.TickerPrice }));
                manager.InitOrUpdatePrices(prices);
            }
            return manager;
        }

        [Fact]
        public void TradePairsGiveQuotesPricesListingsAndDust()
        {
            var manager = Markets(Binance, withPrices: false);
            Assert.False(manager.IsInitialized());

            manager = Markets(Binance);
            Assert.True(manager.IsInitialized());
            Assert.Equal(new[] { "btc", "eth", "usdt" }, manager.GetQuoteNames(SPOT).OrderBy(q => q));
            Assert.Equal(new[] { "ada", "btc", "eth", "xrp" }, manager.GetBaseAssets(SPOT, "usdt").OrderBy(b => b));
            Assert.Same(manager.GetTradePair(SPOT, "btcusdt"), manager.GetTradePair(SPOT, "BTCUSDT"));

            Assert.True(manager.TryGetPrice("eth", "btc", out var direct) & manager.TryGetPrice("btc", "eth", out var inverse) & manager.TryGetPrice("bnb", "btc", out var chained));
            Assert.Equal((0.05, 20, 0.01), (direct, Math.Round(inverse, 9), Math.Round(chained, 9)));
            Assert.False(manager.TryGetPrice("xrp", "btc", out _));

            var update = new TradePairListData { marketType = SPOT };
            update.Add(Pair(SPOT, "ada", "usdt", 0.3));
            update.Add(Pair(SPOT, "sol", "usdt", 20));
            update.Add(Pair(SPOT, "new", "usdt", 1, status: SymbolStatusType.PRE_TRADING));
            manager.InitOrUpdate(update, out var listed);
            Assert.Equal(new[] { "adausdt", "solusdt" }, listed.OrderBy(s => s));
            Assert.Equal(8, manager.GetTradePairCount(SPOT));

            // Dust: less than the minimal quantity or notional of every main-quote pair; never the asset dust converts to.
            Assert.Equal(new[] { true, true, false, false }, new[] { ("XRP", 0.9), ("xrp", 8), ("xrp", 30), ("bnb", 0.001) }.Select(b => manager.GetIsDust(Balance(SPOT, b.Item1, b.Item2))));

            var btc = manager.GetTradePair(SPOT, "btcusdt");
            Assert.True(manager.CheckMinNotionalQty(btc, 0.0002m, 30000m));
            Assert.False(manager.CheckMinNotionalQty(btc, 0.001m, 30000m));
        }

        [Fact]
        public void AccountsTrackBalancesLeveragesAndPositionsOfTradableMarkets()
        {
            var pairs = Markets(Binance);
            var accounts = new AccountInfoManager(ExchangeType.BINANCE, Binance.GetValidMarkets(), pairs);
            var btc = Balance(SPOT, "btc", 1);
            Assert.False(accounts.UpdateBalance(btc, Binance));
            Assert.Empty(accounts.GetAllBalances(SPOT));

            var futuresReady = Task.Run(() => accounts.WaitInitialized(FUTURES, TimeSpan.FromSeconds(10)));
            Assert.False(accounts.WaitInitialized(DELIVERY, TimeSpan.FromMilliseconds(10)));
            accounts.InitOrUpdate(new AccountInfoData(SPOT) { canTrade = true });
            accounts.InitOrUpdate(new AccountInfoData(FUTURES) { canTrade = true });
            Assert.True(futuresReady.Result);

            var batches = new List<string[]>();
            accounts.onBalancesUpdate += (_, balances) => batches.Add(balances.Select(b => b.asset).ToArray());
            Assert.True(accounts.UpdateBalances(SPOT, new[] { btc, Balance(SPOT, "xrp", 3), Balance(SPOT, "usdt", 100, 40) }, Binance));
            Assert.False(accounts.UpdateBalance(btc, Binance));
            Assert.Equal(new[] { new[] { "btc", "xrp", "usdt" } }, batches);
            Assert.Equal(30101.5, accounts.GetAllBalances(SPOT).TotalUSDT);
            Assert.Equal(60m, accounts.GetAvailableBalance(SPOT, "usdt"));
            Assert.True(accounts.TryGetDustAssets(SPOT, out var dust) && dust.SequenceEqual(new[] { "xrp" }));

            Assert.True(accounts.TryAddBalanceDelta(Balance(SPOT, "btc", -0.5), out var halved, Binance));
            Assert.Equal((0.5, 15000.0, 15101.5), (halved.totalAmount, halved.estimation, accounts.GetAllBalances(SPOT).TotalUSDT));

            var btcusdt = pairs.GetTradePair(SPOT, "btcusdt");
            Assert.False(accounts.CheckIfBalanceAvailable(SPOT, btcusdt, OrderSideType.BUY, 0, 0.01m, out var fitting, 0, 30000m, LeverageType.UNKNOWN));
            Assert.Equal(0.002m, fitting);
            Assert.True(accounts.CheckIfBalanceAvailable(SPOT, btcusdt, OrderSideType.SELL, 0, 0.4m, out _, 0, 30000m, LeverageType.UNKNOWN));

            accounts.UpdateLeverage(FUTURES, "btcusdt", 20);
            accounts.UpdateMarginType(FUTURES, "btcusdt", MarginType.ISOLATED);
            accounts.UpdateBalance(Balance(FUTURES, "usdt", 100), Binance);
            Assert.True(accounts.CheckIfBalanceAvailable(FUTURES, pairs.GetTradePair(FUTURES, "btcusdt"), OrderSideType.BUY, 0, 0.05m, out _, 0, 30000m, LeverageType.UNKNOWN));
            Assert.True(accounts.GetMarginType(FUTURES, "btcusdt", out var margin) && margin == MarginType.ISOLATED && !accounts.GetMarginType(FUTURES, "ethusdt", out _));

            accounts.InitializeDerivative(FUTURES, "btcusdt", out var sides, 10);
            var update = new PositionListData(FUTURES);
            update.SetPosition("btcusdt", new PositionData { symbol = "btcusdt", positionSide = PositionSide.LONG, positionAmount = 0.1m, entryPrice = 29000m });
            accounts.UpdatePositions(FUTURES, update);
            Assert.Equal((1, (short)10, 29000m), (accounts.GetPositions(FUTURES).OpenPositionsCount, sides[PositionSide.LONG].leverage, sides[PositionSide.LONG].entryPrice));
            Assert.Throws<InvalidOperationException>(() => accounts.GetAllData(MARGIN));

            // Bybit and OKX keep one unified balance (read from SPOT) and Bybit one margin type for all symbols.
            var bybit = new BybitExchangeUtils();
            var unified = new AccountInfoManager(ExchangeType.BYBIT, bybit.GetValidMarkets(), Markets(bybit));
            unified.InitOrUpdate(new AccountInfoData(SPOT) { canTrade = true });
            unified.UpdateBalance(Balance(SPOT, "usdt", 7), bybit);
            unified.UpdateMarginType(FUTURES, "btcusdt", MarginType.ISOLATED);
            Assert.True(unified.GetMarginType(FUTURES, "ethusdt", out _) && unified.GetBalanceData(FUTURES, "usdt", bybit).totalAmount == 7);
        }

        [Fact]
        public void OrdersCountOpenOnesAndKeepOnlyNewerStates()
        {
            var orders = new OrderManager(ExchangeType.BINANCE, Binance.GetValidMarkets());
            var counts = 0;
            orders.onOrderUpdateCounts += _ => counts++;
            var order = new OrderData { marketType = SPOT, symbol = "btcusdt", clientOrderId = "c1", status = OrderStatus.NEW, side = OrderSideType.BUY, orderType = OrderType.LIMIT, transactTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - 1000 };

            Assert.True(orders.AddOrUpdateOrder(order));
            Assert.False(orders.AddOrUpdateOrder(new OrderData(order)));
            Assert.True(orders.AddOrUpdateOrder(new OrderData(order) { clientOrderId = "e1", isEmulated = true }));
            Assert.True(orders.AddOrUpdateOrder(new OrderData(order) { clientOrderId = "tp1", side = OrderSideType.SELL, isTakeProfit = true, tpslStatus = TPSLStatus.VIRTUAL }));
            Assert.True(orders.TryGetOrderCounts(SPOT, "btcusdt", out var perSymbol));
            Assert.Equal((2, 3, 2, 0, 1), (orders.GetOpenOrdersCount(SPOT), orders.GetOpenOrdersCount(SPOT, true), perSymbol.LongCount, perSymbol.ShortCount, perSymbol.TpSlCount));
            Assert.True(orders.HasTpSlOrders(MarketDataKey.GetKey((byte)SPOT, "btcusdt")));

            Assert.True(orders.UpdateTpslSettings(SPOT, "c1", new TakeProfitSettings { isOn = true, percentage = 2 }, new StopLossSettings()));
            Assert.True(orders.AddOrUpdateOrder(new OrderData(order) { status = OrderStatus.FILLED, executedQty = 1 }));
            Assert.False(orders.AddOrUpdateOrder(new OrderData(order)));
            Assert.False(orders.UpdateTpslSettings(SPOT, "c1", new TakeProfitSettings(), new StopLossSettings()));
            Assert.Equal((1, 1, 4), (orders.GetOpenOrdersCount(SPOT), perSymbol.LongCount, counts));

            // Latency averages the requests of the last minute.
            foreach (var (time, elapsed) in new[] { (0, 40), (1, 60), (60001, 200) })
                orders.AddOrderTimings(SPOT, 0, time, elapsed, OrderStatus.NEW);
            Assert.Equal((130.0, 0.0), (orders.GetOrderLatency(SPOT), orders.GetOrderLatency(MARGIN)));

            var archived = new OrderListData(SPOT);
            archived.AddOrUpdateOrder(new OrderData { marketType = SPOT, symbol = "ethusdt", clientOrderId = "a1", status = OrderStatus.CANCELED });
            orders.AddOrUpdateArchivedOrders(archived);
            Assert.True(orders.GetOrdersBy(SPOT, "ethusdt").Single().isArchived);
            orders.CleanArchivedOrders(SPOT, "ethusdt");
            Assert.Empty(orders.GetOrdersBy(SPOT, "ethusdt"));

            Assert.Throws<ArgumentException>(() => orders.GetOrdersBy(MARGIN));
            Assert.Throws<ArgumentException>(() => orders.GetOrdersBy(SPOT, ""));

            // A watchdog drops finished orders at the next update instead of keeping them for an hour.
            orders.Reset(ExchangeType.BINANCE, Binance.GetValidMarkets(), watchDogMode: true);
            orders.AddOrUpdateOrder(order);
            Thread.Sleep(5);
            orders.AddOrUpdateOrder(new OrderData(order) { status = OrderStatus.CANCELED });
            Assert.False(orders.TryGetOrder(SPOT, "c1", out _));
            Assert.Equal(0, orders.GetOpenOrdersCount(SPOT));
        }
    }
}
