namespace TorviNex.Types.Enums;

public enum ButtonsType : byte {
  NONE,
  INLINE
}
