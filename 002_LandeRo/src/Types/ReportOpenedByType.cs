namespace LandeRo.Types
{
    public enum ReportOpenedByType : byte
    {
    }
}
