namespace LandeRo.Types
{
    public enum ReportClosedByType : byte
    {
    }
}
