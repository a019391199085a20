using LandeRo.Network;

namespace TorviNex.Types;
public sealed class CoreActionData : NetworkData {
  public enum ActionType : byte {
    UNKNOWN = 0,
    SHUTDUWN,
    RESTART,
    RESTART_NO_UPDATE,
    RESTART_WITH_CLEAR_DAT,
    RESTART_WITH_CLEAR_ARCHIVE_DATE
  }

  public CoreServiceCommand Action { get; set; }
}
