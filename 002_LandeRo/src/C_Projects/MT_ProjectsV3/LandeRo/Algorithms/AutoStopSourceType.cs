/*
 * Auto-stop source kinds: ANY is zero, and the specific sources are negative.
 */
namespace LandeRo.Algorithms
{
    public enum AutoStopSourceType
    {
        CURRENT_ALGORITHM = -3,
        LIQUIDATION = -2,
        MANUAL = -1,
        ANY = 0,
    }
}
