namespace LandeRo.Types
{
    public enum OrderStatus : byte
    {
        UNKNOWN = 0,
        NEW,
        PARTIALLY_FILLED,
        FILLED,
        CANCELED,
        REJECTED,
        EXPIRED,
        PREORDER,
        MOVED,
        REMOVED,
        TRIGGERED,
    }
}
