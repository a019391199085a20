/*
 * Builds the market-watcher editing screen directly on the base parameters, so it has no order,
 * take-profit or stop-loss groups. It adds only the algorithm group and maps four input keys to
 * setters: averaging timeframe, bid delta, ask delta and signal frequency. Its text appends those
 * four settings as one tree section.
 */
using TorviNex.Commands.AlgorithmCommands;
using TorviNex.Commands.AlgorithmCommands.Data;
using TorviNex.Commands.Messages;
using TorviNex.Utils;
using LandeRo.Network;
using LandeRo.Types;
using System.Text;

namespace TorviNex.Commands.AlgorithmCommands
{
    public class MarketWatcherAlgorithmParameters : BaseAlgorithmParameters<MarketWatcherAlgorithmItemData>
    {
        public MarketWatcherAlgorithmParameters(ExchangeType exchangeType, AlgorithmData algorithmData) :
            base(algorithmData)
        {
            // exchangeType is set through the initializer; the base constructor receives only the
            // algorithm data.
            algorithmItemData = new MarketWatcherAlgorithmItemData(algorithmData)
            {
                exchangeType = exchangeType,
            };

            ParametersGroupList.Add(GroupParametersType.ALGORITHM);
            _setValueFunctions["avgTimeframe"] = SetAvgTimeFrame;
            _setValueFunctions["bidDelta"] = SetBidDelta;
            _setValueFunctions["askDelta"] = SetAskDelta;
            _setValueFunctions["signalFrequency"] = SetSignalFrequency;
        }

        public bool SetAvgTimeFrame(string text)
        {
            // Passes the field by reference so the helper can store the parsed value directly.
            return SetTimeFrame(text, ref algorithmItemData.avgTimeframe);
        }

        public bool SetBidDelta(string text)
        {
            return SetFloatValue(text, ref algorithmItemData.bidDelta);
        }

        public bool SetAskDelta(string text)
        {
            return SetFloatValue(text, ref algorithmItemData.askDelta);
        }

        public bool SetSignalFrequency(string text)
        {
            return SetFloatValue(text, ref algorithmItemData.signalFrequency);
        }

        public override StringBuilder Text()
        {
            StringBuilder sb = base.Text();

            sb.Append(InputItem(ChatMessages.FieldAlgorithmParameters));

            sb.Append(
                ChatMessages.TreeItem,
                InputItem(ChatMessages.FieldAvgTimeFrame, ChatMessages.Translate(algorithmItemData.avgTimeframe)));
            sb.Append(
                ChatMessages.TreeItem,
                InputItem(ChatMessages.FieldBidDelta, algorithmItemData.bidDelta, "%"));
            sb.Append(
                ChatMessages.TreeItem,
                InputItem(ChatMessages.FieldAskDelta, algorithmItemData.askDelta, "%"));
            // Deltas print with a percent sign and the frequency with "s"; TreeLast closes the
            // section.
            sb.Append(
                ChatMessages.TreeLast,
                InputItem(ChatMessages.FieldSignalFrequency, algorithmItemData.signalFrequency, "s"));

            return sb;
        }
    }
}
