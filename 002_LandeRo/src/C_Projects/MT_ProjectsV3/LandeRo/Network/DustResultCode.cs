/*
 * Dust result codes; the unnumbered errors take the values 2 through 5.
 */
namespace LandeRo.Network
{
    public enum DustResultCode
    {
        INITIAL_STATE = 0, SUCCEEDED = 1, ERROR_NOT_SUPPORTED, ERROR_NO_DUST_FOUND, ERROR_NOT_PERMITED, ERROR_TOO_OFTEN,
        ERROR_OTHER=6,
    }
}
