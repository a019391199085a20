/*
 * Packs a trade's time and buy/sell side into one ulong next to its quantity and price. Because of
 * Obsolete with error=true, any reference to this type is a compile error.
 */
using LandeRo.Utils;
using System;

namespace LandeRo.Structs
{
    [Obsolete("Not used", true)]
    public struct BaseTradeData
    {
        /// <summary>
        /// The top bit holds the side, and the lower 63 bits hold the time.
        /// </summary>
        const ulong IsBuyBit = 0x8000_0000_0000_0000;
        const ulong TradeTimeMask = ~IsBuyBit;

        /// <summary>
        /// 8 + 8 + 8 = 24 bytes.
        /// </summary>
        public const int SizeOf = sizeof(double) + sizeof(double) + sizeof(ulong);

        public double Quantity;
        public double Price;
        internal ulong TradeTimeAndFlag;

        public long TradeTime
        {
            get => (long)(TradeTimeAndFlag & TradeTimeMask);
            set
            {
                var v = (ulong)value;
                // A negative time would set the top bit and overwrite the side flag.
                if (value < 0)
                    throw new ArgumentOutOfRangeException($"TradeTime can't be negative: {value}");
                // Keeps the existing side bit. For example, IsBuy with a time of 1000 stores
                // 0x8000_0000_0000_03E8.
                TradeTimeAndFlag = (TradeTimeAndFlag & IsBuyBit) | v;
            }
        }

        public bool IsBuy
        {
            get => (TradeTimeAndFlag & IsBuyBit) != 0;
            set => TradeTimeAndFlag = (TradeTimeAndFlag & TradeTimeMask) | (value ? IsBuyBit : 0);
        }

        public string TradeTimeAsStr => LandeRoUtils.ToDateTimeString(TradeTime);

        public override string ToString()
        {
            return $"({(IsBuy ? "BUY" : "SEL")} {Quantity} * {Price} @ {TradeTimeAsStr})";
        }
    }
}
