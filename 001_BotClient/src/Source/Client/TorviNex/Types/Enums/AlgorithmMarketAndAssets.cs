using LandeRo.Algorithms;

namespace TorviNex.Types.Enums;

public static class AlgorithmMarketAndAssets {
  public const string marketType = "marketType";
  public const string quoteAssets = ArgumentName.QUOTE_ASSETS;
  public const string whiteList = ArgumentName.WHITE_LIST;
  public const string blackList = ArgumentName.BLACK_LIST;
}
