using System.Globalization;
using System.Text.RegularExpressions;
using Core;
using LandeRo.Types;
using Xunit;

namespace TorviNex.Tests.Bot
{
    /// <summary>
    /// Orders, positions, balances and market settings, on a Core stand-in of their own ("gamma", Binance).
    /// </summary>
    [Collection("Bot")]
    public class TradingTests
    {
        private const string Profile = "gamma";

        private readonly ChatUser _user;
        private readonly BotProcess _bot;
        private readonly CoreServer _core;

        public TradingTests(BotFixture bot)
        {
            _user = bot.User;
            _bot = bot.Bot;
            _core = bot.OwnCore(Profile, ExchangeType.BINANCE, "secret-g");
        }

        [Fact]
        public void MarketAndLimitOrdersArePlacedAndAnUnknownSymbolIsRefused()
        {
            OpenOrder("FUTURES", "BUY", "MARKET");
            _user.Send("FOOUSDT");
            _user.WaitForText("Input symbol", "Is not valid: SYMBOL");
            _user.Send("BTCUSDT");
            _user.WaitForText("BTCUSDT", "input order size");
            Execute();

            PlaceLimitOrder("ETHUSDT", "2900");
            var orders = _core.State.Orders[MarketType.FUTURES].orders.Values;
            Assert.Contains(orders, x => x.symbol == "btcusdt" && x.orderType == OrderType.MARKET && x.status == OrderStatus.FILLED);
            Assert.Contains(orders, x => x.symbol == "ethusdt" && x.price == 2900 && x.status == OrderStatus.NEW);
        }

        [Fact]
        public void TheOrderListShowsALimitOrderAndCancelsIt()
        {
            PlaceLimitOrder("ETHUSDT", "2800");
            _user.Send("/orders");
            _user.WaitForText("Orders", "Select profile");
            _user.Press(Profile);
            _user.WaitForText("Select market");
            _user.Press("FUTURES");
            _user.WaitForText("Select order");
            var order = _user.LastBotMessage().Buttons.SelectMany(row => row).First(b => b.Text.Contains("ethusdt  2800 "));
            _user.Press(order.Data);
            _user.WaitForText("Order: ETHUSDT 2800 BUY");
            // Pressed again, the order is deselected, with no error.
            _user.Press(order.Data);
            var deselected = ChatUser.WaitFor(() => _user.LastBotMessage() is { } m && !m.Text.Contains("ETHUSDT 2800 BUY") ? m : null, "the order deselected");
            Assert.DoesNotContain("not valid", deselected.Text, StringComparison.OrdinalIgnoreCase);
            _user.Press(order.Data);
            _user.WaitForText("Order: ETHUSDT 2800 BUY");
            _user.Press("NEXT");
            _user.WaitForText("Select action");
            _user.Press("EXECUTE");
            _user.WaitForText("ETHUSDT: BUY", "Price: 2800", "Order type: LIMIT");

            _user.Press("REPEAT");
            _user.WaitForText("Select market");
            _user.Press("FUTURES");
            _user.WaitForText("Select order", "Order: ETHUSDT 2800 BUY");
            _user.Press("NEXT");
            _user.WaitForText("Select action");
            _user.Press("ORDERS_CANCEL");
            _user.WaitForText("Action: CANCEL");
            Execute();
            Assert.Equal(OrderStatus.CANCELED, _core.State.Orders[MarketType.FUTURES].orders[order.Data].status);
        }

        [Fact]
        public void CancelOrderCancelsTheOpenOrdersOfASymbol()
        {
            PlaceLimitOrder("ETHUSDT", "2700");
            _user.Send("/CancelPlacedOrders");
            _user.WaitForText("Cancel Order", "Select profile");
            SelectProfile();
            _user.Press("FUTURES");
            _user.Press("false");
            _user.WaitForText("Input symbols");
            _user.Send("ETHUSDT");
            _user.WaitForText("Symbol: ETHUSDT", "Execute request?");
            Execute();
            Assert.DoesNotContain(_core.State.Orders[MarketType.FUTURES].orders.Values, x => x.symbol == "ethusdt" && x.status == OrderStatus.NEW);
        }

