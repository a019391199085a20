namespace TorviNex.Types.Enums;

public static class AlgorithmTakeProfit {
  public const string takeProfitIsOn = "takeProfitIsOn";
  public const string takeProfitPercentage = "takeProfitPercentage";
}
