/*
 * Wraps an algorithm's data record and copies four market-watch settings from its string-keyed
 * args into typed fields. GetAndUpdatedData writes them back through TryUpdate before the base
 * class builds the result.
 */
using LandeRo.Network;
using LandeRo.Types;

namespace TorviNex.Commands.AlgorithmCommands.Data;

public sealed class MarketWatcherAlgorithmItemData: AlgorithmItemData
{
    public TimeFrame avgTimeframe;
    public float bidDelta;
    public float askDelta;
    public float signalFrequency;

    public MarketWatcherAlgorithmItemData(AlgorithmData algorithmData) : base(algorithmData)
    {
        // The timeframe is stored as a number and cast to the enum. Convert.ToInt32 also parses
        // numeric strings, and a null value gives 0.
        avgTimeframe = (TimeFrame)Convert.ToInt32(args["avgTimeframe"]);
        bidDelta = Convert.ToSingle(args["bidDelta"]);
        askDelta = Convert.ToSingle(args["askDelta"]);
        signalFrequency = Convert.ToSingle(args["signalFrequency"]);
    }

    public override AlgorithmData GetAndUpdatedData()
    {
        // The fields are pushed back before base.GetAndUpdatedData so that edits made to them
        // appear in the returned data.
        TryUpdate("avgTimeframe", avgTimeframe);
        TryUpdate("bidDelta", bidDelta);
        TryUpdate("askDelta", askDelta);
        TryUpdate("signalFrequency", signalFrequency);
        
        return base.GetAndUpdatedData();
    }
}
