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

  public const string priceDistance = PRICE_DISTANCE;
  public const string longPeriod = LONG_PERIOD;
  public const string shortPeriod = SHORT_PERIOD;
  public const string triggerDistance = TRIGGER_DISTANCE;

  public static readonly List<TimeFrame> longShortPeriodTimeFrames = new() { TimeFrame.ONE_SECOND, TimeFrame.TWO_SECONDS, TimeFrame.THREE_SECONDS, TimeFrame.FOUR_SECONDS, TimeFrame.FIVE_SECONDS, TimeFrame.TEN_SECONDS, TimeFrame.FIFTEEN_SECONDS,
                                                             TimeFrame.TWENTY_SECONDS, TimeFrame.TWENTY_FIVE_SECONDS, TimeFrame.THIRTY_SECONDS, TimeFrame.THIRTY_FIVE_SECONDS, TimeFrame.FORTY_SECONDS, TimeFrame.FORTY_FIVE_SECONDS, TimeFrame.FIFTY_SECONDS,
                                                             TimeFrame.FIFTY_FIVE_SECONDS, TimeFrame.ONE_MINUTE, TimeFrame.THREE_MINUTES, TimeFrame.FIVE_MINUTES, TimeFrame.FIFTEEN_MINUTES, TimeFrame.THIRTY_MINUTES, TimeFrame.ONE_HOUR };

  public const string RULE_KEY_PRICE_DISTANCE = "##DIST##";
  public const string RULE_KEY_SHORT_PERIOD = "##SHORTP##";
  public const string RULE_KEY_LONG_PERIOD = "##LONGP##";
  public const string RULE_KEY_TRIGGER_DISTANCE = "##TRG##";

  public const string RULE_KEY_MULTI_ORDERS_COUNT = "##MOCOUNT##";
  public const string RULE_KEY_MULTI_ORDERS_DISTANCE = "##MODIST##";
  public const string RULE_KEY_MULTI_ORDERS_SIZE_INCREASE = "##MOSZINC##";
}
