/*
 * Holds a signal algorithm's channel list as text. It is read from args on construction and
 * written back before the base class returns the data.
 */
using LandeRo.Network;

namespace TorviNex.Commands.AlgorithmCommands.Data;

public sealed class SignalAlgorithmItemData : TradingAlgorithmItemdata
{
    public string channelList;

    public SignalAlgorithmItemData(AlgorithmData data) : base(data)
    {
        // A null entry becomes an empty string.
        channelList = args["channelList"]?.ToString() ?? string.Empty;
    }

    public override AlgorithmData GetAndUpdatedData()
    {
        TryUpdate("channelList", channelList);

        return base.GetAndUpdatedData();
    }
}
