using System.Security.Cryptography;
using System.Text;
using LandeRo.Types;
using LandeRo.Utils;
using Xunit;
using static LandeRo.Types.MarketType;
using OT = LandeRo.Types.OrderType;
using TS = LandeRo.Types.TPSLStatus;

namespace TorviNex.Tests.LandeRo
{
    public class ExchangeRulesTests
    {
        private static (bool, OT, TS, bool, OT, TS) TpSl(IExchangeUtils utils, bool tpOn, OT tpType, bool slOn, OT slType, ChangeType change = ChangeType.TAKE_PROFIT)
        {
            utils.GetTPSLsettings(new TakeProfitSettings { isOn = tpOn, orderType = tpType, percentage = 1 }, new StopLossSettings { isOn = slOn, orderType = slType, percentage = 2 }, out var tp, out var sl, change);
            Assert.Equal((1f, 2f), (tp.percentage, sl.percentage));
            return (tp.isOn, tp.orderType, tp.status, sl.isOn, sl.orderType, sl.status);
        }

        private static string Kline(IExchangeUtils utils, KlineInterval interval) => utils.GetKlineIntervalString(interval, out var text) ? text : null;

        private static (OT, TimeInForce) Order(IExchangeUtils utils, MarketType market, ClientOrderType type)
        {
            utils.GetOrderProperties(market, type, out var orderType, out var timeInForce);
            return (orderType, timeInForce);
        }

