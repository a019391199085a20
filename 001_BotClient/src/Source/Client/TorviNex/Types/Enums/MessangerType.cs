namespace TorviNex.Types.Enums;

public enum MessangerType : byte {
  TELEGRAM
}
