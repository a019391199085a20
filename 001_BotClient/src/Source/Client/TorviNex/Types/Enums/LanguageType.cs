using System.ComponentModel;

namespace TorviNex.Types.Enums;

public enum LanguageType : byte {
  [Description("English")]
  EN,
  [Description("Русский")]
  RU
}
