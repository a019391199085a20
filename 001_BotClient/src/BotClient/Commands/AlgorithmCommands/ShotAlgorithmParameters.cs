/*
 * Lets the user edit and view a shot trading algorithm's settings. The constructor wraps the data
 * in ShotAlgorithmItemData and registers one setter per editable key in _setValueFunctions. Text
 * renders the current values as a tree below the base class output. Each setter parses user text
 * straight into a field of the item data and returns whether parsing succeeded.
 */
using System.Text;
using TorviNex.Commands.Messages;
using TorviNex.Utils;
using LandeRo.Network;
using LandeRo.Types;

namespace TorviNex.Commands.AlgorithmCommands;

public class ShotAlgorithmParameters : TradingAlgorithmParameters<ShotAlgorithmItemData>
{
    #region Init

    public ShotAlgorithmParameters(ExchangeType exchangeType, AlgorithmData algorithmData) : base(exchangeType, algorithmData)
    {
        // The item data must exist before any registered setter runs, because each setter writes
        // by reference into its fields. exchangeType is copied onto it here.
        algorithmItemData = new ShotAlgorithmItemData(algorithmData) { exchangeType = exchangeType };

        ParametersGroupList.Add(GroupParametersType.OptimizationParameters);

        _setValueFunctions["distance"] = SetDistance;
        _setValueFunctions["buffer"] = SetBuffer;
        _setValueFunctions["followPriceDelay"] = SetFolloewPriceDelay;
        // The key useTickerSource writes the sourceType field, not a field of the same name.
        _setValueFunctions["useTickerSource"] = SetSourceType;
    }
        
    #endregion

    #region Edit

    private bool SetDistance(string text) =>
        SetFloatValue(text, ref algorithmItemData.distance);

    private bool SetBuffer(string text) =>
        SetFloatValue(text, ref algorithmItemData.buffer);
        
    private bool SetFolloewPriceDelay(string text) =>
        SetFloatValue(text, ref algorithmItemData.followPriceDelay);
        
        
    /// <summary>
    /// Unlike the float setters, the source type is parsed by Validator.TryParse.
    /// </summary>
    private bool SetSourceType(string text) =>
        Validator.TryParse(text, out algorithmItemData.sourceType);

    #endregion

    #region Text

    public override StringBuilder Text()
    {
        var sb = base.Text();
          
        sb.Append(InputItem(ChatMessages.FieldAlgorithmParameters));
        
        sb.Append(ChatMessages.TreeItem, InputItem(ChatMessages.FieldDistance, algorithmItemData.distance, "%"));
        sb.Append(ChatMessages.TreeItem, InputItem(ChatMessages.FieldBuffer, algorithmItemData.buffer));
        sb.Append(ChatMessages.TreeItem,InputItem(ChatMessages.FieldFollowPriceDelay, algorithmItemData.followPriceDelay, "s"));
        // TreeLast closes the parameter tree, and the entries above it use TreeItem.
        sb.Append(ChatMessages.TreeLast, InputItem(ChatMessages.FieldSourceType, ChatMessages.Translate(algorithmItemData.sourceType)));
        
        return sb;
    }

    #endregion
}
