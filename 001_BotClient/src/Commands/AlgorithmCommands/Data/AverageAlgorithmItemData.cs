/*
 * Extends the trading item data with the averaging settings, the multi-order settings and seven
 * name tokens that print them. On write-back it stores its own fields first and then defers to the
 * trading and common layers, which finish by rebuilding the name and serializing the arguments.
 */
using LandeRo.Algorithms;
using LandeRo.Network;
using Newtonsoft.Json;
using System;
using TorviNex.Utils;

namespace TorviNex.Commands.AlgorithmCommands
{
    public sealed class AverageAlgorithmItemData : TradingAlgorithmItemdata
    {
        public AverageParameters averageParameters;
        public bool multiOrdersIsOn;
        public int multiOrdersCount;
        public float multiOrdersDistance;
        public float multiOrderSizeIncrease;

        public AverageAlgorithmItemData(AlgorithmData algorithmData) : base(algorithmData)
        {
            // algorithmParameters holds nested JSON, parsed here and written back below as a
            // serialized string.
            averageParameters = args["algorithmParameters"].GetValueFromJson<AverageParameters>();
            multiOrdersIsOn = Convert.ToBoolean(args["multiOrdersIsOn"]);
            multiOrdersCount = Convert.ToInt32(args["multiOrdersCount"]);
            multiOrdersDistance = Convert.ToSingle(args["multiOrdersDistance"]);
            // Reads the argument multiOrdersSizeIncrease into the field multiOrderSizeIncrease;
            // the write-back uses the same argument name.
            multiOrderSizeIncrease = Convert.ToSingle(args["multiOrdersSizeIncrease"]);

            _algorithmNamingRuls["##DIST##"] = OrderPriceDistanceRule;
            _algorithmNamingRuls["##TRG##"] = TriggerDistanceRule;
            _algorithmNamingRuls["##LONGP##"] = LongPeriodRule;
            _algorithmNamingRuls["##SHORTP##"] = ShortPeriodRule;
            _algorithmNamingRuls["##MOCOUNT##"] = MultiOrderCountRule;
            _algorithmNamingRuls["##MODIST##"] = MultiOrderDistanceRule;
            _algorithmNamingRuls["##MOSZINC##"] = MultiOrderSizeIncreaseRule;
        }

        public override AlgorithmData GetAndUpdatedData()
        {
            // Writes happen before the base call because the base serializes args at the end;
            // anything written after that call would not reach argsJson.
            TryUpdate("algorithmParameters", JsonConvert.SerializeObject(averageParameters));
            TryUpdate("multiOrdersIsOn", multiOrdersIsOn);
            TryUpdate("multiOrdersCount", multiOrdersCount);
            TryUpdate("multiOrdersDistance", multiOrdersDistance);
            TryUpdate("multiOrdersSizeIncrease", multiOrderSizeIncrease);

            return base.GetAndUpdatedData();
        }

        private string OrderPriceDistanceRule(string name)
        {
            // Two decimals in the current culture, e.g. 0.5 becomes "0.50".
            return name.Replace("##DIST##", averageParameters.orderPriceDistance.ToString("0.00"));
        }

        private string TriggerDistanceRule(string name)
        {
            return name.Replace("##TRG##", averageParameters.triggerDistance.ToString("0.00"));
        }

        private string LongPeriodRule(string name)
        {
            // Printed as its integer value, without decimals.
            return name.Replace("##LONGP##", ((int)averageParameters.longPeriod).ToString());
        }

        private string ShortPeriodRule(string name)
        {
            return name.Replace("##SHORTP##", ((int)averageParameters.shortPeriod).ToString());
        }

        private string MultiOrderCountRule(string name)
        {
            // When multi-orders are off, all three multi-order tokens become empty, e.g.
            // "MO##MOCOUNT##" becomes "MO"; when on, a count of 3 gives "MO3".
            return name.Replace("##MOCOUNT##", multiOrdersIsOn ? multiOrdersCount.ToString() : string.Empty);
        }

        private string MultiOrderDistanceRule(string name)
        {
            return name.Replace("##MODIST##", multiOrdersIsOn ? multiOrdersDistance.ToString("0.00") : string.Empty);
        }

        private string MultiOrderSizeIncreaseRule(string name)
        {
            return name.Replace("##MOSZINC##", multiOrdersIsOn ? multiOrderSizeIncrease.ToString("0.00") : string.Empty);
        }
    }
}
