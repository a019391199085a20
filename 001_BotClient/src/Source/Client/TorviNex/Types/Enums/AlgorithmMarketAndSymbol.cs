using LandeRo.Algorithms;

namespace TorviNex.Types.Enums;

public static class AlgorithmMarketAndSymbol {
  public const string marketType = "marketType";
  public const string symbol = ArgumentName.SYMBOL;
}
