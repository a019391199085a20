using LandeRo.Algorithms;
using LandeRo.Network;
using LandeRo.Types;
using LandeRo.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace TorviNex.Tests.LandeRo
{
    public class AlgorithmConfigTests
    {
        private static string Arg(string name, ArgumentType type, object value)
            => $"\"{name}\": {JsonConvert.SerializeObject(new { name, value, argumentType = type })}";

        // A configuration file as an app before version 5.8007 stored it: per-algorithm autoStart and info lived in "configs".
        private static readonly string StoredJson = "{ \"configs\": [ { \"id\": 7, \"autoStart\": true, \"info\": \"my   shot\\nalgo\" } ], \"algorithm\": { \"id\": 7, \"appVersion\": 50000, \"name\": \"Shot\", \"args\": { \"Arguments\": { " + string.Join(", ",
            Arg("shortPeriod", ArgumentType.INT64, 12),
            Arg("longPeriod", ArgumentType.TIME_FRAME, 180),
            Arg("group50", ArgumentType.SEPARATOR, null),
            Arg("triggerDistance", ArgumentType.FLOAT, -2.0),
            Arg("orderPriceDistance", ArgumentType.FLOAT, -0.3),
            Arg("useMarkPriceFilter", ArgumentType.BOOL, true),
            Arg("markPriceFilter", ArgumentType.MIN_MAX_FLOAT, "{\"min\":-1.5,\"max\":2.0}"),
            Arg("namingRule", ArgumentType.STRING, "{symbol}"),
            Arg("deltaCheckPeriod", ArgumentType.FLOAT, -2.5),
            Arg("orderSizeUSDT", ArgumentType.DOUBLE, -50),
            Arg("stopIfTradeLatencyGreaterThan", ArgumentType.FLOAT, -300),
            Arg("marketType", ArgumentType.MARKET_TYPE, 3),
            Arg("deltaFilterList", ArgumentType.DELTA_FILTER_LIST, "{\"Values\":[{\"symbol\":\"btcusdt\",\"range\":{\"min\":-1,\"max\":1}}]}"),
            Arg("activeMarketsFilter", ArgumentType.ACTIVE_MARKETS_FILTER, new { isEnabled = true, maxActiveMarkets = -5, ignorFirst = 2, Values = new[] { new { markerType = "DELTA_2MIN" }, new { markerType = "QUOTE_VOLUME_48H" }, new { markerType = "DELTA_5MIN" } } }),
            Arg("autoStopFilterList", ArgumentType.AUTO_STOP_FILTER_LIST, "{\"isEnabled\":true,\"Values\":[{\"symbol\":\"btcusdt\",\"sleepTime\":-12.3456789}],\"Count\":1}")) + " } } } }";

        private static T Value<T>(AlgorithmArguments args, string name, ArgumentType type)
        {
            Assert.True(args.TryGetArgument(name, out var argument), name);
            Assert.Equal(type, argument.argumentType);
            return argument.value is T value ? value : JsonConvert.DeserializeObject<T>(argument.value.ToString()!);
        }

        [Fact]
        public void StoredAndCopiedConfigurationsMigrateToTheCurrentVersion()
        {
            var config = JObject.Parse(StoredJson)["algorithm"]!.ToObject<AlgorithmConfig>()!;
            AlgorithmValidator.Parse(config, StoredJson, out var updated);

            Assert.True(updated);
            Assert.Equal((AlgorithmValidator.VERSION, 515009L, true, "my shot algo"), (config.version, config.appVersion, config.AutoStart, config.Info));
            Assert.Equal("my shot algo", Value<string>(config.args, "namingRule", ArgumentType.ALGO_NAMING_RULE));
            Assert.Equal(2.5f, Value<float>(config.args, "filterCheckFrequency", ArgumentType.FLOAT));

            var markPrice = Value<ToggleMinMaxValue<float>>(config.args, "toggleMarkPriceFilter", ArgumentType.TOGGLE_MIN_MAX_FLOAT);
            Assert.Equal((true, -1.5f, 2f), (markPrice.toggle, markPrice.min, markPrice.max));
            var averages = Value<AverageParameters>(config.args, "algorithmParameters", ArgumentType.AVERAGES_PARAMETERS);
            Assert.Equal((TimeFrame.MIN3, TimeFrame.SEC15, -2f, -0.3f), (averages.longPeriod, averages.shortPeriod, averages.triggerDistance, averages.orderPriceDistance));
            Assert.Equal(50.0, Value<ValueToggleButton<double>>(config.args, "orderSizeUSDT", ArgumentType.ORDER_SIZE).value);
            var latency = Value<MinMaxValue<float>>(config.args, "stopIfTradeLatencyGreaterThan", ArgumentType.MIN_MAX_FLOAT);
            Assert.Equal((0f, 300f), (latency.min, latency.max));

            var deltas = Value<DeltaFilterList>(config.args, "deltaFilterList", ArgumentType.DELTA_FILTER_LIST);
            Assert.Equal((true, MarketType.FUTURES, 1f), (deltas[0].isEnabled, deltas[0].marketType, deltas[0].range.max));
            var active = Value<ActiveMarketsFilter>(config.args, "activeMarketsFilter", ArgumentType.ACTIVE_MARKETS_FILTER);
            Assert.Equal((5, 2, MarkerType.DELTA_1MIN, MarkerType.QUOTE_VOLUME_24H, MarkerType.DELTA_5MIN), (active.maxActiveMarkets, active.ignoreFirst, active[0].markerType, active[1].markerType, active[2].markerType));
            var autoStops = Value<AutoStopFilterList>(config.args, "autoStopFilterList", ArgumentType.AUTO_STOP_FILTER_LIST);
            Assert.Equal(("btcusdt", 12.3456f), (autoStops[0].symbolList, autoStops[0].sleepTime));

            var saved = JsonConvert.DeserializeObject<AlgorithmConfig>(JsonConvert.SerializeObject(config))!;
            AlgorithmValidator.Parse(saved, StoredJson, out updated);
            Assert.False(updated);

            // An averages algorithm pasted from the clipboard: its argument list carries the values the stored arguments lose.
            var pasted = new AlgorithmData
            {
                groupType = AlgorithmGroupType.AVERAGES,
                argsJson = JsonConvert.SerializeObject(AlgorithmArguments.Args(
                    new Argument { name = "longPeriod", value = 60, argumentType = ArgumentType.TIME_FRAME },
                    new Argument { name = "orderSizeUSDT", value = -20.0, argumentType = ArgumentType.DOUBLE },
                    new Argument { name = "stopIfOrderLatencyGreaterThan", value = -100f, argumentType = ArgumentType.FLOAT }))
            };
            var argsList = new List<(string name, ArgumentType type, object value)>
            {
                ("longPeriod", ArgumentType.TIME_FRAME, 300), ("shortPeriod", ArgumentType.TIME_FRAME, 5), ("triggerDistance", ArgumentType.FLOAT, 1.5),
                ("orderPriceDistance", ArgumentType.FLOAT, -0.2), ("orderSizeUSDT", ArgumentType.DOUBLE, 20.0), ("stopIfTradeLatencyGreaterThan", ArgumentType.FLOAT, 250f)
            };
            AlgorithmValidator.ParseFromClipboard(pasted, argsList);

            var args = JsonConvert.DeserializeObject<AlgorithmArguments>(pasted.argsJson)!;
            Assert.Equal(1L, pasted.version);
            Assert.False(args.ContainsArgument("longPeriod"));
            var pastedAverages = Value<AverageParameters>(args, "algorithmParameters", ArgumentType.AVERAGES_PARAMETERS);
            Assert.Equal((TimeFrame.MIN5, TimeFrame.SEC5, 1.5f), (pastedAverages.longPeriod, pastedAverages.shortPeriod, pastedAverages.triggerDistance));
            Assert.Equal(20.0, Value<ValueToggleButton<double>>(args, "orderSizeUSDT", ArgumentType.ORDER_SIZE).value);
            Assert.Equal(100f, Value<MinMaxValue<float>>(args, "stopIfOrderLatencyGreaterThan", ArgumentType.MIN_MAX_FLOAT).max);
            Assert.Equal(20.0, ((ValueToggleButton<double>)argsList[4].value).value);
            Assert.Equal((ArgumentType.MIN_MAX_FLOAT, 250f), (argsList[5].type, ((MinMaxValue<float>)argsList[5].value).max));

            var broken = new AlgorithmData { groupType = AlgorithmGroupType.AVERAGES, argsJson = "null" };
            Assert.Throws<ArgumentException>(() => AlgorithmValidator.ParseFromClipboard(broken, argsList));
        }

        [Fact]
        public void ConfigurationValuesApplyTheirRules()
        {
            var averages = new AverageParameters { additionalParameters = { new AverageParameter { triggerDistance = 1 }, new AverageParameter { isEnabled = false } } };
            Assert.Single(averages.GetParameters());
            averages.additionalParametersIsEnabled = true;
            Assert.Equal(new[] { -3f, 1f }, averages.GetParameters().Select(p => p.triggerDistance));

            // The short average over the long one, minus one, triggers below a negative distance (in %), above a positive one, always at zero.
            var parameter = new AverageParameter { triggerDistance = -3 };
            AverageDouble shortAverage = new(1), longAverage = new(2);
            parameter.Init(longPeriodPriceAverage: longAverage, shortPeriodPriceAverage: shortAverage);
            parameter.AddPriceAverage(100);
            Assert.False(parameter.IsInitialized());
            parameter.AddPriceAverage(94);
            Assert.True(parameter.IsInitialized());
            parameter.UpdateAvgDelta(out var shortValue, out var longValue, out var delta);
            Assert.Equal((94.0, 97.0), (shortValue, longValue));
            Assert.True(parameter.IsTriggered(out _, out _, out _));
            parameter.triggerDistance = 3;
            Assert.False(parameter.IsTriggered(out _, out _, out _));
            parameter.triggerDistance = 0;
            Assert.True(parameter.IsTriggered(out _, out _, out _));
            Assert.Equal(94.0 / 97 - 1, delta);

            Assert.Equal((0, 1f, 4), (new ActiveMarketsFilter { ignoreFirst = 4 }.StartIndex, new ActiveMarketsFilter { sortingFreaquency = 0.2f }.SortingFrequency, new ActiveMarketsFilter { isEnabled = true, ignoreFirst = 4 }.StartIndex));
        }
    }
}
