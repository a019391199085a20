using LandeRo.Types;
using TorviNex.Commands.Parsers;
using Xunit;

namespace TorviNex.Tests.Bot
{
    /// <summary>
    /// The signal parser in-process; its symbol lists and prices come from the fixture's exchange stand-in.
    /// </summary>
    [Collection("Bot")]
    public class DefaultTelegramParserTests
    {
        public DefaultTelegramParserTests(BotFixture bot)
        {
            // read once, when ExchangeManager first builds its exchanges
            Environment.SetEnvironmentVariable("TORVINEX_EXCHANGE_API", bot.ExchangeUrl);
        }

        [Fact]
        public void AKeyWordRejectsThePost()
        {
            Assert.False(new DefaultTelegramParser().TryParse("Scam alert: buy BTCUSDT now", out _));
        }

        [Fact]
        public void APostWithoutASymbolOfTheExchangeIsRejected()
        {
            Assert.False(new DefaultTelegramParser().TryParse("buy DOGEUSDT now", out _));
        }

        [Fact]
        public void WithoutWordsItIsABuyOnBinanceSpotAtTheExchangePrice()
        {
            Assert.True(new DefaultTelegramParser().TryParse("BTCUSDT", out var signals));

            var signal = Assert.Single(signals);
            Assert.Equal(ExchangeType.BINANCE, signal.exchangeType);
            Assert.Equal(MarketType.SPOT, signal.marketType);
            Assert.Equal(OrderSideType.BUY, signal.orderSide);
            Assert.Equal("btcusdt", signal.symbol);
            Assert.Equal(65000.10m, signal.price);
        }

        [Fact]
        public void ExchangeAndSellWordsChooseThemAndThePriceAfterTheSideIsTaken()
        {
            Assert.True(new DefaultTelegramParser().TryParse("bybit: short ETHUSDT at 3300.5", out var signals));

            var signal = Assert.Single(signals);
            Assert.Equal(ExchangeType.BYBIT, signal.exchangeType);
            Assert.Equal(OrderSideType.SELL, signal.orderSide);
            Assert.Equal(3300.5m, signal.price);

            // The exchange as the last word, and a whole price at the end of the post.
            Assert.True(new DefaultTelegramParser().TryParse("short ETHUSDT at 3300 bybit", out signals));
            Assert.Equal(ExchangeType.BYBIT, Assert.Single(signals).exchangeType);
            Assert.True(new DefaultTelegramParser().TryParse("bybit: short ETHUSDT at 3300", out signals));
            Assert.Equal(3300m, Assert.Single(signals).price);
        }

        [Fact]
        public void AMarketWordChoosesTheMarketAndItsPrice()
        {
            Assert.True(new DefaultTelegramParser().TryParse("ETHUSDT usdt-m", out var signals));

            var signal = Assert.Single(signals);
            Assert.Equal(MarketType.FUTURES, signal.marketType);
            Assert.Equal(3201.10m, signal.price);
        }

        [Fact]
        public void AChannelsOwnBuyWordTakesThePriceAfterIt()
        {
            var parser = new DefaultTelegramParser { BuyWords = new HashSet<string> { "moon" } };

            Assert.True(parser.TryParse("moon BTCUSDT 61000.5", out var signals));

            var signal = Assert.Single(signals);
            Assert.Equal(OrderSideType.BUY, signal.orderSide);
            Assert.Equal(61000.5m, signal.price);
        }

        [Fact]
        public void ThePriceKeepsEveryDecimalDigit()
        {
            Assert.True(new DefaultTelegramParser().TryParse("BUY BTCUSDT 0.04924 now", out var signals));

            Assert.Equal(0.04924m, Assert.Single(signals).price);
        }

        [Fact]
        public void SeveralSymbolsGiveOneSignalEachAtTheExchangePrices()
        {
            Assert.True(new DefaultTelegramParser().TryParse("buy ETHUSDT BTCUSDT", out var signals));

            Assert.Equal(new[] { ("ethusdt", 3200.55m), ("btcusdt", 65000.10m) },
                signals.Select(s => (s.symbol, s.price)).OrderBy(s => s.symbol == "btcusdt").ToArray());
        }

        [Fact]
        public void TakeProfitAndStopLossAreReadAsPercentages()
        {
            Assert.True(new DefaultTelegramParser().TryParse("buy BTCUSDT tp 5% sl 2%", out var signals));

            var signal = Assert.Single(signals);
            Assert.True(signal.useTakeProfit);
            Assert.Equal(5f, signal.takeProfitPercentage);
            Assert.True(signal.useStopLoss);
            Assert.Equal(2f, signal.stopLossPersentage);

            // A price is a price though a later part is in percent.
            Assert.True(new DefaultTelegramParser().TryParse("buy BTCUSDT 60000 tp 66000 sl 2%", out signals));
            Assert.Equal((10f, 2f), (signals[0].takeProfitPercentage, signals[0].stopLossPersentage));
            Assert.True(new DefaultTelegramParser().TryParse("buy BTCUSDT 60000 sl 57000 tp 5%", out signals));
            Assert.Equal((5f, 5f), (signals[0].takeProfitPercentage, signals[0].stopLossPersentage));
        }
    }
}
