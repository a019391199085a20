// Stand-in for the trading Core service: the TP/SL records of the profile's CoreState (cancel, panic sell, split, join).
using LandeRo.Network;
using LandeRo.Types;

namespace Core
{
    public class TPSLHandlers
    {
        private readonly CoreState _state;

        public TPSLHandlers(CoreState state)
        {
            _state = state;
        }

        public NotificationMessageData CancelTPSL(TPSLInfoData request)
        {
            var record = Find(request.id);
            if (record == null)
            {
                return Replies.Error($"No TP/SL {request.id}");
            }

            _state.TPSLs.infoData.Remove(record);
            _state.TPSLQuantities.Remove(record);
            _state.TPSLsChanged = true;
            return Replies.Ok($"TP/SL {record.id} {record.symbol.ToUpper()} cancelled");
        }

        // Closes the record's quantity at the table price and drops the record
        public NotificationMessageData PanicSellTPSL(TPSLInfoData request)
        {
            var record = Find(request.id);
            if (record == null || !_state.TryGetPair(record.marketType, record.symbol, out var pair))
            {
                return Replies.Error($"No TP/SL {request.id}");
            }

            var side = record.side == OrderSideType.BUY ? OrderSideType.SELL : OrderSideType.BUY;
            var qty = Quantity(record);
            var price = (decimal)pair.TickerPrice;
            if (pair.marketType == MarketType.SPOT)
            {
                var (asset, cost) = _state.Cost(pair, side, qty, price);
                if (_state.Available(pair.marketType, asset) < cost)
                {
                    return Replies.Error($"Not enough {asset.ToUpper()} on {pair.marketType} to close TP/SL {record.id}");
                }
                _state.Fill(pair, side, qty, price, "TP/SL panic sell");
                _state.AddReport(pair, record.side, qty, (decimal)record.entryPrice, price, "TP/SL panic sell", CoreState.Now);
            }
            else
            {
                var held = _state.Position(pair).positionAmount;
                if (held == 0 || held > 0 != (record.side == OrderSideType.BUY))
                {
                    return Replies.Error($"No open position {pair.symbol.ToUpper()} on {pair.marketType} for TP/SL {record.id}");
                }
                _state.Fill(pair, side, Math.Min(qty, Math.Abs(held)), price, "TP/SL panic sell");
            }

            _state.TPSLs.infoData.Remove(record);
            _state.TPSLQuantities.Remove(record);
            _state.TPSLsChanged = true;
            return Replies.Ok($"TP/SL {record.id} {record.symbol.ToUpper()} closed at {pair.TickerPrice}");
        }

        // Into tpslSplitCount equal records (two when the count is not given)
        public NotificationMessageData SplitTPSL(TPSLInfoData request)
        {
            var record = Find(request.id);
            if (record == null)
            {
                return Replies.Error($"No TP/SL {request.id}");
            }

            var parts = Math.Max(2, (int)request.tpslSplitCount);
            var qty = Quantity(record) / parts;
            _state.TPSLQuantities[record] = Quantity(record) - qty * (parts - 1);
            record.qty /= parts;
            for (var i = 1; i < parts; i++)
            {
                var part = new TPSLInfoData();
                part.CopyFrom(record);
                part.id = _state.NextId();
                part.requestExchangeType = _state.Exchange;
                _state.TPSLs.infoData.Add(part);
                _state.TPSLQuantities[part] = qty;
            }
            _state.TPSLsChanged = true;
            return Replies.Ok($"TP/SL {record.id} {record.symbol.ToUpper()} split into {parts}");
        }

        // Into the first record: summed quantity, average entry price
        public NotificationMessageData JoinTPSL(TPSLInfoListData request)
        {
            var records = request.infoData.Select(x => x.id).Distinct().Select(Find).ToList();
            if (records.Count < 2 || records.Contains(null))
            {
                return Replies.Error("Joining needs two or more existing TP/SL");
            }
            if (records.Select(x => (x.marketType, x.symbol, x.side)).Distinct().Count() > 1)
            {
                return Replies.Error("Only TP/SL of one market, symbol and side can be joined");
            }

            var joined = records[0];
            var qty = records.Sum(x => x.qty);
            joined.entryPrice = records.Sum(x => x.qty * x.entryPrice) / qty;
            joined.qty = qty;
            _state.TPSLQuantities[joined] = records.Sum(Quantity);
            foreach (var record in records.Skip(1))
            {
                _state.TPSLs.infoData.Remove(record);
                _state.TPSLQuantities.Remove(record);
            }
            _state.TPSLsChanged = true;
            return Replies.Ok($"{records.Count} TP/SL {joined.symbol.ToUpper()} joined into {joined.id}");
        }

        private TPSLInfoData Find(long id)
        {
            return _state.TPSLs.infoData.Find(x => x.id == id);
        }

        // The exact quantity a fill gave the record, or its qty for a record made otherwise
        private decimal Quantity(TPSLInfoData record)
        {
            return _state.TPSLQuantities.TryGetValue(record, out var qty) ? qty : (decimal)record.qty;
        }
    }
}
