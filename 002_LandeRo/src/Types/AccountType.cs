namespace LandeRo.Types
{
    public enum AccountType : byte
    {
    }
}
