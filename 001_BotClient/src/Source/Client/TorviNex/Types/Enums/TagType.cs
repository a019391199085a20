using System.ComponentModel;

namespace TorviNex.Types.Enums;

public enum TagType : byte {
  UNKNOWN,
  [Description("b")]
  BOLD,
  [Description("i")]
  ITALIC,
  [Description("u")]
  UNDERLINE,
  [Description("s")]
  STRIKELINE,
  [Description("a")]
  LINK,
  [Description("tg-spoiler")]
  SPOILER,
  [Description("pre")]
  PREFORMATTED,
  [Description("code")]
  MONOSPACE
}
