namespace LandeRo.Types
{
    public enum SortType
    {
        ASCENDING,
    }
}
