/*
 * Base types for editing an algorithm's parameters from chat text. The non-generic class gives
 * callers a surface that does not depend on the data type: SetValue, Text, the item data and the
 * group list. The generic class holds the typed item data and a table from parameter name to
 * setter. SetValue trims the name and calls the setter, which parses the text into a field by
 * reference; on failure it leaves the field unchanged and returns false. Derived classes add their
 * own groups and setters in their constructors and extend Text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Telegram.Bot;
using Telegram.Bot.Types;

using TorviNex.Client;
using TorviNex.Commands.Messages;
using TorviNex.Types;
using TorviNex.Types.Enums;
using static TorviNex.Commands.Command;
using TorviNex.Utils;

using LandeRo;
using LandeRo.Types;
using LandeRo.Network;

namespace TorviNex.Commands.AlgorithmCommands
{
    public abstract class BaseAlgorithmParameters
    {
        /// <summary>
        /// Groups are listed in the order they are added: the generic base adds Base and
        /// MarketType, and derived classes add more, such as Average.
        /// </summary>
        public List<GroupParametersType> ParametersGroupList { get; private set; } = new();

        public AlgorithmData algorithmData;

        public BaseAlgorithmParameters(AlgorithmData algorithmData)
        {
            this.algorithmData = algorithmData;
        }

        public abstract bool SetValue(string parameterName, string text);

        public abstract AlgorithmItemData GetAlgorithmItemData();

        public abstract StringBuilder Text();
    }

    public abstract class BaseAlgorithmParameters<T> : BaseAlgorithmParameters where T : AlgorithmItemData
    {
        /// <summary>
        /// The base constructors do not set this; a derived constructor must assign it before Text
        /// or any setter is used.
        /// </summary>
        protected T algorithmItemData;

        /// <summary>
        /// Derived constructors add entries after the base constructor runs, and assigning an
        /// existing key replaces its setter.
        /// </summary>
        protected readonly Dictionary<string, Func<string, bool>> _setValueFunctions = new();

        public BaseAlgorithmParameters(AlgorithmData algorithmData) : base(algorithmData)
        {
            ParametersGroupList.Add(GroupParametersType.Base);
            ParametersGroupList.Add(GroupParametersType.MarketType);

            _setValueFunctions["namingRule"] = SetAlgorithmName;
            _setValueFunctions["marketType"] = SetMarketType;
            _setValueFunctions["symbol"] = SetSymbol;
            _setValueFunctions["quoteAssets"] = SetQuoteAssets;
            _setValueFunctions["whiteList"] = SetWhiteList;
            _setValueFunctions["blackList"] = SetBlackList;
        }

        public override StringBuilder Text()
        {
            StringBuilder stringBuilder = new();

            stringBuilder.AppendLine(ChatMessages.Bold("[===== " + ChatMessages.FieldAlgorithmParameters + " =====]\n"));

            // With a naming rule, the rule is shown and the name it produces is nested under it;
            // without one, only the name is shown.
            if (algorithmItemData.hasNamingRule)
            {
                stringBuilder.Append(InputItem(ChatMessages.FieldAlgorithmNamingRule, algorithmItemData.namingRule));
                stringBuilder.AppendLine(ChatMessages.TreeLast, InputItem(ChatMessages.FieldAlgorithmName, algorithmItemData.info));
            }
            else
            {
                stringBuilder.AppendLine(InputItem(ChatMessages.FieldAlgorithmName, algorithmItemData.info));
            }

            stringBuilder.Append(InputItem(ChatMessages.FieldMarketAndAssets));
            stringBuilder.Append(ChatMessages.TreeItem, InputItem(ChatMessages.FieldMarket, algorithmItemData.marketType));
            // Group algorithms show their quote assets and white and black lists; a single-symbol
            // algorithm shows only its symbol.
            if (algorithmItemData.IsGroupAlgorithm)
            {
                stringBuilder.Append(ChatMessages.TreeItem, InputItem(ChatMessages.FieldQuoteAssets, algorithmItemData.quoteAssets));
                stringBuilder.Append(ChatMessages.TreeItem, InputItem(ChatMessages.FieldWhiteList, algorithmItemData.whiteList));
                stringBuilder.AppendLine(ChatMessages.TreeLast, InputItem(ChatMessages.FieldBlackList, algorithmItemData.blackList));
            }
            else
            {
                stringBuilder.AppendLine(ChatMessages.TreeLast, InputItem(ChatMessages.FieldSymbol, algorithmItemData.symbol));
            }

            return stringBuilder;
        }

        public override bool SetValue(string parameterName, string text)
        {
            // Only the name is trimmed, not the value text; an unknown name returns false.
            if (_setValueFunctions.TryGetValue(parameterName.Trim(), out Func<string, bool>? function))
            {
                return function(text);
            }
            return false;
        }

        private bool SetAlgorithmName(string text)
        {
            // The text goes to namingRule only when the rule is on and not empty. For example, if
            // hasNamingRule is true but namingRule is empty, the text is stored in info.
            if (algorithmItemData.hasNamingRule && !string.IsNullOrEmpty(algorithmItemData.namingRule))
            {
                return SetTextValue(text, ref algorithmItemData.namingRule);
            }
            else
            {
                return SetTextValue(text, ref algorithmItemData.info);
            }
        }

        private bool SetMarketType(string text)
        {
            if (text.TryParse(out MarketType marketType))
            {
                algorithmItemData.marketType = marketType;
                return true;
            }
            return false;
        }

        private bool SetSymbol(string text) => SetTextValue(text, ref algorithmItemData.symbol);

        /// <summary>
        /// Only the exact, case-sensitive text CLEAR empties the field; any other text is stored as
        /// it is.
        /// </summary>
        private bool SetQuoteAssets(string text) => SetTextValue(text == "CLEAR" ? string.Empty : text, ref algorithmItemData.quoteAssets);

        private bool SetWhiteList(string text) => SetTextValue(text == "CLEAR" ? string.Empty : text, ref algorithmItemData.whiteList);

        private bool SetBlackList(string text) => SetTextValue(text == "CLEAR" ? string.Empty : text, ref algorithmItemData.blackList);

        public sealed override AlgorithmItemData GetAlgorithmItemData() => algorithmItemData;

        /// <summary>
        /// With no predicate, any text is accepted; text the predicate rejects leaves the parameter
        /// unchanged.
        /// </summary>
        protected static bool SetTextValue(string text, ref string parameter, Func<string, bool>? predicate = null)
        {
            if(predicate?.Invoke(text) ?? true)
            {
                parameter = text;
                return true;
            }
            return false;
        }

        protected static bool SetFloatValue(string text, ref float parameter, Func<float, bool>? predicate = null)
        {
            // A parse failure and a predicate rejection both return false without writing the
            // parameter.
            if (text.TryParse(out float value, false))
            {
                if (predicate?.Invoke(value) ?? true)
                {
                    parameter = value;
                    return true;
                }
            }
            return false;
        }

        protected static bool SetDoubleValue(string text, ref double parameter, Func<double, bool>? predicate = null)
        {
            if (text.TryParse(out double value, false))
            {
                if (predicate?.Invoke(value) ?? true)
                {
                    parameter = value; 
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Public, unlike the text and number helpers, so callers outside the hierarchy can use it.
        /// </summary>
        public static bool SetBoolValue(string text, ref bool parameter)
        {
            if(text.TryParse(out bool value))
            {
                parameter = value;
                return true;
            }
            return false;
        }

        public static bool SetTimeFrame(string text, ref TimeFrame parameter)
        {
            if(text.TryParse(out TimeFrame timeFrame))
            {
                parameter = timeFrame;
                return true;
            }
            return false;
        }

        /// <summary>
        /// A heading-only item with no value and no input step.
        /// </summary>
        protected static string InputItem(string name) => ChatMessages.InputItem<string>(name, null, StepType.NoStep);

        protected static string InputItem<TValue>(string name, TValue parametr, string infoText = "") => ChatMessages.InputItem(name, parametr, infoText);
    }
}
