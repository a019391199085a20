namespace LandeRo.Types
{
    public enum AutoStopsTimeFrame
    {
        H1,
    }
}
