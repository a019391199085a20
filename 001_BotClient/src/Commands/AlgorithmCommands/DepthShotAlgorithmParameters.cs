/*
 * Builds the depth-shot editing screen on top of the trading parameters. It creates the depth-shot
 * item data, adds the algorithm parameter group and maps four input keys to setters that write the
 * item's fields. Its text adds the algorithm section after the order, take-profit and stop-loss
 * sections.
 */
using TorviNex.Commands.AlgorithmCommands;
using TorviNex.Commands.Messages;
using TorviNex.Utils;
using LandeRo.Network;
using LandeRo.Types;
using System.Text;

namespace TorviNex.Commands.AlgorithmCommands
{
    public class DepthShotAlgorithmParameters : TradingAlgorithmParameters<DepthShotAlgorithmItemData>
    {
        public DepthShotAlgorithmParameters(ExchangeType exchangeType, AlgorithmData algorithmData) :
            base(exchangeType, algorithmData)
        {
            // The base constructor has already registered the trading setters; they read
            // algorithmItemData only when called, so assigning it here is in time.
            algorithmItemData = new DepthShotAlgorithmItemData(algorithmData)
            {
                exchangeType = exchangeType,
            };

            ParametersGroupList.Add(GroupParametersType.ALGORITHM);
            _setValueFunctions["quoteAssetVolumeLevel"] = SetQuoteAssetVolume;
            // minDistance and maxDistance are input keys only; both write into the single
            // minMaxValue pair, which is saved under minMaxDistance.
            _setValueFunctions["minDistance"] = SetMinValue;
            _setValueFunctions["maxDistance"] = SetMaxValue;
            _setValueFunctions["volumeBuffer"] = SetVolumeBuffer;
        }

        private bool SetQuoteAssetVolume(string text)
        {
            return SetDoubleValue(text, ref algorithmItemData.quoteAssetVolumeLevel);
        }

        private bool SetMinValue(string text)
        {
            return SetFloatValue(text, ref algorithmItemData.minMaxValue.min);
        }

        private bool SetMaxValue(string text)
        {
            return SetFloatValue(text, ref algorithmItemData.minMaxValue.max);
        }

        private bool SetVolumeBuffer(string text)
        {
            return SetDoubleValue(text, ref algorithmItemData.volumeBuffer);
        }

        public override StringBuilder Text()
        {
            // Base text comes first, so this section follows the stop-loss block.
            StringBuilder sb = base.Text();

            sb.Append(InputItem(ChatMessages.FieldAlgorithmParameters));

            sb.Append(
                ChatMessages.TreeItem,
                InputItem(ChatMessages.FieldQuoteAssetVolumeLevel, algorithmItemData.quoteAssetVolumeLevel));
            sb.Append(
                ChatMessages.TreeItem,
                InputItem(ChatMessages.MinDistance, algorithmItemData.minMaxValue.min, "%"));
            sb.Append(
                ChatMessages.TreeItem,
                InputItem(ChatMessages.MaxDistance, algorithmItemData.minMaxValue.max, "%"));
            // The last entry uses TreeLast to close the branch.
            sb.Append(
                ChatMessages.TreeLast,
                InputItem(ChatMessages.FieldVolumeBuffer, algorithmItemData.volumeBuffer));

            return sb;
        }
    }
}
