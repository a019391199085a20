using LandeRo.Types;

namespace TorviNex.Types.Enums;
public static class AlgorithmMarketWatcherParameters {
  public const String AVG_TIMEFRAME = "avgTimeframe";
  public const String BID_DELTA = "bidDelta";
  public const String ASK_DELTA = "askDelta";
  public const string SIGNAL_FREQUENCY = "signalFrequency";

  public const string avgTimeframe = AVG_TIMEFRAME;
  public const string bidDelta = BID_DELTA;
  public const string askDelta = ASK_DELTA;
  public const string signalFrequency = SIGNAL_FREQUENCY;

  public static readonly List<TimeFrame> avgTimeFrames = new() { TimeFrame.ONE_MINUTE, TimeFrame.THREE_MINUTES, TimeFrame.FIVE_MINUTES, TimeFrame.FIFTEEN_MINUTES, TimeFrame.THIRTY_MINUTES, TimeFrame.ONE_HOUR, TimeFrame.ONE_DAY };
}
