namespace LandeRo.Types
{
    public enum ArchiveType : byte
    {
    }
}
