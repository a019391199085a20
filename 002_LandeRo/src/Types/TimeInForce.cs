namespace LandeRo.Types
{
    public enum TimeInForce : byte
    {
        UNKNOWN = 0,
        GTC,
        IOC,
        FOK,
        GTX,
    }
}
