/*
 * Maps order sides and client order kinds to the internal position and order enums, and builds the
 * PREORDER record of an order from its request.
 */
using LandeRo.Network;
using LandeRo.Structs;
using LandeRo.Types;
using LandeRo.Utils;

namespace LandeRo.Extensions
{
    public static class OrderExtensions
    {
        /// <summary>
        /// In ONE_WAY mode every side maps to BOTH. Otherwise SELL gives SHORT, BUY gives LONG, and
        /// any other side falls back to BOTH.
        /// </summary>
        public static PositionSide ToPositionSide(this OrderSideType orderSideType, PositionModeType positionModeType)
        {
            if (positionModeType == PositionModeType.ONE_WAY) return PositionSide.BOTH;

            return orderSideType switch
            {
                OrderSideType.SELL => PositionSide.SHORT,
                OrderSideType.BUY => PositionSide.LONG,
                _ => PositionSide.BOTH
            };
        }

        /// <summary>
        /// Uses the same side mapping without a position mode, but an unmatched side gives UNKNOWN
        /// instead of BOTH.
        /// </summary>
        public static PositionSide ToPositionSide(this OrderSideType orderSideType)
        {
            return orderSideType switch
            {
                OrderSideType.SELL => PositionSide.SHORT,
                OrderSideType.BUY => PositionSide.LONG,
                _ => PositionSide.UNKNOWN
            };
        }

        /// <summary>
        /// Each client kind maps to the order type of the same name, and any other value gives
        /// UNKNOWN.
        /// </summary>
        public static OrderType ToOrderType(this ClientOrderType clientOrderType)
        {
            return clientOrderType switch
            {
                ClientOrderType.LIMIT => OrderType.LIMIT,
                ClientOrderType.MARKET => OrderType.MARKET,
                ClientOrderType.STOP_LIMIT => OrderType.STOP_LIMIT,
                ClientOrderType.STOP_MARKET => OrderType.STOP_MARKET,
                ClientOrderType.POST_ONLY => OrderType.POST_ONLY,
                _ => OrderType.UNKNOWN
            };
        }

        /// <summary>
        /// Copies the request fields into a new OrderData with status PREORDER and the current UTC
        /// time from TimeOffset. The order type comes from the client order type in the order
        /// settings, and isEmulated comes from its emulation flag. estimatedValueUSDT stays 0
        /// unless the caller passes an estimate.
        /// </summary>
        public static OrderData CreatePreOrder(this OrderRequestData requestData, OrderInfoData orderInfo, uint estimatedValueUSDT = 0)
        {
            return new OrderData
            {
                marketType = requestData.marketType,
                isStopLoss = requestData.isStopLoss,
                isTakeProfit = requestData.isTakeProfit,
                creationTime = TimeOffset.UtcNow,
                status = OrderStatus.PREORDER,
                symbol = requestData.symbol,
                side = requestData.orderSideType,
                clientOrderId = requestData.clientOrderId,
                parentClientOrderId = requestData.parentClientOrderId,
                estimatedValueUSDT = estimatedValueUSDT,
                groupID = requestData.groupID,
                info = orderInfo,
                qty = requestData.qty,
                price = requestData.price,
                stopPrice = requestData.price,
                orderType = requestData.orderSettings.clientOrderType.ToOrderType(),

                //TPSL & order settings
                tpslStatus = requestData.tpslStatus,
                orderSettings = requestData.orderSettings,
                takeProfitSettings = requestData.takeProfitSettings,
                stopLossSettings = requestData.stopLossSettings,
                isEmulated = requestData.orderSettings.isEmulationOn,

                //auto
                depthVolume = requestData.depthVolume,
                distanceAtOrder = requestData.distanceAtOrder,

                triggerInfos = requestData.triggerInfos
            };
        }
    }
}