        [Fact]
        public void EachExchangeMapsMarketsOrdersIntervalsAndStopsItsOwnWay()
        {
            IExchangeUtils binance = new BinanceExchangeUtils(), bybit = new BybitExchangeUtils(), okx = new OKExExchangeUtils();

            Assert.Equal(new[] { "BINANCE", "BYBIT", "OKEX" }, new[] { binance.CoreConfigID, bybit.CoreConfigID, okx.CoreConfigID });
            Assert.Equal((true, false, true, false), (binance.IsMarketValid(DELIVERY), bybit.IsMarketValid(DELIVERY), okx.IsMarketValid(DELIVERY), binance.IsMarketValid(MARGIN)));

            Assert.Equal(new[] { "4h", "240", "4H", "3d", null, "3D" }, new[] { KlineInterval.HOUR_4, KlineInterval.DAY_3 }.SelectMany(k => new[] { binance, bybit, okx }.Select(u => Kline(u, k))));

            Assert.Equal((OT.LIMIT, TimeInForce.GTX), Order(binance, FUTURES, ClientOrderType.POST_ONLY));
            Assert.Equal((OT.LIMIT_MAKER, TimeInForce.UNKNOWN), Order(binance, SPOT, ClientOrderType.POST_ONLY));
            Assert.Equal((OT.LIMIT, TimeInForce.UNKNOWN), Order(okx, SPOT, ClientOrderType.STOP_MARKET));
            Assert.Equal((ClientOrderType.STOP_LIMIT, ClientOrderType.LIMIT, ClientOrderType.MARKET), (binance.GetClientOrderType(OT.STOP_LIMIT), bybit.GetClientOrderType(OT.STOP_LIMIT), okx.GetClientOrderType(OT.STOP_MARKET)));

            Assert.Equal((OrderStatus.CANCELED, OrderStatus.UNKNOWN), (binance.GetOrderStatusFromString("expired_in_match"), binance.GetOrderStatusFromString("CANCELLED")));
            Assert.Equal((OrderStatus.CANCELED, OrderStatus.PREORDER, OrderStatus.FILLED), (bybit.GetOrderStatusFromString("Cancelled"), bybit.GetOrderStatusFromString("Created"), bybit.GetOrderStatusFromString("PartiallyFilledCanceled")));
            Assert.Equal((OrderStatus.NEW, OrderStatus.UNKNOWN), (okx.GetOrderStatusFromString("live"), okx.GetOrderStatusFromString(null)));
            Assert.Equal((OT.UNMANAGED, OT.UNKNOWN, OT.LIQUIDATION), (binance.GetOrderTypeFromString("take_profit_market"), bybit.GetOrderTypeFromString("STOP_MARKET"), okx.GetOrderTypeFromString("partial_liquidation")));
            Assert.Equal((TimeInForce.IOC, TimeInForce.GTC, PositionSide.UNKNOWN, PositionSide.BOTH), (binance.GetTimeInForceFromString("ioc"), okx.GetTimeInForceFromString("fok"), binance.GetPositionSideFromString("net"), okx.GetPositionSideFromString("NET")));

            // Binance makes whichever of TP and SL the exchange can hold real; a lone market stop becomes a stop-limit.
            Assert.Equal((true, OT.LIMIT, TS.REAL, false, OT.MARKET, TS.VIRTUAL), TpSl(binance, true, OT.MARKET, false, OT.MARKET));
            Assert.Equal((false, OT.LIMIT, TS.VIRTUAL, true, OT.STOP_LIMIT, TS.REAL), TpSl(binance, false, OT.LIMIT, true, OT.MARKET));
            Assert.Equal((true, OT.MARKET, TS.VIRTUAL, true, OT.STOP_MARKET, TS.REAL), TpSl(binance, true, OT.MARKET, true, OT.STOP_MARKET));
            // Bybit and OKX keep stops virtual: a stop without take-profit is dropped when the TP was switched off, and turns the TP on when the SL was switched on.
            foreach (var utils in new[] { bybit, okx })
            {
                Assert.Equal((false, OT.LIMIT, TS.REAL, false, OT.MARKET, TS.VIRTUAL), TpSl(utils, false, OT.LIMIT, true, OT.MARKET));
                Assert.Equal((true, OT.LIMIT, TS.REAL, true, OT.MARKET, TS.VIRTUAL), TpSl(utils, false, OT.LIMIT, true, OT.MARKET, ChangeType.STOP_LOSS));
                Assert.Equal((true, OT.MARKET, TS.REAL, true, OT.LIMIT, TS.VIRTUAL), TpSl(utils, true, OT.MARKET, true, OT.STOP_MARKET));
            }

            using var hmac = new HMACSHA256(Encoding.UTF8.GetBytes("secret"));
            var hash = hmac.ComputeHash(Encoding.UTF8.GetBytes("instance-key"));
            Assert.Equal(Convert.ToHexString(hash).ToLowerInvariant(), bybit.CreateSignature("secret", "instance-key"));
            Assert.Equal(Convert.ToBase64String(hash), okx.CreateSignature("secret", "instance-key"));

            // The algorithm signature sits just before AlgorithmSignaturePosition, the instance id character one before it.
            const string clientOrderId = "abcdefghijklmnopqrstuvwxyz";
            Assert.Equal(new[] { "mn", "gh", "st" }, new[] { binance, bybit, okx }.Select(u => u.GetAlgSignatureFromClientOrderId(clientOrderId)));
            Assert.True(bybit.WasCreatedByThisInstance(clientOrderId, "f-instance"));
            Assert.False(bybit.WasCreatedByThisInstance(clientOrderId, "x-instance"));
            Assert.False(okx.WasCreatedByThisInstance("abc", "a"));

            Assert.Equal((1000, 500, 100, 100), (binance.GetDepthFrequency(SPOT, false), binance.GetDepthFrequency(DELIVERY, false), binance.GetDepthFrequency(FUTURES, true), okx.GetDepthFrequency(SPOT, false)));
            Assert.Equal(((short)6000, (short)2400), (binance.GetDefaultMaxApiLimit(MARGIN), binance.GetDefaultMaxApiLimit(FUTURES)));
            Assert.Throws<ArgumentException>(() => binance.GetDefaultMaxApiLimit(UNKNOWN));
            Assert.Throws<NotSupportedException>(() => bybit.GetDefaultMaxApiLimit(SPOT));

            Assert.True(okx.TryGetSpotEquivalentSymbol("btc-usdt-swap", out var spot) && spot == "btc-usdt");
            Assert.False(okx.TryGetSpotEquivalentSymbol("btcusdt", out spot));
        }
    }
}
