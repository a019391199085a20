/*
 * Adds the shot settings (distance, buffer, follow-price delay and data source) to the trading
 * item data. The source is kept as an enum but stored in the arguments as the useTickerSource
 * flag. Three tokens put distance, buffer and source into the name.
 */
using TorviNex.Types.Enums;
using LandeRo.Network;
using Newtonsoft.Json;
using System;
using TorviNex.Utils;

namespace TorviNex.Commands.AlgorithmCommands
{
    public sealed class ShotAlgorithmItemData : TradingAlgorithmItemdata
    {
        public float distance;
        public float buffer;
        public float followPriceDelay;
        public AlgorithmShotParameters.SourceType sourceType;

        public ShotAlgorithmItemData(AlgorithmData algorithmData) : base(algorithmData)
        {
            distance = Convert.ToSingle(args["distance"]);
            buffer = Convert.ToSingle(args["buffer"]);
            followPriceDelay = Convert.ToSingle(args["followPriceDelay"]);
            // A true useTickerSource selects TICK; anything else selects TRADE.
            sourceType = Convert.ToBoolean(args["useTickerSource"])
                                ? AlgorithmShotParameters.SourceType.TICK
                                : AlgorithmShotParameters.SourceType.TRADE;

            _algorithmNamingRuls["##DIST##"] = DistanceRule;
            _algorithmNamingRuls["##BUFF##"] = BufferRule;
            _algorithmNamingRuls["##DATAS##"] = SourceRule;
        }

        public override AlgorithmData GetAndUpdatedData()
        {
            TryUpdate("distance", distance);
            TryUpdate("buffer", buffer);
            TryUpdate("followPriceDelay", followPriceDelay);
            // Converts the enum back to the flag, so only TICK stores true.
            TryUpdate("useTickerSource", sourceType == AlgorithmShotParameters.SourceType.TICK);

            return base.GetAndUpdatedData();
        }

        private string DistanceRule(string name)
        {
            return name.Replace("##DIST##", distance.ToString("0.00"));
        }

        private string BufferRule(string name)
        {
            return name.Replace("##BUFF##", buffer.ToString("0.00"));
        }

        private string SourceRule(string name)
        {
            // The source prints as a two-letter code, "Ti" for ticker and "Tr" for trade;
            // followPriceDelay has no token.
            return name.Replace("##DATAS##", sourceType == AlgorithmShotParameters.SourceType.TICK ? "Ti" : "Tr");
        }
    }
}
