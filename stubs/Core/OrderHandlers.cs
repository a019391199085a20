// Stand-in for the trading Core service: orders and panic sell, applied to the profile's CoreState instead of an exchange.
using LandeRo.Network;
using LandeRo.Types;
using LandeRo.Utils;

namespace Core
{
    public class OrderHandlers
    {
        private readonly CoreState _state;

        public OrderHandlers(CoreState state)
        {
            _state = state;
        }

        // A MARKET order fills at once at the table price; any other order stays open until cancelled.
        public NotificationMessageData PlaceOrder(OrderRequestData request)
        {
            if (!_state.TryGetPair(request.marketType, request.symbol, out var pair))
            {
                return Replies.Error($"Unknown symbol {request.symbol} on {request.marketType}");
            }

            if (request.orderSideType != OrderSideType.BUY && request.orderSideType != OrderSideType.SELL)
            {
                return Replies.Error($"No side given for {pair.symbol.ToUpper()}");
            }

            var orderType = Enum.TryParse(request.orderSettings.clientOrderType.ToString(), out OrderType type) ? type : OrderType.LIMIT;
            var isMarket = orderType == OrderType.MARKET;
            var price = isMarket ? (decimal)pair.TickerPrice : request.price;
            var qty = request.qty;
            var error = Replies.Ok("");
            if (!pair.MinNotionalFilter(price, ref price, request.qty, ref qty, request.orderSideType, orderType, ref error, false))
            {
                return error;
            }

            var (asset, cost) = _state.Cost(pair, request.orderSideType, qty, price);
            if (_state.Available(pair.marketType, asset) < cost)
            {
                return Replies.Error($"Not enough {asset.ToUpper()} on {pair.marketType}: {cost} needed, {_state.Available(pair.marketType, asset)} available");
            }

            var clientOrderId = string.IsNullOrEmpty(request.clientOrderId) ? $"core-{_state.NextId()}" : request.clientOrderId;
            if (_state.Orders[pair.marketType].TryGetOrder(clientOrderId, out _))
            {
                return Replies.Error($"Order {clientOrderId} already exists");
            }

            var order = new OrderData
            {
                marketType = pair.marketType,
                symbol = pair.symbol,
                orderId = _state.NextId().ToString(),
                parentClientOrderId = request.parentClientOrderId,
                clientOrderId = clientOrderId,
                creationTime = CoreState.Now,
                transactTime = CoreState.Now,
                price = price,
                stopPrice = request.stopPrice,
                qty = qty,
                status = OrderStatus.NEW,
                timeInForce = TimeInForce.GTC,
                orderType = orderType,
                tpslStatus = request.tpslStatus,
                side = request.orderSideType,
                positionSide = pair.marketType == MarketType.SPOT ? PositionSide.UNKNOWN : PositionSide.BOTH,
                isStopLoss = request.isStopLoss,
                isTakeProfit = request.isTakeProfit,
                orderSettings = request.orderSettings,
                takeProfitSettings = request.takeProfitSettings,
                stopLossSettings = request.stopLossSettings,
                groupID = request.groupID
            };
            if (isMarket)
            {
                _state.Fill(pair, order.side, qty, price, "manual");
                order.status = OrderStatus.FILLED;
                order.executedQty = qty;
                order.avgPrice = price;
                order.executedQtyUSDT = (double)(qty * price);
                if (order.takeProfitSettings.isOn || order.stopLossSettings.isOn)
                {
                    var record = new TPSLInfoData
                    {
                        id = _state.NextId(),
                        marketType = order.marketType,
                        openTime = order.transactTime,
                        symbol = order.symbol,
                        side = order.side,
                        qty = (double)qty,
                        entryPrice = (double)price,
                        takeProfitSettings = order.takeProfitSettings,
                        stopLossSettings = order.stopLossSettings,
                        requestExchangeType = _state.Exchange
                    };
                    _state.TPSLs.infoData.Add(record);
                    _state.TPSLQuantities[record] = qty;
                    _state.TPSLsChanged = true;
                }
            }

            _state.Orders[pair.marketType].AddOrUpdateOrder(order);
            _state.Recalculate(pair.marketType);
            return Replies.Ok($"{order.side} {order.qty} {order.symbol.ToUpper()} {order.orderType}: {order.status}");
        }

        public NotificationMessageData CancelOrder(OrderRequestData request)
        {
            if (!_state.Orders.TryGetValue(request.marketType, out var orders) || !orders.TryGetOrder(request.clientOrderId, out var order))
            {
                return Replies.Error($"No order {request.clientOrderId} on {request.marketType}");
            }
            if (!LandeRoUtils.IsOpen(order))
            {
                return Replies.Error($"Order {order.clientOrderId} is {order.status}");
            }

            order.status = OrderStatus.CANCELED;
            order.transactTime = CoreState.Now;
            _state.Recalculate(order.marketType);
            return Replies.Ok($"Order {order.clientOrderId} cancelled");
        }

        // All open orders of the market, or those listed, or those of the symbol
        public NotificationMessageData CancelOrderList(OrderListCancelRequestData request)
        {
            if (!_state.Orders.TryGetValue(request.marketType, out var orders))
            {
                return Replies.Error($"No market {request.marketType}");
            }

            var cancelled = orders.orders.Values.Where(order => LandeRoUtils.IsOpen(order) &&
                (request.cancelAll ||
                 request.orderListData != null && request.orderListData.orders.ContainsKey(order.clientOrderId) ||
                 string.Equals(order.symbol, request.symbol, StringComparison.OrdinalIgnoreCase))).ToList();
            if (cancelled.Count == 0 && !request.cancelAll)
            {
                return Replies.Error($"No open orders {request.symbol} on {request.marketType}");
            }

            foreach (var order in cancelled)
            {
                order.status = OrderStatus.CANCELED;
                order.transactTime = CoreState.Now;
            }
            _state.Recalculate(request.marketType);
            return Replies.Ok($"{cancelled.Count} orders cancelled");
        }

        // Closes the symbol's position at the table price
        public NotificationMessageData PanicSell(PanicSellRequestData request)
        {
            if (!_state.TryGetPair(request.marketType, request.symbol, out var pair))
            {
                return Replies.Error($"Unknown symbol {request.symbol} on {request.marketType}");
            }

            var position = _state.Position(pair);
            if (!position.IsOpen)
            {
                return Replies.Error($"No open position {pair.symbol.ToUpper()} on {pair.marketType}");
            }

            var side = position.positionAmount > 0 ? OrderSideType.SELL : OrderSideType.BUY;
            var qty = Math.Abs(position.positionAmount);
            _state.Fill(pair, side, qty, (decimal)pair.TickerPrice, "panic sell");
            return Replies.Ok($"Position {pair.symbol.ToUpper()} closed: {side} {qty} at {pair.TickerPrice}");
        }
    }
}
