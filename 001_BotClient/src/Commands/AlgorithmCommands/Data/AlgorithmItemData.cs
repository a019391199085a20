/*
 * Wraps an algorithm's stored data and its parsed argument set as editable fields, and writes them
 * back on request. The constructor parses argsJson once and copies the common arguments into
 * fields. GetAndUpdatedData rebuilds info from the naming rule, pushes each field into the
 * argument set and reserializes argsJson into the same AlgorithmData. Derived types add fields,
 * token rules and write-backs, and they write before calling the base.
 */
using LandeRo.Algorithms;
using LandeRo.Network;
using LandeRo.Types;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using TorviNex.Utils;
using TorviNex.Commands.Messages;

namespace TorviNex.Commands.AlgorithmCommands
{
    public class AlgorithmItemData
    {
        /// <summary>
        /// Maps each placeholder token to a function that replaces that token in a name; derived
        /// constructors add entries, and reusing a key replaces the earlier rule.
        /// </summary>
        protected Dictionary<string, Func<string, string>> _algorithmNamingRuls;

        /// <summary>
        /// Set by an object initializer after the constructor has run, so token rules read it only
        /// when invoked, never during construction.
        /// </summary>
        public required ExchangeType exchangeType;
        public AlgorithmData algorithmData;
        public AlgorithmArguments args;
        public string info;
        public string namingRule;
        public bool hasNamingRule;
        public MarketType marketType;
        public string symbol;
        public string quoteAssets;
        public string whiteList;
        public string blackList;
        public bool IsGroupAlgorithm { get; private set; }

        public AlgorithmItemData(AlgorithmData algorithmData)
        {
            this.algorithmData = algorithmData;
            args = algorithmData.argsJson.GetValueFromJson<AlgorithmArguments>();
            _algorithmNamingRuls = new Dictionary<string, Func<string, string>>();
            info = args["info"]?.ToString() ?? string.Empty;
            namingRule = args["namingRule"]?.ToString();
            hasNamingRule = args["namingRule"] != null;
            marketType = (MarketType)Convert.ToByte(args["marketType"]);
            symbol = args["symbol"]?.ToString() ?? string.Empty;
            quoteAssets = args["quoteAssets"]?.ToString() ?? string.Empty;
            whiteList = args["whiteList"]?.ToString() ?? string.Empty;
            blackList = args["blackList"]?.ToString() ?? string.Empty;
            IsGroupAlgorithm = args["symbol"] == null;

            _algorithmNamingRuls["##MTYPE##"] = MarketTypeRule;
        }

        public virtual AlgorithmData GetAndUpdatedData()
        {
            // Runs first so that the rebuilt info is the value written back below.
            UpdateAlgorithmInfo();

            TryUpdate("namingRule", namingRule);
            TryUpdate("info", info);
            TryUpdate("marketType", marketType);
            TryUpdate("symbol", symbol);
            TryUpdate("quoteAssets", quoteAssets);
            TryUpdate("whiteList", whiteList);
            TryUpdate("blackList", blackList);

            algorithmData.argsJson = JsonConvert.SerializeObject(args);

            return algorithmData;
        }

        /// <summary>
        /// Only arguments already present are changed; a name missing from args is skipped, so no
        /// new argument is ever added.
        /// </summary>
        protected void TryUpdate(string argName, object value)
        {
            if (args.TryGetArgument(argName, out Argument argument))
            {
                argument.value = value;
                args.AddOrUpdate(argument);
            }
        }

        public void UpdateAlgorithmInfo()
        {
            if (hasNamingRule)
            {
                string newNaming = namingRule ?? string.Empty;

                // Feeds each rule's result into the next; a rule replaces only its own token, so
                // tokens without a registered rule stay in the text.
                foreach (var func in _algorithmNamingRuls.Values)
                {
                    newNaming = func.Invoke(newNaming);
                }

                info = newNaming;
            }
        }

        private string MarketTypeRule(string name)
        {
            return name.Replace("##MTYPE##", ChatMessages.Translate(marketType, exchangeType, true));
        }
    }
}
