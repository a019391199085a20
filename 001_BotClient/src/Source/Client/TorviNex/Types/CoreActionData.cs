/*
 * Carries one service command over the network as a single byte; Deserialize accepts only a
 * non-null payload of exactly one byte and casts it back.
 */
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

  public override byte[] Serialize() => new[] { (byte)Action };

  public override bool Deserialize(byte[] data) {
    if(data == null || data.Length != 1)
      return false;

    Action = (CoreServiceCommand)data[0];
    return true;
  }
}
