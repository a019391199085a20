namespace LandeRo.Types
{
    public enum TradeModeType : byte
    {
    }
}
