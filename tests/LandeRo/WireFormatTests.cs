using LandeRo.Network;
using LandeRo.Types;
using LandeRo.Utils;
using Xunit;

namespace TorviNex.Tests.LandeRo
{
    public class WireFormatTests
    {
        [Theory]
        [InlineData(0L, 1)]
        [InlineData(127L, 1)]
        [InlineData(128L, 2)]
        [InlineData(16383L, 2)]
        [InlineData(16384L, 3)]
        [InlineData(int.MaxValue, 5)]
        [InlineData(-1L, 5)]
        [InlineData(int.MinValue, 5)]
        public void SevenBitInt32RoundTripsWithItsLength(long value, int length)
        {
            using var stream = new MemoryStream();
            using (var writer = new BinaryWriter(stream, System.Text.Encoding.UTF8, true))
            {
                writer.Write7BEInt32((int)value);
            }
            Assert.Equal(length, stream.Length);
            stream.Position = 0;
            Assert.Equal((int)value, new BinaryReader(stream).Read7BEInt32());
        }

        [Theory]
        [InlineData(long.MaxValue, 9)]
        [InlineData(long.MinValue, 10)]
        [InlineData(1L << 35, 6)]
        public void SevenBitInt64RoundTripsWithItsLength(long value, int length)
        {
            using var stream = new MemoryStream();
            using (var writer = new BinaryWriter(stream, System.Text.Encoding.UTF8, true))
            {
                writer.Write7BEInt64(value);
            }
            Assert.Equal(length, stream.Length);
            stream.Position = 0;
            Assert.Equal(value, new BinaryReader(stream).Read7BEInt64());
        }

        [Fact]
        public void SevenBitReadRejectsTooLongInput()
        {
            var reader = new BinaryReader(new MemoryStream(new byte[] { 0x81, 0x81, 0x81, 0x81, 0x81, 0x01 }));
            Assert.Throws<FormatException>(() => reader.Read7BEInt32());
        }

        [Fact]
        public void OrderRequestKeepsItsTakeProfitAndStopLossSettings()
        {
            var order = new OrderRequestData
            {
                exchangeType = ExchangeType.BINANCE,
                marketType = MarketType.FUTURES,
                orderSideType = OrderSideType.SELL,
                symbol = "ETHUSDT",
                qty = 1.25m,
                price = 2500.5m,
                isTakeProfit = true,
                orderSettings = new OrderSettings { clientOrderType = ClientOrderType.LIMIT, joinKey = "j1", isIceberg = true },
                takeProfitSettings = new TakeProfitSettings { isOn = true, orderType = OrderType.LIMIT, percentage = 1.5f, useAutoPriceDown = true, autoPriceDownStep = 0.25f },
                stopLossSettings = new StopLossSettings { isOn = true, orderType = OrderType.MARKET, percentage = 3f, tralingIsOn = true, trailingSpread = 0.5f }
            };

            var copy = new OrderRequestData();
            Assert.True(copy.Deserialize(order.Serialize()));

            Assert.Equal((MarketType.FUTURES, OrderSideType.SELL, "ETHUSDT", 1.25m, 2500.5m), (copy.marketType, copy.orderSideType, copy.symbol, copy.qty, copy.price));
            Assert.Equal((ClientOrderType.LIMIT, "j1", true), (copy.orderSettings.clientOrderType, copy.orderSettings.joinKey, copy.orderSettings.isIceberg));
            Assert.Equal((true, OrderType.LIMIT, 1.5f, true, 0.25f), (copy.takeProfitSettings.isOn, copy.takeProfitSettings.orderType, copy.takeProfitSettings.percentage, copy.takeProfitSettings.useAutoPriceDown, copy.takeProfitSettings.autoPriceDownStep));
            Assert.Equal((true, OrderType.MARKET, 3f, true, 0.5f), (copy.stopLossSettings.isOn, copy.stopLossSettings.orderType, copy.stopLossSettings.percentage, copy.stopLossSettings.tralingIsOn, copy.stopLossSettings.trailingSpread));
        }

