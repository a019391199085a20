namespace LandeRo.Types
{
    public enum AutoStopsTimeFrame
    {
        H1,
        H2,
        H3,
        H6,
        H12,
        D1,
        D3,
        D7,
        D30,
    }
}
