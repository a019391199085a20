using LandeRo.Types;

namespace LandeRo.Network
{
    /// <summary>
    /// Filled order
    /// Reference: https://developers.binance.com/docs/derivatives/usds-margined-futures/trade/rest-api/Account-Trade-List
    /// </summary>
    public class FilledOrderInfo
    {
        public bool buyer; // If true, then order was placed as bid
        public decimal commission;
        public string commissionAsset;
        public string id; // Trade Id for Order. Note! It is NOT equal to ClientId, not Globally unique for some exchanges (Gate as example), it can be duplicated in different pairs
        public bool maker;
        public bool isBuyer; // buyer only
        public bool isMaker; // maker only
        public bool isBestMatch; // binance specyfic
        public bool isIsolated; // binance specyfic
        public string orderId;
        public decimal price;
        public decimal qty;
        public decimal baseQty; // qty used only at the last filled order in case of partial completion. qty == baseQty until that.
        public decimal quoteQty;
        public double realizedPnl; // Last realized profit of a trade
        // For either a long or short position:
        // BUY (long) check OrderSideType to determine if the order is short or long.
        // SELL (short) check OrderSideType to determine if the order is short or long.
        public OrderSideType side;
        public PositionSide positionSide; // hedged mode only
        public string symbol;
        public string marginAsset; // binance specyfic
        public string pair;
        public long time;
        public string orderListId; // Unless OCO, the value will always be -1

        /// <summary>
        /// Strings start as "" so consumers can read them without null checks, and orderListId
        /// starts as "" rather than -1. Numbers and flags keep their defaults of zero and false.
        /// </summary>
        public FilledOrderInfo()
        {
            commissionAsset = "";
            id = "";
            orderId = "";
            symbol = "";
            marginAsset = "";
            pair = "";
            orderListId = "";
        }
    }
}