        [Fact]
        public void PositionsShowTheCoinMarginedPositionOfAMarketOrder()
        {
            OpenOrder("DELIVERY", "BUY", "MARKET");
            _user.Send("BTCUSD_PERP");
            _user.WaitForText("BTCUSD_PERP", "CURRENT PRICE: 65020.30");
            Execute();

            _user.Send("/getpositions");
            _user.WaitForText("Positions", "Select profile");
            _user.Press(Profile);
            _user.Press("EXECUTE");
            _user.WaitForText($"{Profile}:", "BTCUSD_PERP: BOTH", "Price: 65020.3 USD");
        }

        [Fact]
        public void PanicSellClosesThePosition()
        {
            OpenOrder("FUTURES", "SELL", "MARKET");
            _user.Send("ETHUSDT");
            _user.WaitForText("ETHUSDT", "input order size");
            Execute();

            _user.Send("/panicsell");
            _user.WaitForText("Panic Sell", "Select profile");
            SelectProfile();
            // the market buttons count the symbols held once the positions are loaded
            ChatUser.WaitFor(() => _user.LastBotMessage().Buttons.SelectMany(row => row).Any(b => b.Data == "FUTURES" && !b.Text.EndsWith("[0]")) ? "" : null, "the loaded positions");
            _user.Press("FUTURES");
            _user.WaitForText("Input symbol");
            _user.Press("ethusdt");
            _user.WaitForText("Symbol: ETHUSDT");
            Execute();
            Assert.Equal(PositionStatus.CLOSED, _core.State.Accounts[MarketType.FUTURES].positionList.positions["ethusdt"][PositionSide.BOTH].positionStatus);

            // As text, the command opens with no symbol, and takes a symbol of the given profile's exchange.
            _user.Send($"#panic sell; profile: {Profile}; market: delivery");
            _user.WaitForText("Panic Sell", "Market: COIN-M");
            _user.Send($"#panic sell; profile: {Profile}; market: delivery; symbol: BTCUSD_PERP");
            _user.WaitForText("Panic Sell", "Market: COIN-M", "Symbol: BTCUSD_PERP");

            // With a default profile the command first loads its positions and has no page of its own until they are there.
            var name = ProfileSteps.NewName("panic");
            var core = ProfileSteps.StartCore(name);
            try
            {
                ProfileSteps.AddProfile(_user, name, core);
                ProfileSteps.SetDefaultProfiles(_user, name);
                int mark = _bot.Output.Length;
                _user.Send("/panicsell");
                _user.WaitForText("Panic Sell", $"Profile: {name}", "Select market");
                _user.Press(ProfileSteps.Start(_user), "Panic sell");
                _user.WaitForText("Panic Sell", $"Profile: {name}", "Select market");
                Assert.DoesNotContain("Telegram update failed", _bot.Output[mark..]);
            }
            finally
            {
                ProfileSteps.RemoveProfile(_user, name);
                core.Stop();
            }
        }

        [Fact]
        public void ModifyMarginSetsTheMarginTypeOfASymbol()
        {
            _user.Send("/changemargin");
            _user.WaitForText("Modify Margin", "Select profile");
            SelectProfile();
            _user.Press("DELIVERY");
            _user.WaitForText("Market: COIN-M", "Input symbols");
            _user.Send("ETHUSD_PERP");
            _user.WaitForText("Select margin type");
            _user.Press("ISOLATED");
            _user.WaitForText("Margin type: ISOLATED", "Execute request?");
            Execute();
            _core.State.MarginTypes.TryGetValue(MarketType.DELIVERY, "ethusd_perp", out var marginType);
            Assert.Equal(MarginType.ISOLATED, marginType);
        }

        [Fact]
        public void ModifyLeverageSetsTheLeverageOfASymbol()
        {
            _user.Send("/changeleverage");
            _user.WaitForText("Modify leverage", "Select profile");
            SelectProfile();
            _user.Press("DELIVERY");
            _user.WaitForText("Select action");
            _user.Press("MODIFY_TO_NEW");
            _user.WaitForText("Input symbols");
            _user.Send("ETHUSD_PERP");
            _user.WaitForText("Input leverage");
            _user.Send("10");
            _user.WaitForText("Leverage: 10", "Execute request?");
            Execute();
            _core.State.Leverages.TryGetLeverage(MarketType.DELIVERY, "ethusd_perp", LeverageType.UNKNOWN, out var leverage);
            Assert.Equal(10, leverage);
        }

