/*
 * Dust request kinds: fetch the initial state, or convert dust.
 */
namespace LandeRo.Network
{
    public enum DustRequestType
    {
        GET_INITIAL_STATE= 0,
        CONVERT_DUST = 1,
    }
}
