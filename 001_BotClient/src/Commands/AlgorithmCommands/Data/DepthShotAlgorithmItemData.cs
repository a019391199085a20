/*
 * Adds the depth-shot settings to the trading item data: a quote-asset volume level, a min/max
 * distance pair and a volume buffer. It also adds two name tokens and writes its fields back
 * before the base chain serializes the arguments.
 */
using System;
using LandeRo.Algorithms;
using LandeRo.Network;
using Newtonsoft.Json;
using TorviNex.Utils;

namespace TorviNex.Commands.AlgorithmCommands
{
    public sealed class DepthShotAlgorithmItemData : TradingAlgorithmItemdata
    {
        public double quoteAssetVolumeLevel;
        public MinMaxValue<float> minMaxValue;
        public double volumeBuffer;

        public DepthShotAlgorithmItemData(AlgorithmData algorithmData) : base(algorithmData)
        {
            quoteAssetVolumeLevel = Convert.ToDouble(args["quoteAssetVolumeLevel"]);
            // minMaxDistance is nested JSON, written back below as a serialized string.
            minMaxValue = args["minMaxDistance"].GetValueFromJson<MinMaxValue<float>>();
            volumeBuffer = Convert.ToDouble(args["volumeBuffer"]);

            // Only the volume level and the buffer get tokens; the min/max distance never appears
            // in names.
            _algorithmNamingRuls["##QVOL##"] = QuoteVolumeRule;
            _algorithmNamingRuls["##VBUFF##"] = VolumeBufferRule;
        }

        public override AlgorithmData GetAndUpdatedData()
        {
            TryUpdate("quoteAssetVolumeLevel", quoteAssetVolumeLevel);
            TryUpdate("minMaxDistance", JsonConvert.SerializeObject(minMaxValue));
            TryUpdate("volumeBuffer", volumeBuffer);

            return base.GetAndUpdatedData();
        }

        private string QuoteVolumeRule(string name)
        {
            // Default number formatting, not two decimals: 1500 prints as "1500" and 0.125 as
            // "0.125".
            return name.Replace("##QVOL##", quoteAssetVolumeLevel.ToString());
        }

        private string VolumeBufferRule(string name)
        {
            return name.Replace("##VBUFF##", volumeBuffer.ToString());
        }
    }
}
