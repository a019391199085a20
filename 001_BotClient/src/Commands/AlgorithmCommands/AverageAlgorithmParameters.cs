/*
 * Parameter editor for an averaging trading algorithm. The constructor creates the typed item
 * data, adds the Average group and registers four setters in the name-to-setter table that the
 * base SetValue uses. Text adds the average parameters to the base text as a tree.
 */
using TorviNex.Types;
using System.Text;

using TorviNex.Commands.Messages;
using TorviNex.Utils;

using LandeRo.Types;
using LandeRo.Network;

namespace TorviNex.Commands.AlgorithmCommands
{
    public sealed class AverageAlgorithmParameters : TradingAlgorithmParameters<AverageAlgorithmItemData>
    {
        public AverageAlgorithmParameters(ExchangeType exchangeType, AlgorithmData algorithmData) : base(exchangeType, algorithmData)
        {
            // The exchange type is copied into the item data as well as being passed to the base.
            algorithmItemData = new AverageAlgorithmItemData(algorithmData) { exchangeType = exchangeType };
            ParametersGroupList.Add(GroupParametersType.Average);

            // These keys must match the parameter names given to SetValue; each setter writes one
            // field of averageParameters by reference.
            _setValueFunctions["priceDistance"] = SetPriceDistance;
            _setValueFunctions["longPeriod"] = SetLongPeriod;
            _setValueFunctions["shortPeriod"] = SetShortPeriod;
            _setValueFunctions["triggerDistance"] = SetTriggerDistance;
        }

        private bool SetPriceDistance(string text) => SetFloatValue(text, ref algorithmItemData.averageParameters.orderPriceDistance);
        private bool SetLongPeriod(string text) => SetTimeFrame(text, ref algorithmItemData.averageParameters.longPeriod);
        private bool SetShortPeriod(string text) => SetTimeFrame(text, ref algorithmItemData.averageParameters.shortPeriod);
        private bool SetTriggerDistance(string text) => SetFloatValue(text, ref algorithmItemData.averageParameters.triggerDistance);

        public override StringBuilder Text()
        {
            var text = base.Text();
            text.Append(InputItem(ChatMessages.FieldAlgorithmParameters));
            // The distances are shown with a percent sign, and the periods are passed through
            // Translate.
            text.Append(ChatMessages.TreeItem, InputItem(ChatMessages.FieldOrderPriceDistance, algorithmItemData.averageParameters.orderPriceDistance, "%"));
            text.Append(ChatMessages.TreeItem, InputItem(ChatMessages.FieldLongPeriod, ChatMessages.Translate(algorithmItemData.averageParameters.longPeriod)));
            text.Append(ChatMessages.TreeItem, InputItem(ChatMessages.FieldShortPeriod, ChatMessages.Translate(algorithmItemData.averageParameters.shortPeriod)));
            // TreeLast closes the tree on the last entry.
            text.Append(ChatMessages.TreeLast, InputItem(ChatMessages.FieldTriggerDistance, algorithmItemData.averageParameters.triggerDistance, "%"));

            return text;
        }
    }
}
