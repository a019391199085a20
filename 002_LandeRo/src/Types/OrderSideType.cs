namespace LandeRo.Types
{
    public enum OrderSideType : short
    {
        BUY,
        SELL,
        NONE,
    }
}
