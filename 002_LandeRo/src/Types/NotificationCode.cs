namespace LandeRo.Types
{
    public enum NotificationCode : int
    {
        OK = -1,
        PRICE_FILTER_MINPRICE = 1,
        PRICE_FILTER_MAXPRICE,
        PERCENT_PRICE_MINPRICE,
        PERCENT_PRICE_MAXPRICE,
        LOT_SIZE_MINQTY,
        LOT_SIZE_MAXQTY,
        MIN_NOTIONAL,
        ERROR,
    }
}