        [Fact]
        public void BalanceChangesAfterASpotMarketOrder()
        {
            var (usdt, btc) = SpotBalance();

            OpenOrder("SPOT", "BUY", "MARKET");
            _user.Send("BTCUSDT");
            _user.WaitForText("BTCUSDT", "input order size");
            Execute();

            var (usdtAfter, btcAfter) = SpotBalance();
            Assert.Equal(usdt - 100, usdtAfter, 2);
            Assert.True(btcAfter > btc, $"BTC {btc} -> {btcAfter}");
        }

        [Fact]
        public void TransferMovesFundsBetweenWallets()
        {
            var spot = _core.State.Balance(MarketType.SPOT, "usdt").totalAmount;
            var futures = _core.State.Balance(MarketType.FUTURES, "usdt").totalAmount;

            _user.Send("/transferbalance");
            _user.WaitForText("Transfer balance", "Select profile");
            _user.Press(Profile);
            _user.WaitForText("Select market");
            _user.Press("SPOT");
            _user.WaitForText("Input symbol");
            _user.Press("USDT");
            _user.WaitForText("Input amount");
            _user.Send("150");
            _user.WaitForText("Amount: 150");
            _user.Press("FUTURES");
            _user.WaitForText("To market: USDT-M", "Execute request?");
            Execute();

            Assert.Equal(spot - 150, _core.State.Balance(MarketType.SPOT, "usdt").totalAmount, 6);
            Assert.Equal(futures + 150, _core.State.Balance(MarketType.FUTURES, "usdt").totalAmount, 6);
        }

        [Fact]
        public void TransferTextCommandTakesTheAmount()
        {
            _user.Send($"#transfer balance; profiles: {Profile}; market from: futures; market to: spot; amount: 25; assets: usdt");
            _user.WaitForText("Transfer balance", "Amount: 25", "Execute request?");
        }

        [Fact]
        public void TradePairsListTheSymbolsOfAQuote()
        {
            _user.Send("/tradepair");
            _user.WaitForText("Trade pairs", "Select exchange");
            _user.Press("BINANCE");
            _user.WaitForText("Select market");
            _user.Press("FUTURES");
            _user.WaitForText("Market: USDT-M", "Select quote");
            _user.Press("USDT");
            _user.WaitForText("Execute request?");
            _user.Press("EXECUTE");
            _user.WaitForText("BTCUSDT,ETHUSDT");

            _user.Press("REPEAT");
            _user.WaitForText("Select market");
            _user.Press("BACK");
            _user.WaitForText("Select exchange");
            _user.Press("OKX");
            _user.WaitForText("Exchange: OKX", "Select market");
            _user.Press("SPOT");
            _user.WaitForText("Select quote");
            _user.Press("USDT");
            _user.WaitForText("Execute request?");
            _user.Press("EXECUTE");
            _user.WaitForText("BTC-USDT,ETH-USDT");
        }

        private void SelectProfile()
        {
            _user.Press(Profile);
            _user.WaitForText($"Profile: {Profile}");
            _user.Press("NEXT");
            _user.WaitForText("Select market");
        }

        private void OpenOrder(string market, string side, string orderType)
        {
            _user.Send("/AddNewOrder");
            _user.WaitForText("Add order", "Select profile");
            SelectProfile();
            _user.Press(market);
            _user.WaitForText("Select side");
            _user.Press(side);
            _user.WaitForText("Select order type");
            _user.Press(orderType);
            _user.WaitForText("Input symbol");
        }

        private void PlaceLimitOrder(string symbol, string price)
        {
            OpenOrder("FUTURES", "BUY", "LIMIT");
            _user.Send(symbol);
            _user.WaitForText(symbol, "input order size");
            _user.Send("100");
            _user.WaitForText("Input price");
            _user.Send(price);
            _user.WaitForText($"Price: {price} ");
            Execute();
        }

        private void Execute()
        {
            _user.Press("EXECUTE");
            _user.WaitForText(Profile, "Success: 1");
        }

        private (double Usdt, double Btc) SpotBalance()
        {
            _user.Send("/getbalance");
            _user.WaitForText("Balance", "Select profile");
            SelectProfile();
            _user.Press("SPOT");
            _user.WaitForText("Market: SPOT", "Execute request?");
            _user.Press("EXECUTE");
            var text = _user.WaitForText($"{Profile}:", "USDT:").Text;
            return (Amount(text, "USDT"), Amount(text, "BTC"));
        }

        private static double Amount(string text, string asset)
            => double.Parse(Regex.Match(text, $@"{asset}: ([\d.]+)").Groups[1].Value, CultureInfo.InvariantCulture);
    }
}
