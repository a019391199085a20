/*
 * Adds the order, take-profit and stop-loss editing shared by the trading algorithms on top of the
 * base parameters. The constructor appends three parameter groups and maps input keys to setters
 * that write the item data's fields. Each setter returns its parse helper's result. Text appends
 * an order section, a take-profit section and a stop-loss section with a nested trailing stop,
 * after whatever the base renders. Subclasses build the concrete item data only after this
 * constructor returns.
 */
using TorviNex.Commands.Messages;
using TorviNex.Utils;
using LandeRo.Types;
using System.Text;

namespace TorviNex.Commands.AlgorithmCommands
{
    public abstract class TradingAlgorithmParameters<T> : BaseAlgorithmParameters<T> where T : TradingAlgorithmItemdata
    {
        public TradingAlgorithmParameters(ExchangeType exchangeType, LandeRo.Network.AlgorithmData algorithmData) :
            base(algorithmData)
        {
            // These are added before any subclass groups, so ALGORITHM follows SL in the list.
            ParametersGroupList.Add(GroupParametersType.ORDER);
            ParametersGroupList.Add(GroupParametersType.TP);
            ParametersGroupList.Add(GroupParametersType.SL);

            // The iceberg setter is registered only for Binance futures; on other exchanges no
            // setter exists for orderIsIceberg.
            if (exchangeType == ExchangeType.BINANCE_FUTURES)
            {
                _setValueFunctions["orderIsIceberg"] = SetOrderIsIceberg;
            }

            // Each key except orderSizeMinUSDT matches the argument name its field is written back
            // under.
            _setValueFunctions["side"] = SetSide;
            _setValueFunctions["isEmulated"] = SetEmulation;
            _setValueFunctions["orderSizeUSDT"] = SetOrderSize;
            // orderSizeMinUSDT is an input key only: it sets the order size's toggle, which is
            // saved inside orderSizeUSDT.
            _setValueFunctions["orderSizeMinUSDT"] = SetMinOrderSize;
            _setValueFunctions["takeProfitIsOn"] = SetTakeProfitIsOn;
            _setValueFunctions["takeProfitPercentage"] = SetTakeProfitPercentage;
            _setValueFunctions["stopLossIsOn"] = SetStopLossIsOn;
            _setValueFunctions["stopLossPercentage"] = SetStopLossPercentage;
            _setValueFunctions["stopLossTrailingIsOn"] = SetTrailingStopIsOn;
            _setValueFunctions["stopLossTrailingSpread"] = SetTrailingStopSpread;
        }

        private bool SetSide(string text)
        {
            // If parsing fails, the side stays unchanged and false is returned.
            if (Validator.TryParse(text, out OrderSideType res))
            {
                algorithmItemData.orderSideType = res;
                return true;
            }

            return false;
        }

        private bool SetEmulation(string text)
        {
            return SetBoolValue(text, ref algorithmItemData.isEmulated);
        }

        private bool SetOrderIsIceberg(string text)
        {
            return SetBoolValue(text, ref algorithmItemData.orderIsIceberg);
        }

        private bool SetOrderSize(string text)
        {
            // Only the numeric part of the order size changes here; its toggle is set separately.
            return SetDoubleValue(text, ref algorithmItemData.orderSize.value);
        }

        private bool SetMinOrderSize(string text)
        {
            return SetBoolValue(text, ref algorithmItemData.orderSize.toggle);
        }

        private bool SetTakeProfitIsOn(string text)
        {
            return SetBoolValue(text, ref algorithmItemData.takeProfitIsOn);
        }

        private bool SetTakeProfitPercentage(string text)
        {
            return SetFloatValue(text, ref algorithmItemData.takeProfitPercentage);
        }

        private bool SetStopLossIsOn(string text)
        {
            return SetBoolValue(text, ref algorithmItemData.stopLossIsOn);
        }

        private bool SetStopLossPercentage(string text)
        {
            return SetFloatValue(text, ref algorithmItemData.stopLossPercentage);
        }

        private bool SetTrailingStopIsOn(string text)
        {
            return SetBoolValue(text, ref algorithmItemData.trailintStopIsOn);
        }

        private bool SetTrailingStopSpread(string text)
        {
            return SetFloatValue(text, ref algorithmItemData.trailintStopSpread);
        }

        public override StringBuilder Text()
        {
            StringBuilder sb = base.Text();

            sb.Append(InputItem(ChatMessages.FieldOrder));

            sb.Append(
                ChatMessages.TreeItem,
                InputItem(ChatMessages.FieldSide, algorithmItemData.orderSideType));

            // Order size prints with a USDT unit; the next line shows the toggle translated.
            sb.Append(
                ChatMessages.TreeItem,
                InputItem(ChatMessages.FieldOrderSize, algorithmItemData.orderSize.value, "USDT"));

            sb.Append(
                ChatMessages.TreeItem,
                InputItem(ChatMessages.FieldMinOrderSize, ChatMessages.Translate(algorithmItemData.orderSize.toggle)));

            // On Binance futures the iceberg line follows, so emulation is a middle item; on other
            // exchanges it is the last item of the order branch.
            sb.Append(
                algorithmItemData.exchangeType == ExchangeType.BINANCE_FUTURES
                    ? ChatMessages.TreeItem
                    : ChatMessages.TreeLast,
                InputItem(ChatMessages.FieldEmulationON, ChatMessages.Translate(algorithmItemData.isEmulated)));

            // The line is shown under the same exchange condition as its setter registration.
            if (algorithmItemData.exchangeType == ExchangeType.BINANCE_FUTURES)
            {
                sb.AppendLine(
                    ChatMessages.TreeLast,
                    InputItem(ChatMessages.FieldUseIceberg, ChatMessages.Translate(algorithmItemData.orderIsIceberg)));
            }


            // Take profit shows the use flag and the percentage, closed with a line break.
            sb.Append(InputItem(ChatMessages.FieldTP));
            sb.Append(
                ChatMessages.TreeItem,
                InputItem(ChatMessages.FieldUse, ChatMessages.Translate(algorithmItemData.takeProfitIsOn)));
            sb.AppendLine(
                ChatMessages.TreeLast,
                InputItem(ChatMessages.FieldPercentage, algorithmItemData.takeProfitPercentage, "%"));

            sb.Append(InputItem(ChatMessages.FieldSL));
            sb.Append(
                ChatMessages.TreeItem,
                InputItem(ChatMessages.FieldUse, ChatMessages.Translate(algorithmItemData.stopLossIsOn)));
            sb.Append(
                ChatMessages.TreeItem,
                InputItem(ChatMessages.FieldPercentage, algorithmItemData.stopLossPercentage, "%"));

            // The trailing stop is the last child of the stop-loss branch; its own items are
            // indented by two TreeSpace units.
            sb.Append(ChatMessages.TreeLast, InputItem(ChatMessages.FieldTS));
            sb.Append(ChatMessages.TreeSpace,
                ChatMessages.TreeSpace,
                ChatMessages.TreeItem,
                InputItem(ChatMessages.FieldUse, ChatMessages.Translate(algorithmItemData.trailintStopIsOn)));
            // The spread, shown with a percent sign, closes both the trailing-stop branch and the
            // stop-loss branch.
            sb.AppendLine(ChatMessages.TreeSpace,
                ChatMessages.TreeSpace,
                ChatMessages.TreeLast,
                InputItem(ChatMessages.FieldSpread, algorithmItemData.trailintStopSpread, "%"));


            return sb;
        }
    }
}
