namespace TorviNex.Types.Enums;

public static class AlgorithmStopLoss {
  public const string stopLossIsOn = "stopLossIsOn";
  public const string stopLossPercentage = "stopLossPercentage";
  public const string stopLossTrailingIsOn = "stopLossTrailingIsOn";
  public const string stopLossTrailingSpread = "stopLossTrailingSpread";
}
