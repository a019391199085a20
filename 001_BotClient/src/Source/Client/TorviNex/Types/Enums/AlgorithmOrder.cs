namespace TorviNex.Types.Enums;

public static class AlgorithmOrder {
  public const string side = "side";
  public const string isEmulated = "isEmulated";
  public const string orderIsIceberg = "orderIsIceberg";
  public const string orderSizeUSDT = "orderSizeUSDT";
  public const string orderSizeMinUSDT = "orderSizeMinUSDT";
}
