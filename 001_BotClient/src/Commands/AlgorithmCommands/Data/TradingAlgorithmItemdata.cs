/*
 * Holds the order, take-profit, stop-loss and trailing-stop settings shared by the trading
 * algorithms, between the common item data and each concrete type. The constructor copies these
 * settings out of the arguments and registers four name tokens. The write-back override stores
 * them and then calls the common layer, which rebuilds the name and serializes. Several fields
 * differ from their argument names, so the constructor and the override must stay paired.
 */
using LandeRo.Algorithms;
using LandeRo.Network;
using LandeRo.Types;
using Newtonsoft.Json;
using System;
using TorviNex.Utils;

namespace TorviNex.Commands.AlgorithmCommands
{
    public abstract class TradingAlgorithmItemdata : AlgorithmItemData
    {
        public bool isEmulated;
        public bool orderIsIceberg;
        public bool takeProfitIsOn;
        public float takeProfitPercentage;
        public bool stopLossIsOn;
        public float stopLossPercentage;
        public bool secondStopLossIsOn;
        public float secondStopLossPercentage;
        public bool trailintStopIsOn;
        public float trailintStopSpread;
        public OrderSideType orderSideType;
        /// <summary>
        /// A value with an on/off toggle, read from the JSON of the orderSizeUSDT argument.
        /// </summary>
        public ValueToggleButton<double> orderSize;

        public TradingAlgorithmItemdata(AlgorithmData algorithmData) : base(algorithmData)
        {
            isEmulated = Convert.ToBoolean(args["isEmulated"]);
            orderIsIceberg = Convert.ToBoolean(args["orderIsIceberg"]);
            takeProfitIsOn = Convert.ToBoolean(args["takeProfitIsOn"]);
            takeProfitPercentage = Convert.ToSingle(args["takeProfitPercentage"]);
            stopLossIsOn = Convert.ToBoolean(args["stopLossIsOn"]);
            stopLossPercentage = Convert.ToSingle(args["stopLossPercentage"]);
            secondStopLossIsOn = Convert.ToBoolean(args["secondStopLossIsOn"]);
            secondStopLossPercentage = Convert.ToSingle(args["secondStopLossPercentage"]);
            // Trailing-stop fields come from the stopLossTrailing arguments.
            trailintStopIsOn = Convert.ToBoolean(args["stopLossTrailingIsOn"]);
            trailintStopSpread = Convert.ToSingle(args["stopLossTrailingSpread"]);
            // side is read as a 16-bit number and cast to the enum, then written back as the enum
            // value.
            orderSideType = (OrderSideType)Convert.ToInt16(args["side"]);
            orderSize = args["orderSizeUSDT"].GetValueFromJson<ValueToggleButton<double>>();

            _algorithmNamingRuls["##SIDE##"] = SideRule;
            _algorithmNamingRuls["##TP##"] = TpPercentageRule;
            _algorithmNamingRuls["##SL##"] = SlPercentageRule;
            _algorithmNamingRuls["##SL2##"] = SecondSlPercentageRule;
        }

        public override AlgorithmData GetAndUpdatedData()
        {
            TryUpdate("isEmulated", isEmulated);
            TryUpdate("orderIsIceberg", orderIsIceberg);
            TryUpdate("side", orderSideType);
            // Stored as the object itself; it becomes JSON when the common layer serializes the
            // whole argument set.
            TryUpdate("orderSizeUSDT", orderSize);
            TryUpdate("takeProfitIsOn", takeProfitIsOn);
            TryUpdate("takeProfitPercentage", takeProfitPercentage);
            TryUpdate("stopLossIsOn", stopLossIsOn);
            TryUpdate("stopLossPercentage", stopLossPercentage);
            TryUpdate("secondStopLossIsOn", secondStopLossIsOn);
            TryUpdate("secondStopLossPercentage", secondStopLossPercentage);
            TryUpdate("stopLossTrailingIsOn", trailintStopIsOn);
            TryUpdate("stopLossTrailingSpread", trailintStopSpread);

            return base.GetAndUpdatedData();
        }

        private string TpPercentageRule(string name)
        {
            // Empty when take profit is off, so "TP##TP##" becomes "TP"; a take profit of 2.5 that
            // is on gives "TP2.50".
            return name.Replace("##TP##", takeProfitIsOn ? takeProfitPercentage.ToString("0.00") : string.Empty);
        }

        private string SlPercentageRule(string name)
        {
            return name.Replace("##SL##", stopLossIsOn ? stopLossPercentage.ToString("0.00") : string.Empty);
        }

        private string SecondSlPercentageRule(string name)
        {
            // Same empty-when-off rule as the first stop loss, keyed on secondStopLossIsOn.
            return name.Replace("##SL2##", secondStopLossIsOn ? secondStopLossPercentage.ToString("0.00") : string.Empty);
        }

        private string SideRule(string name)
        {
            // Prints the enum member name.
            return name.Replace("##SIDE##", orderSideType.ToString());
        }
    }
}
