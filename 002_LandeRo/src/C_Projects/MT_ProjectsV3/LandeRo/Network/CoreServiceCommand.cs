/*
 * Byte codes for service control. The unnumbered commands follow RESTART, so RESTART_WITH_UPDATE
 * is 3 and START is 6.
 */
namespace LandeRo.Network
{
    public enum CoreServiceCommand : byte
    {
        UNDEFINED = 0,
        GET_STATUS = 1,
        RESTART = 2,
        RESTART_WITH_UPDATE,
        RESTART_WITH_CLEAR_ORDERS_CACHE,
        RESTART_WITH_CLEAR_ARCHIVE_DATA,
        START,
        SHUTDOWN = 100,
        COMMAND_REPLY = 200,
    }
}
