/*
 * Lets the user edit and view a signal algorithm's settings. The constructor wraps the data in
 * SignalAlgorithmItemData and registers a single editable key, channelList, whose setter stores
 * the entered text. Text appends that value as the only entry under the algorithm parameters
 * heading, after the base class output.
 */
using System.Text;
using TorviNex.Commands.AlgorithmCommands.Data;
using TorviNex.Commands.Messages;
using TorviNex.Utils;
using LandeRo.Network;
using LandeRo.Types;

namespace TorviNex.Commands.AlgorithmCommands;

public class SignalAlgorithmParameters : TradingAlgorithmParameters<SignalAlgorithmItemData>
{
    #region Init

    public SignalAlgorithmParameters(ExchangeType exchangeType, AlgorithmData algorithmData) : base(exchangeType, algorithmData)
    {
        algorithmItemData = new SignalAlgorithmItemData(algorithmData) { exchangeType = exchangeType };

        ParametersGroupList.Add(GroupParametersType.OptimizationParameters);

        _setValueFunctions["channelList"] = SetChannelList;
    }

    #endregion

    #region Edit

    private bool SetChannelList(string text) =>
        SetTextValue(text, ref algorithmItemData.channelList);

    #endregion

    #region Text

    public override StringBuilder Text()
    {
        var sb = base.Text();

        sb.Append(InputItem(ChatMessages.FieldAlgorithmParameters));

        // With only one entry, the channel list uses TreeLast directly.
        sb.Append(ChatMessages.TreeLast, InputItem(ChatMessages.FieldChannelList, algorithmItemData.channelList));

        return sb;
    }

    #endregion
}
