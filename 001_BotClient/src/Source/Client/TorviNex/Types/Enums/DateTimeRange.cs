namespace TorviNex.Types.Enums;

public enum DateTimeRange : byte {
  TODAY,
  LAST_3_DAYS,
  THIS_MONTH,
  LAST_MONTH
}
