namespace LandeRo.Types
{
    public enum StorageType
    {
    }
}
