namespace LandeRo.Types
{
    // One value per interval; the OKX (MINUTE_n) and Bybit (MIN_n) spellings name the same values as the Binance ones.
    public enum KlineInterval : byte
    {
        I1,
        I1m,
        I3m,
        I5m,
        I15m,
        I30m,
        I1h,
        I2h,
        I4h,
        I6h,
        I12h,
        I1d,
        I3d,
        I1w,
        I1M,

        MINUTE_1 = I1m,
        MINUTE_3 = I3m,
        MINUTE_5 = I5m,
        MINUTE_15 = I15m,
        MINUTE_30 = I30m,

        MIN_1 = I1m,
        MIN_3 = I3m,
        MIN_5 = I5m,
        MIN_15 = I15m,
        MIN_30 = I30m,

        HOUR_1 = I1h,
        HOUR_2 = I2h,
        HOUR_4 = I4h,
        HOUR_6 = I6h,
        HOUR_12 = I12h,
        DAY_1 = I1d,
        DAY_3 = I3d,
        WEEK_1 = I1w,
        MONTH_1 = I1M,
    }
}
