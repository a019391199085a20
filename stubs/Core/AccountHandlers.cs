// Stand-in for the trading Core service: leverage, margin type and transfers between wallets, applied to the profile's CoreState.
using LandeRo.Network;
using LandeRo.Types;
using LandeRo.Utils;

namespace Core
{
    public class AccountHandlers
    {
        private readonly CoreState _state;

        public AccountHandlers(CoreState state)
        {
            _state = state;
        }

        public NotificationMessageData ModifyLeverage(ModifyLeverageRequestData request)
        {
            if (request.marketType == MarketType.SPOT || !_state.TryGetPair(request.marketType, request.asset, out var pair))
            {
                return Replies.Error($"Unknown symbol {request.asset} on {request.marketType}");
            }

            _state.Leverages.TryGetMaxLeverage(pair.marketType, pair.symbol, out var maxLeverage);
            var leverage = request.actionType == ModifyLeverageRequestData.ActionType.MODIFY_TO_MAX ? (short)maxLeverage : request.newLeverage;
            if (leverage < 1 || leverage > maxLeverage)
            {
                return Replies.Error($"Leverage of {pair.symbol.ToUpper()} must be 1 to {maxLeverage}, not {leverage}");
            }

            var position = _state.Position(pair);
            var marginNeeded = Math.Abs(position.positionAmount) * position.entryPrice / leverage - position.margin;
            if (marginNeeded > _state.Available(pair.marketType, pair.marginAsset))
            {
                return Replies.Error($"Not enough {pair.marginAsset.ToUpper()} for leverage {leverage} on {pair.symbol.ToUpper()}");
            }

            _state.Leverages.AddOrUpdateLeverage(pair.marketType, pair.symbol, LeverageType.UNKNOWN, leverage);
            position.leverage = leverage;
            _state.Recalculate(pair.marketType);
            return Replies.Ok($"{pair.symbol.ToUpper()} leverage {leverage}");
        }

        public NotificationMessageData ModifyMarginType(ModifyMarginTypeRequestData request)
        {
            if (request.marketType == MarketType.SPOT || !_state.TryGetPair(request.marketType, request.symbol, out var pair))
            {
                return Replies.Error($"Unknown symbol {request.symbol} on {request.marketType}");
            }
            if (request.marginType == MarginType.UNKNOWN)
            {
                return Replies.Error($"No margin type given for {pair.symbol.ToUpper()}");
            }
            if (_state.Position(pair).IsOpen || _state.Orders[pair.marketType].orders.Values.Any(x => x.symbol == pair.symbol && LandeRoUtils.IsOpen(x)))
            {
                return Replies.Error($"Margin type of {pair.symbol.ToUpper()} can't change while it has a position or open orders");
            }

            _state.MarginTypes.AddOrUpdate(pair.marketType, pair.symbol, request.marginType);
            _state.Position(pair).marginType = request.marginType;
            _state.Recalculate(pair.marketType);
            return Replies.Ok($"{pair.symbol.ToUpper()} margin type {request.marginType}");
        }

        public NotificationMessageData TransferFunds(TransferFundsRequestData request)
        {
            if (!_state.Accounts.ContainsKey(request.transferFrom) || !_state.Accounts.ContainsKey(request.transferTo) || request.transferFrom == request.transferTo)
            {
                return Replies.Error($"Can't transfer from {request.transferFrom} to {request.transferTo}");
            }
            if (string.IsNullOrEmpty(request.asset) || request.amount <= 0)
            {
                return Replies.Error("An asset and a positive amount are needed");
            }

            if (!_state.Accounts[request.transferFrom].balances.TryGetValue(request.asset.ToLower(), out var from) || from.AvailableAmount < request.amount)
            {
                return Replies.Error($"Not enough {request.asset.ToUpper()} on {request.transferFrom}: {from?.AvailableAmount ?? 0} available");
            }

            from.totalAmount -= request.amount;
            _state.Balance(request.transferTo, request.asset).totalAmount += request.amount;
            _state.Recalculate(request.transferFrom);
            _state.Recalculate(request.transferTo);
            return Replies.Ok($"{request.amount} {from.asset.ToUpper()} moved from {request.transferFrom} to {request.transferTo}");
        }
    }
}
