/*
 * Byte-sized commands asking for deposit info or a deposit address.
 */
namespace LandeRo.Network
{
    public enum DepositRequestCommand : byte
    {
        GET_INFO    = 0,
        GET_ADDRESS = 1,
    }
}
