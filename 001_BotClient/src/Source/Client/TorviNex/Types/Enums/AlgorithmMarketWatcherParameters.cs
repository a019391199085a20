/*
 * Defines the setting keys for the market watcher algorithm, each with a lower-case alias of
 * identical value, plus the timeframes allowed for averaging.
 */
using LandeRo.Types;

namespace TorviNex.Types.Enums;
public static class AlgorithmMarketWatcherParameters {
  /// <summary>
  /// `String` and `string` are the same type, so these keys behave exactly like the
  /// lower-case-typed ones.
  /// </summary>
  public const String AVG_TIMEFRAME = "avgTimeframe";
  public const String BID_DELTA = "bidDelta";
  public const String ASK_DELTA = "askDelta";
  public const string SIGNAL_FREQUENCY = "signalFrequency";

  public const string avgTimeframe = AVG_TIMEFRAME;
  public const string bidDelta = BID_DELTA;
  public const string askDelta = ASK_DELTA;
  public const string signalFrequency = SIGNAL_FREQUENCY;

  /// <summary>
  /// Seven averaging timeframes, from MIN1 up to DAY1.
  /// </summary>
  public static readonly List<TimeFrame> avgTimeFrames = new() { TimeFrame.MIN1, TimeFrame.MIN3, TimeFrame.MIN5, TimeFrame.MIN15, TimeFrame.MIN30, TimeFrame.MIN60, TimeFrame.DAY1 };
}
