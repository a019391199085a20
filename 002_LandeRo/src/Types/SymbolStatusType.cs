namespace LandeRo.Types
{
    public enum SymbolStatusType : byte
    {
        PRE_TRADING,
        TRADING,
        BREAK,
    }
}
