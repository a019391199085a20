namespace TorviNex.Types.Enums;

public static class AlgorithmShotParameters {
  public const string distance = "distance";
  public const string buffer = "buffer";
  public const string followPriceDelay = "followPriceDelay";
  public const string useTickerSource = "useTickerSource";

  public enum SourceType : byte {
    TICK,
    TRADE
  }
}
