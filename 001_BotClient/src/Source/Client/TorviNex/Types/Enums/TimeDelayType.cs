using System.ComponentModel;

namespace TorviNex.Types.Enums;

public enum TimeDelayType {
  NEVER = 0,
  [Description("30s")]
  S_30 = 30,
  [Description("60s")]
  S_60 = 60,
  [Description("5m")]
  M_5 = 300,
  [Description("15m")]
  M_15 = 900,
  [Description("30m")]
  M_30 = 1800,
  [Description("1h")]
  H_1 = 3600,
  [Description("2h")]
  H_2 = 7200,
  [Description("24h")]
  H_24 = 86400
}
