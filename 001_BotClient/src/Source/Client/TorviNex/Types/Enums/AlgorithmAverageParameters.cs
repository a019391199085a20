/*
 * Holds the string keys and timeframe choices for the averaging algorithm's settings. Each setting
 * has an upper-case key name and, for four of them, a lower-case alias with the same value, so
 * either spelling gives an identical key. A separate set of `##`-delimited tokens stands for the
 * rule placeholders.
 */
using LandeRo.Types;

namespace TorviNex.Types.Enums;
public static class AlgorithmAverageParameters {
  public const string AVERAGE_PARAMETERS = "algorithmParameters";
  public const string PRICE_DISTANCE = "priceDistance";
  public const string LONG_PERIOD = "longPeriod";
  public const string SHORT_PERIOD = "shortPeriod";
  public const string TRIGGER_DISTANCE = "triggerDistance";
  public const string MULTI_ORDERS_IS_ON = "multiOrdersIsOn";
  public const string MULTI_ORDERS_COUNT = "multiOrdersCount";
  public const string MULTI_ORDERS_DISTANCE = "multiOrdersDistance";
  public const string MULTI_ORDERS_SIZE_INCREASE = "multiOrdersSizeIncrease";

  /// <summary>
  /// These aliases are bound to the upper-case constants, so changing a key string in one place
  /// changes both names.
  /// </summary>
  public const string priceDistance = PRICE_DISTANCE;
  public const string longPeriod = LONG_PERIOD;
  public const string shortPeriod = SHORT_PERIOD;
  public const string triggerDistance = TRIGGER_DISTANCE;

  /// <summary>
  /// Lists the 21 timeframes allowed for the long and short periods, in ascending order from SEC1
  /// through MIN60; being readonly, the list reference is fixed but its contents can still be
  /// changed at runtime.
  /// </summary>
  public static readonly List<TimeFrame> longShortPeriodTimeFrames = new() { TimeFrame.SEC1, TimeFrame.SEC2, TimeFrame.SEC3, TimeFrame.SEC4, TimeFrame.SEC5, TimeFrame.SEC10, TimeFrame.SEC15,
                                                             TimeFrame.SEC20, TimeFrame.SEC25, TimeFrame.SEC30, TimeFrame.SEC35, TimeFrame.SEC40, TimeFrame.SEC45, TimeFrame.SEC50,
                                                             TimeFrame.SEC55, TimeFrame.MIN1, TimeFrame.MIN3, TimeFrame.MIN5, TimeFrame.MIN15, TimeFrame.MIN30, TimeFrame.MIN60 };

  /// <summary>
  /// Placeholder tokens are wrapped in `##` on both sides, which keeps them distinct from the plain
  /// setting keys above.
  /// </summary>
  public const string RULE_KEY_PRICE_DISTANCE = "##DIST##";
  public const string RULE_KEY_SHORT_PERIOD = "##SHORTP##";
  public const string RULE_KEY_LONG_PERIOD = "##LONGP##";
  public const string RULE_KEY_TRIGGER_DISTANCE = "##TRG##";

  /// <summary>
  /// The multi-order tokens follow the same `##` pattern and pair with the MULTI_ORDERS_* keys,
  /// except that MULTI_ORDERS_IS_ON has no token.
  /// </summary>
  public const string RULE_KEY_MULTI_ORDERS_COUNT = "##MOCOUNT##";
  public const string RULE_KEY_MULTI_ORDERS_DISTANCE = "##MODIST##";
  public const string RULE_KEY_MULTI_ORDERS_SIZE_INCREASE = "##MOSZINC##";
}