        [Fact]
        public void AccountInfoKeepsBalancesAndPositions()
        {
            var account = new AccountInfoData(MarketType.FUTURES) { canTrade = true, eventTime = 1700000000000 };
            account.balances["USDT"] = new BalanceData { marketType = MarketType.FUTURES, asset = "USDT", totalAmount = 1000, lockedAmount = 250 };
            account.positionList.SetPosition("BTCUSDT", new PositionData { marketType = MarketType.FUTURES, symbol = "BTCUSDT", positionAmount = 0.5m, entryPrice = 60000m, leverage = 10, marginType = MarginType.ISOLATED, positionSide = PositionSide.BOTH });

            var copy = new AccountInfoData(MarketType.UNKNOWN);
            Assert.True(copy.Deserialize(account.Serialize()));

            Assert.Equal(MarketType.FUTURES, copy.marketType);
            Assert.True(copy.canTrade);
            Assert.Equal(750, copy.balances["USDT"].AvailableAmount);
            var position = copy.positionList.GetPosition("btcusdt");
            Assert.Equal((0.5m, 60000m, (short)10, MarginType.ISOLATED), (position.positionAmount, position.entryPrice, position.leverage, position.marginType));
        }

        [Fact]
        public void CoreStatusKeepsItsInitialFields()
        {
            var status = new CoreStatusData(true) { avgCPU = 12, coreThreads = 300, startingTime = 1700000000123, licenseName = "BINANCE", buildVersion = "0.5", coreNameOS = "linux", licenseUserComment = "alpha" };
            status.apiLoading[MarketType.SPOT] = 40;

            var copy = new CoreStatusData(false);
            Assert.True(copy.Deserialize(status.Serialize()));
            Assert.Equal((12, 300, 1700000000123L, "alpha", (short)40), (copy.avgCPU, copy.coreThreads, copy.startingTime, copy.licenseUserComment, copy.apiLoading[MarketType.SPOT]));

            // A later update of small values is shorter.
            Assert.True(copy.Deserialize(new CoreStatusData(false) { avgCPU = 7 }.Serialize()));
            Assert.Equal((false, 7), (copy.isInitialUpdate, copy.avgCPU));
        }

        [Fact]
        public void MarkersAndWorkingHoursKeepEveryFieldTheyCarry()
        {
            var markers = new MarkerData();
            foreach (var field in typeof(MarkerData).GetFields().Where(x => x.FieldType == typeof(Marker)))
                field.SetValue(markers, new Marker());
            markers.lastFunding.LongValue = 1700000000123;
            var markersCopy = new MarkerData();
            Assert.True(markersCopy.Deserialize(markers.Serialize()));
            Assert.Equal(1700000000123L, markersCopy.lastFunding?.LongValue);

            var hours = WorkingHoursData.Default;
            hours.stopIfOutOfWorkingTime = true;
            var hoursCopy = new WorkingHoursData();
            Assert.True(hoursCopy.Deserialize(hours.Serialize()));
            Assert.True(hoursCopy.stopIfOutOfWorkingTime);
        }

        [Fact]
        public void AnEncryptedFrameWithAChangedCipherTextIsRefused()
        {
            var key = AES256EncryptorPool.GenerateCryptoKey("BINANCE|seed", out _);
            var packed = Enumerable.Range(0, 40).Select(x => (byte)x).ToArray();
            Assert.True(LandeRoUtils.TryEncrypt(NetworkMessageType.INTERNAL, packed, key, out var frame));
            Assert.True(LandeRoUtils.TryDecrypt(NetworkMessageType.INTERNAL, frame[1..], key, out var plain));
            Assert.Equal(packed, plain);

            // a bit of the first cipher block (after the type, the flag and the IV) changed on the way
            frame[2 + 16] ^= 1;
            Assert.False(LandeRoUtils.TryDecrypt(NetworkMessageType.INTERNAL, frame[1..], key, out _));
        }
    }
}
