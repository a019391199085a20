/*
 * Upgrades saved algorithm settings from older layouts to the current one, along two paths. Parse
 * edits an AlgorithmConfig's argument dictionary in place. ParseFromClipboard works on
 * AlgorithmData, whose arguments are JSON text in argsJson, plus a separate list of (name, type,
 * value) tuples. Each path loops on a version number and sends it to step methods. Every step
 * returns the version it brings the data to, so the steps run in ascending order and a record at
 * any older version passes through every later step once. The shared UpdateArgument_5137xx helpers
 * give both paths the same changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LandeRo.Algorithms;
using LandeRo.Extensions;
using LandeRo.Network;
using LandeRo.Types;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandeRo.Utils;

/// <summary>
/// Must stay a top-level static class because UpdateArgument_513799 near the end is declared as an
/// extension method on AlgorithmArguments.
/// </summary>
public static class AlgorithmValidator
{
    /// <summary>
    /// Outer format version. The loops below stop only on an exact match, so a stored version above
    /// this value is reset down to it without running any step.
    /// </summary>
    public const long VERSION = 1L;

    /// <summary>
    /// updated becomes true whenever the stored version differed from VERSION on entry, even if no
    /// argument was actually changed. algorithmJson is used only by the first app-version step,
    /// Parse_58007.
    /// </summary>
    public static void Parse(AlgorithmConfig algorithm, string algorithmJson, out bool updated)
    {
        updated = false;

        while (algorithm.version != VERSION)
        {
            updated = true;
            // Example: version 0 hits the "< VERSION" arm, Parse_1 runs the whole app-version
            // chain and returns 1, and the loop ends after one pass. Version 3 takes the default
            // arm and is set to 1 with no migration.
            algorithm.version = algorithm.version switch
            {
                < VERSION => Parse_1(algorithm, algorithmJson),
                _ => VERSION,
            };
        }
    }

    /// <summary>
    /// No updated flag is reported here. The steps may rewrite algorithm.argsJson and replace
    /// entries of argsList in place, so the caller sees converted values in both.
    /// </summary>
    public static void ParseFromClipboard(AlgorithmData algorithm, List<(string name, ArgumentType type, object value)> argsList)
    {
        while (algorithm.version != VERSION)
        {
            algorithm.version = algorithm.version switch
            {
                < VERSION => ParseFromClipboard_1(algorithm, argsList),
                _ => VERSION,
            };
        }
    }

    /// <summary>
    /// Walks appVersion up to 515009. The first matching "&lt;" arm wins, so a new step must be
    /// added in ascending order before the default arm. Example: appVersion 59500 matches "&lt;
    /// 59758" and Parse_59758 returns 59758. The loop then runs Parse_510006, Parse_510630 and so
    /// on up to Parse_513799, and the default arm finally sets 515009. A value at or above 513799,
    /// including one above 515009, goes straight to 515009.
    /// </summary>
    private static int Parse_1(AlgorithmConfig algorithm, string algorithmJson)
    {
        while (algorithm.appVersion != 515009)
        {
            algorithm.appVersion = algorithm.appVersion switch
            {
                < 58007 => Parse_58007(algorithm, algorithmJson),
                < 58837 => Parse_58837(algorithm),
                < 59103 => Parse_59103(algorithm),
                < 59238 => Parse_59238(algorithm),
                < 59758 => Parse_59758(algorithm),
                < 510006 => Parse_510006(algorithm),
                < 510630 => Parse_510630(algorithm),
                < 511185 => Parse_511185(algorithm),
                < 511871 => Parse_511871(algorithm),
                < 512258 => Parse_512258(algorithm),
                < 512486 => Parse_512486(algorithm),
                < 513797 => Parse_513797(algorithm),
                < 513798 => Parse_513798(algorithm),
                < 513799 => Parse_513799(algorithm),
                _ => 515009,
            };
        }

        // Returning 1, equal to VERSION, ends the outer loop in Parse.
        return 1;
    }

    /// <summary>
    /// The clipboard chain starts at 511871, so an older clipboard record goes straight to
    /// ParseFromClipboard_511871. The config-only steps before it, and the 512258 retyping step,
    /// have no counterpart here. Example: appVersion 59000 runs the 511871, 512486, 513797, 513798
    /// and 513799 clipboard steps, then gets 515009.
    /// </summary>
    private static long ParseFromClipboard_1(AlgorithmData algorithm, List<(string name, ArgumentType type, object value)> argsList)
    {
        while (algorithm.appVersion != 515009)
        {
            algorithm.appVersion = algorithm.appVersion switch
            {
                < 511871 => ParseFromClipboard_511871(algorithm, argsList),
                < 512486 => ParseFromClipboard_512486(algorithm, argsList),
                < 513797 => ParseFromClipboard_513797(algorithm, argsList),
                < 513798 => ParseFromClipboard_513798(algorithm, argsList),
                < 513799 => ParseFromClipboard_513799(algorithm, argsList),
                _ => 515009,
            };
        }

        return 1L;
    }

    [Obsolete]
    private static long Parse_58007(AlgorithmConfig algorithm, string algorithmJson)
    {
        // autoStart is looked up in the "configs" array of algorithmJson, in the entry whose "id"
        // equals algorithm.id. The first matching entry that has autoStart wins. autoStart stays
        // false when no entry matches.
        if (!algorithm.args.Arguments.ContainsKey("autoStart"))
        {
            var config = JObject.Parse(algorithmJson);
            var configs = config.Value<JArray>("configs")!;

            bool autoStart = false;
            foreach (var item in configs)
            {
                var id = item["id"];
                var state = item["autoStart"];

                if (id is not null &&
                    state is not null &&
                    id.Value<long>() == algorithm.id)
                {
                    autoStart = state.Value<bool>();
                    break;
                }
            }

            algorithm.args.Arguments.TryAdd("autoStart", new Argument
            {
                name = "autoStart",
                value = autoStart,
                argumentType = ArgumentType.BOOL,
                group = 2,
                order = 5,
                label = "mt-algo-auto-start-lbl",
            });
            // namingMode is only added in the same branch as autoStart, so a config that already
            // had autoStart gets no namingMode from this step. TryAdd leaves any existing entry
            // untouched.
            algorithm.args.Arguments.TryAdd("namingMode", new Argument
            {
                name = "namingMode",
                value = false,
                argumentType = ArgumentType.ALGO_NAMING_RULE,
                group = 2,
                order = 1,
                label = "mt-algo-naming-mode-lbl",
            });
        }

        if (!algorithm.args.Arguments.ContainsKey("info"))
        {
            // Defaults to the algorithm's name when no matching config entry carries an "info"
            // value.
            string info = algorithm.name;

            var config = JObject.Parse(algorithmJson);
            var configs = config.Value<JArray>("configs")!;

            foreach (var item in configs)
            {
                var id = item["id"];
                var state = item["info"];

                if (id is not null &&
                    state is not null &&
                    id.Value<long>() == algorithm.id)
                {
                    info = state.Value<string>()!;
                    break;
                }
            }

            // Add cannot collide here because the branch only runs when "info" is absent.
            algorithm.args.Arguments.Add("info", new Argument
            {
                name = "info",
                value = info,
                argumentType = ArgumentType.LONG_STRING,
                group = 2,
                order = 3,
                label = "mt-algo-info-lbl",

                onOffByArguments = "!namingMode",
            });
        }

        // Remove-then-Add pattern used below: the stored value is kept, but the type, group,
        // order, label and other metadata are replaced by the values written here. Nothing happens
        // when the key is absent.
        if (algorithm.args.Arguments.Remove("useQuantitiveRules", out var useQuantitiveRules))
        {
            algorithm.args.Arguments.Add("useQuantitiveRules", new Argument
            {
                name = "useQuantitiveRules",
                value = useQuantitiveRules.value,
                argumentType = ArgumentType.ALGO_QUANTITIVE_RULES,
                group = 10,
                order = 6,
                label = "mt-algo-quantitive-rules-lbl",
            });
        }

        if (algorithm.args.Arguments.Remove("shortPeriod", out var shortPeriodObj))
        {
            // The stored value must be a boxed long for this cast to succeed.
            long shortPeriod = (long)shortPeriodObj.value;
            // Converts a period given in seconds to the nearest TimeFrame bucket at or above it.
            // Example: 6 gives SEC5, 8 gives SEC10, 100 gives MIN1 and 3000 gives MIN60. Zero and
            // negative values fall into the "<= 7" arm and become SEC5.
            var newValue = shortPeriod switch
            {
                1 => TimeFrame.SEC1,
                2 => TimeFrame.SEC2,
                3 => TimeFrame.SEC3,
                4 => TimeFrame.SEC4,
                <= 7 => TimeFrame.SEC5,
                <= 10 => TimeFrame.SEC10,
                <= 15 => TimeFrame.SEC15,
                <= 20 => TimeFrame.SEC20,
                <= 25 => TimeFrame.SEC25,
                <= 30 => TimeFrame.SEC30,
                <= 35 => TimeFrame.SEC35,
                <= 40 => TimeFrame.SEC40,
                <= 45 => TimeFrame.SEC45,
                <= 50 => TimeFrame.SEC50,
                <= 55 => TimeFrame.SEC55,
                <= 120 => TimeFrame.MIN1,
                <= 240 => TimeFrame.MIN3,
                <= 600 => TimeFrame.MIN5,
                <= 1680 => TimeFrame.MIN15,
                <= 2700 => TimeFrame.MIN30,
                _ => TimeFrame.MIN60
            };

            algorithm.args.Arguments.Add("shortPeriod", new Argument
            {
                name = "shortPeriod",
                value = newValue,
                argumentType = ArgumentType.TIME_FRAME,
                group = 50,
                order = 2,
                label = "mt-algo-short-period-lbl",
                inputLabel = "s"
            });
        }

        // The old value must be a boxed bool for the cast.
        if (algorithm.args.Arguments.Remove("isEmulated", out var isEmulatedTrading))
        {
            algorithm.args.Arguments.Add("isEmulated", new Argument
            {
                name = "isEmulated",
                value = (bool)isEmulatedTrading.value,
                argumentType = ArgumentType.IS_EMULATED_BOOL,
                group = 1,
                order = 0,
                label = "mt-algo-emulation-lbl",
                inputLabel = "mt-algo-emulation-comment-lbl",
                tooltip = "mt-algo-emulation-tt",
            });
        }

        if (algorithm.args.Arguments.Remove("autoRestart", out var autoRestart))
        {
            algorithm.args.Arguments.Add("autoRestart", new Argument
            {
                name = "autoRestart",
                value = autoRestart.value,
                argumentType = ArgumentType.ALGO_AUTO_RESTART_TYPE,
                group = 2,
                order = 12,
                label = "mt-algo-auto-restart-lbl",
            });
        }

        // Renames cancelOnFirstFill to cancelOnFirstDeal and keeps its value.
        if (algorithm.args.Arguments.Remove("cancelOnFirstFill", out var cancelOnFirstFill))
        {
            algorithm.args.Arguments.Add("cancelOnFirstDeal", new Argument
            {
                name = "cancelOnFirstDeal",
                value = cancelOnFirstFill.value,
                argumentType = ArgumentType.BOOL,
                group = 60,
                order = 13,
                label = "mt-algo-cancel-on-first-deal-lbl",
            });
        }

        if (algorithm.args.Arguments.Remove("symbol", out var symbol))
        {
            algorithm.args.Arguments.Add("symbol", new Argument
            {
                name = "symbol",
                value = symbol.value,
                argumentType = ArgumentType.SYMBOL,
                group = 10,
                order = 4,
                label = "mt-algo-symbol-lbl",
                inputPlaceHolder = "mt-algo-symbol-ph-lbl"
            });
        }

        // Folds a separate on/off flag and a min/max filter into one ToggleMinMaxValue, stored as
        // a JSON string. Because of &&, the filter key is only removed and read when the flag key
        // was found first.
        if (algorithm.args.Arguments.Remove("useMarkPriceFilter", out var useMarkPriceFilter) &&
            algorithm.args.Arguments.Remove("markPriceFilter", out var markPriceFilter))
        {
            // The old filter value is read through its ToString text as MinMaxValue JSON, and its
            // min and max carry over unchanged.
            var mmv = MinMaxValue<float>.FromJson(markPriceFilter.value.ToString()!);
            var newValue = new ToggleMinMaxValue<float>((bool)useMarkPriceFilter.value, mmv.min, mmv.max);
            algorithm.args.Arguments.Add("toggleMarkPriceFilter", new Argument
            {
                name = "toggleMarkPriceFilter",
                value = JsonConvert.SerializeObject(newValue),
                argumentType = ArgumentType.TOGGLE_MIN_MAX_FLOAT,
                group = 15,
                order = 1,
                label = "mt-algo-mark-price-filter-lbl",
                tooltip = "mt-algo-mark-price-filter-tt",
                inputLabel = "%",
            });
        }

        // Same merge for the price-step filter, using float bounds.
        if (algorithm.args.Arguments.Remove("usePriceStepFilter", out var usePriceStepFilter) &&
            algorithm.args.Arguments.Remove("priceStepFilter", out var priceStepFilter))
        {
            var mmv = MinMaxValue<float>.FromJson(priceStepFilter.value.ToString()!);
            var newValue = new ToggleMinMaxValue<float>((bool)usePriceStepFilter.value, mmv.min, mmv.max);
            algorithm.args.Arguments.Add("togglePriceStepFilter", new Argument
            {
                name = "togglePriceStepFilter",
                value = JsonConvert.SerializeObject(newValue),
                argumentType = ArgumentType.TOGGLE_MIN_MAX_FLOAT,
                group = 13,
                order = 1,
                label = "mt-algo-price-step-filter-lbl",
                tooltip = "mt-algo-price-step-filter-tt",
                inputLabel = "%",
            });
        }

        // Same merge for the QAV24 range, using double bounds and the TOGGLE_MIN_MAX_DOUBLE type.
        if (algorithm.args.Arguments.Remove("useQAV24", out var useQAV24) &&
            algorithm.args.Arguments.Remove("qav24MinMax", out var qav24MinMax))
        {
            var mmv = MinMaxValue<double>.FromJson(qav24MinMax.value.ToString()!);
            var newValue = new ToggleMinMaxValue<double>((bool)useQAV24.value, mmv.min, mmv.max);
            algorithm.args.Arguments.Add("toggleQav24MinMax", new Argument
            {
                name = "toggleQav24MinMax",
                value = JsonConvert.SerializeObject(newValue),
                argumentType = ArgumentType.TOGGLE_MIN_MAX_DOUBLE,
                group = 17,
                order = 0,
                label = "mt-algo-coin-qav24-filter-lbl",
                tooltip = "mt-algo-qav24-group-tt",
            });
        }

        if (algorithm.args.Arguments.Remove("coinDeltaFilterList", out var coinDeltaFilterList))
        {
            // Every delta filter in the migrated list is switched on.
            var dfd = DeltaFilterList.FromJson(coinDeltaFilterList.value.ToString()!);
            for (int i = 0; i < dfd.Values.Count; ++i)
            {
                dfd[i].isEnabled = true;
            }

            algorithm.args.Arguments.Add("coinDeltaFilterList", new Argument
            {
                name = "coinDeltaFilterList",
                value = JsonConvert.SerializeObject(dfd),
                argumentType = ArgumentType.DELTA_FILTER_LIST,
                group = 20,
                order = 0,
                label = "mt-algo-coin-delta-filters-lbl",
                tooltip = "mt-algo-coin-delta-filters-tt",
            });
        }

        // Each entry of the general delta filter list is enabled and stamped with the algorithm's
        // market type. That type comes from the "marketType" argument through Convert.ToByte and
        // falls back to SPOT when the argument is missing.
        if (algorithm.args.Arguments.Remove("deltaFilterList", out var deltaFilterList))
        {
            var marketType = MarketType.SPOT;
            if (algorithm.args.Arguments.TryGetValue("marketType", out var argMarketType))
            {
                marketType = (MarketType)Convert.ToByte(argMarketType.value);
            }

            var dfd = DeltaFilterList.FromJson(deltaFilterList.value.ToString()!);
            for (int i = 0; i < dfd.Values.Count; ++i)
            {
                dfd[i].isEnabled = true;
                dfd[i].marketType = marketType;
            }

            algorithm.args.Arguments.Add("deltaFilterList", new Argument
            {
                name = "deltaFilterList",
                value = JsonConvert.SerializeObject(dfd),
                argumentType = ArgumentType.DELTA_FILTER_LIST,
                group = 40,
                order = 0,
                label = "mt-algo-delta-filters-lbl",
                tooltip = "mt-algo-delta-filters-tt",
            });
        }

        // Any exception while rebuilding the active-markets filter is swallowed. The stored
        // argument is only replaced at the end, so a failure leaves it exactly as it was.
        try
        {
            if (algorithm.args.Arguments.TryGetValue("activeMarketsFilter", out var activeMarketsFilter))
            {
                var amf = ActiveMarketsFilter.FromJson(activeMarketsFilter.value.ToString()!);
                // ignoreFirst is read from the key "ignorFirst" in the old value and becomes 0
                // when that key is absent.
                amf.ignoreFirst = JObject.FromObject(activeMarketsFilter.value)["ignorFirst"]?.Value<int>() ?? 0;
                for (int i = 0; i < amf.Values.Count; ++i)
                {
                    var value = amf.Values[i];
                    // Moves each marker type to the shorter window listed beside it. Example:
                    // DELTA_2MIN becomes DELTA_1MIN, RELATIVE_DELTA_80MIN becomes
                    // RELATIVE_DELTA_60MIN, and QUOTE_VOLUME_48H becomes QUOTE_VOLUME_24H. Any
                    // other type is kept.
                    value.markerType = amf.Values[i].markerType switch
                    {
                        Network.MarkerType.DELTA_2MIN => Network.MarkerType.DELTA_1MIN,
                        Network.MarkerType.RELATIVE_DELTA_2MIN => Network.MarkerType.RELATIVE_DELTA_1MIN,
                        Network.MarkerType.DELTA_4MIN => Network.MarkerType.DELTA_3MIN,
                        Network.MarkerType.RELATIVE_DELTA_4MIN => Network.MarkerType.RELATIVE_DELTA_3MIN,
                        Network.MarkerType.DELTA_10MIN => Network.MarkerType.DELTA_5MIN,
                        Network.MarkerType.RELATIVE_DELTA_10MIN => Network.MarkerType.RELATIVE_DELTA_5MIN,
                        Network.MarkerType.DELTA_20MIN => Network.MarkerType.DELTA_15MIN,
                        Network.MarkerType.RELATIVE_DELTA_20MIN => Network.MarkerType.RELATIVE_DELTA_15MIN,
                        Network.MarkerType.DELTA_40MIN => Network.MarkerType.DELTA_30MIN,
                        Network.MarkerType.RELATIVE_DELTA_40MIN => Network.MarkerType.RELATIVE_DELTA_30MIN,
                        Network.MarkerType.DELTA_80MIN => Network.MarkerType.DELTA_60MIN,
                        Network.MarkerType.RELATIVE_DELTA_80MIN => Network.MarkerType.RELATIVE_DELTA_60MIN,
                        Network.MarkerType.RELATIVE_DELTA_48H => Network.MarkerType.RELATIVE_DELTA_24H,
                        Network.MarkerType.QUOTE_VOLUME_48H => Network.MarkerType.QUOTE_VOLUME_24H,
                        _ => amf.Values[i].markerType,
                    };
                }

                // Indexer assignment overwrites the existing entry, unlike the Add calls above,
                // which would throw on an existing key.
                algorithm.args.Arguments["activeMarketsFilter"] = new Argument
                {
                    name = "activeMarketsFilter",
                    value = JsonConvert.SerializeObject(amf),
                    argumentType = ArgumentType.ACTIVE_MARKETS_FILTER,
                    group = 11,
                    order = 0,
                    label = "mt-algo-active-markets-filter-lbl",
                    tooltip = "mt-algo-active-markets-filter-tt",
                };
            }
        }
        catch
        { }

        return 58007;
    }

    [Obsolete]
    private static long Parse_58837(AlgorithmConfig algorithm)
    {
        // New join-key setting starts switched off with an empty string.
        if (!algorithm.args.Arguments.ContainsKey("multiOrdersJoinKey"))
        {
            ToggleStringValue val = new ToggleStringValue(false, string.Empty);
            algorithm.args.Arguments.Add("multiOrdersJoinKey", new Argument
            {
                name = "multiOrdersJoinKey",
                value = JsonConvert.SerializeObject(val),
                argumentType = ArgumentType.TOGGLE_STRING,
                group = 60,
                order = 7,
                label = "mt-algo-join-key-lbl",
            });
        }

        // Adds a default, freshly constructed AutoStopFilterList serialized to JSON when the
        // algorithm has none.
        if (!algorithm.args.Arguments.ContainsKey("autoStopFilterList"))
        {
#pragma warning disable CS0612 // Type or member is obsolete
            var afl = new AutoStopFilterList();
#pragma warning restore CS0612 // Type or member is obsolete
            algorithm.args.Arguments.Add("autoStopFilterList", new Argument
            {
                name = "autoStopFilterList",
                value = JsonConvert.SerializeObject(afl),
                argumentType = ArgumentType.AUTO_STOP_FILTER_LIST,
                group = 90,
                order = 0,
                label = "mt-algo-auto-stop-filters-lbl",
                tooltip = "mt-algo-auto-stop-filters-tt"
            });
        }

        return 58837;
    }

    [Obsolete]
    private static long Parse_59103(AlgorithmConfig algorithm)
    {
        // A non-empty info text forces namingMode to false. Nothing changes when info is empty or
        // missing, or when namingMode is absent.
        if (algorithm.args.Arguments.TryGetValue("info", out var info) && !string.IsNullOrEmpty(info.value.ToString()))
        {
            if (algorithm.args.Arguments.TryGetValue("namingMode", out var namingMode))
            {
                namingMode.value = false;
            }
        }

        return 59103;
    }

    [Obsolete]
    private static long Parse_59238(AlgorithmConfig algorithm)
    {
        // Collapses every run of whitespace, including newlines and tabs, into one space and sets
        // both cleanup flags on the argument. Example: "Buy\n\n  dip" becomes "Buy dip". The value
        // must be a string for the cast.
        void UpdateArgument(Argument argument)
        {
            argument.removeDuplicateSpaces = true;
            argument.removeNewLine = true;
            argument.value = System.Text.RegularExpressions.Regex.Replace((string)argument.value, @"\s+", " ");
        }

        if (algorithm.args.Arguments.TryGetValue("info", out var info))
        {
            UpdateArgument(info);
        }

        if (algorithm.args.Arguments.TryGetValue("namingRule", out var rule))
        {
            UpdateArgument(rule);
        }

        return 59238;
    }

    [Obsolete]
    private static long Parse_59758(AlgorithmConfig algorithm)
    {
        // Renames deltaCheckPeriod to filterCheckFrequency. The value is kept, and the new entry
        // is typed FLOAT with an "s" unit label.
        if (algorithm.args.Arguments.Remove("deltaCheckPeriod", out var deltaCheckPeriod))
        {
            algorithm.args.Arguments.Add("filterCheckFrequency", new Argument
            {
                name = "filterCheckFrequency",
                value = deltaCheckPeriod.value,
                argumentType = ArgumentType.FLOAT,
                group = 2,
                order = 20,
                label = "mt-algo-filter-check-frequency-lbl",
                inputLabel = "s"
            });
        }

        return 59758;
    }

    [Obsolete]
    private static long Parse_510006(AlgorithmConfig algorithm)
    {
        if (algorithm.args.Arguments.TryGetValue("autoStopFilterList", out var afl))
        {
            var updated = false;
            // Works on the stored JSON text. Each entry of "Values" with a non-empty "symbol" gets
            // that text copied into "symbolList", and "symbol" itself is left in place.
            var jo = JObject.Parse(afl.value.ToString() ?? "");
            var jv = ((JToken)jo).Value<JArray>("Values");
            if (jv is not null && jv.Count > 0)
            {
                foreach (var item in jv)
                {
                    if (!string.IsNullOrEmpty((string?)item["symbol"]))
                    {
                        item["symbolList"] = (string?)item["symbol"];
                        updated = true;
                    }
                }

                // Lists with no symbol to copy keep their original text. A rewritten list holds
                // only isEnabled, Values and Count, with isEnabled defaulting to false and Count
                // to 0, so any other top-level key is dropped.
                if (updated)
                {
                    afl.value = JsonConvert.SerializeObject(new
                    {
                        isEnabled = (bool)(jo["isEnabled"] ?? false),
                        Values = jv.ToList(),
                        Count = (int)(jo["Count"] ?? 0),
                    });
                }
            }
        }

        return 510006;
    }

    [Obsolete]
    private static long Parse_510630(AlgorithmConfig algorithm)
    {
        // Only the argument types change here. The on/off values stay as stored.
        if (algorithm.args.Arguments.TryGetValue("takeProfitIsOn", out var takeProfitIsOn))
        {
            takeProfitIsOn.argumentType = ArgumentType.TP_BOOL;
        }

        if (algorithm.args.Arguments.TryGetValue("stopLossIsOn", out var stopLossIsOn))
        {
            stopLossIsOn.argumentType = ArgumentType.SL_BOOL;
        }

        return 510630;
    }

    [Obsolete]
    private static long Parse_511185(AlgorithmConfig algorithm)
    {
        // Needs all three arguments, and namingMode is removed first. Note the local names: info
        // holds the namingRule argument and log holds the info argument.
        if (algorithm.args.Arguments.Remove("namingMode", out var namingMode) &&
            algorithm.args.Arguments.TryGetValue("namingRule", out var info) &&
            algorithm.args.Arguments.TryGetValue("info", out var log))
        {
            // The info argument becomes a NAME_PREVIEW with a new label and no on/off dependency.
            log.argumentType = ArgumentType.NAME_PREVIEW;
            log.label = "mt-algo-info-prev-lbl";
            log.onOffByArguments = "";

            info.argumentType = ArgumentType.ALGO_NAMING_RULE;
            info.order = 1;
            info.label = "mt-algo-info-lbl";
            info.onOffByArguments = "";
            // When namingMode was false, the old info text is copied into namingRule. Otherwise
            // the rule keeps its own value.
            if (!(bool)namingMode.value)
            {
                info.value = log.value;
            }
        }

        return 511185;
    }

    [Obsolete]
    private static long ParseFromClipboard_511871(AlgorithmData algorithmData, List<(string name, ArgumentType type, object value)> argsList)
    {
        // Non-AVERAGES records are left untouched, but the returned version still moves the chain
        // past this step.
        if (algorithmData.groupType != AlgorithmGroupType.AVERAGES)
        {
            return 511871;
        }

        // A null result, such as for JSON "null", aborts the migration with an ArgumentException.
        // Invalid JSON makes JsonConvert throw instead.
        var algorithmArgument = JsonConvert.DeserializeObject<AlgorithmArguments>(algorithmData.argsJson)
            ?? throw new ArgumentException($"Failed to parse the algorithm from version {algorithmData.appVersion} to version 511871");

        // Drops the four separate averages arguments if present. A missing key is simply skipped.
        algorithmArgument.Arguments.Remove("longPeriod", out _);
        algorithmArgument.Arguments.Remove("shortPeriod", out _);
        algorithmArgument.Arguments.Remove("triggerDistance", out _);
        algorithmArgument.Arguments.Remove("orderPriceDistance", out _);

        var avgParams = new AverageParameters();
        var parameterCounter = 0;

        // Takes the four values from argsList, not from argsJson. The counter counts matches, not
        // distinct names, so a repeated name counts again, and a later duplicate overwrites the
        // earlier value. The loop stops once four matches are seen.
        foreach ((var name, var type, var val) in argsList)
        {
            switch (name)
            {
                case "longPeriod":
                    avgParams.longPeriod = (TimeFrame)Convert.ToInt32(val);
                    ++parameterCounter;
                    break;
                case "shortPeriod":
                    avgParams.shortPeriod = (TimeFrame)Convert.ToInt32(val);
                    ++parameterCounter;
                    break;
                case "triggerDistance":
                    avgParams.triggerDistance = Convert.ToSingle(val);
                    ++parameterCounter;
                    break;
                case "orderPriceDistance":
                    avgParams.orderPriceDistance = Convert.ToSingle(val);
                    ++parameterCounter;
                    break;
            }

            if (parameterCounter == 4)
            {
                break;
            }
        }

        // Any of the four values that were not found keeps AverageParameters' default. The value
        // is stored as an object and becomes JSON only when the whole argument set is serialized
        // below.
        algorithmArgument.Arguments["algorithmParameters"] = new Argument
        {
            name = "algorithmParameters",
            argumentType = ArgumentType.AVERAGES_PARAMETERS,
            label = "mt-algo-algorithm-parameters-lbl",
            value = avgParams,
            group = 50,
            order = 0,
        };

        algorithmData.argsJson = JsonConvert.SerializeObject(algorithmArgument);

        return 511871;
    }

    [Obsolete]
    private static long Parse_511871(AlgorithmConfig algorithm)
    {
        // Runs only when group50 and all four averages arguments exist. group50 is dropped, and
        // the four are combined into one AverageParameters value.
        if (algorithm.args.Arguments.Remove("group50", out var group) &&
            algorithm.args.Arguments.Remove("longPeriod", out var longPeriod) &&
            algorithm.args.Arguments.Remove("shortPeriod", out var shortPeriod) &&
            algorithm.args.Arguments.Remove("triggerDistance", out var triggerDistance) &&
            algorithm.args.Arguments.Remove("orderPriceDistance", out var orderPriceDistance))
        {
            algorithm.args.Arguments["algorithmParameters"] = new Argument
            {
                name = "algorithmParameters",
                argumentType = ArgumentType.AVERAGES_PARAMETERS,
                label = "mt-algo-algorithm-parameters-lbl",
                value = new AverageParameters
                {
                    longPeriod = (TimeFrame)Convert.ToInt32(longPeriod.value),
                    shortPeriod = (TimeFrame)Convert.ToInt32(shortPeriod.value),
                    triggerDistance = Convert.ToSingle(triggerDistance.value),
                    orderPriceDistance = Convert.ToSingle(orderPriceDistance.value)
                },
                group = 50,
                order = 0,
            };
        }

        return 511871;
    }

    [Obsolete]
    private static long Parse_512258(AlgorithmConfig algorithm)
    {
        // Changes an argument's type only when TryGetArgument finds it. The value stays as stored.
        void UpdateArgType(string argName, ArgumentType argType)
        {
            if (algorithm.args.TryGetArgument(argName, out var arg))
            {
                arg.argumentType = argType;
            }
        }

        UpdateArgType("restartDelay", ArgumentType.FLOAT);
        UpdateArgType("shotRestartDelay", ArgumentType.FLOAT);
        UpdateArgType("fundingFilterTime", ArgumentType.TOGGLE_MIN_MAX_FLOAT);
        UpdateArgType("replaceDelay", ArgumentType.FLOAT);
        UpdateArgType("followPriceDelay", ArgumentType.FLOAT);
        UpdateArgType("cancelDelay", ArgumentType.FLOAT);
        UpdateArgType("signalFrequency", ArgumentType.FLOAT);

        return 512258;
    }

    [Obsolete]
    private static long Parse_512486(AlgorithmConfig algorithm)
    {
        try
        {
            if (algorithm.args.Arguments.Remove("orderSizeUSDT", out var orderSizeUsdt))
            {
                // Wraps the plain number as a ValueToggleButton with its toggle off. Example: 25
                // becomes a button holding 25, toggle false.
                algorithm.args.Arguments["orderSizeUSDT"] = new Argument
                {
                    name = "orderSizeUSDT",
                    value = new ValueToggleButton<double>(Convert.ToDouble(orderSizeUsdt.value), toggle: false),
                    argumentType = ArgumentType.ORDER_SIZE,
                    group = 60,
                    order = 4,
                    label = "mt-algo-order-size-lbl",
                    tooltip = "mt-algo-order-size-tt",
                    inputLabel = "USDT",
                };
            }
        }
        catch
        { }

        return 512486;
    }

    [Obsolete]
    private static void UpdateArgument_513797(Argument argument)
    {
        // useOnlyPositiveValue is set for every argument passed in, even when its type has no case
        // below.
        argument.useOnlyPositiveValue = true;

        // Scalar types take the absolute value directly. Composite types are parsed from the
        // value's text, have their numeric fields made absolute, and are stored back as objects,
        // not JSON strings. Example: a MIN_MAX_FLOAT of min -3, max 10 becomes min 3, max 10.
        switch (argument.argumentType)
        {
            case ArgumentType.INT32:
                // Math.Abs throws OverflowException for int.MinValue and for long.MinValue in the
                // INT64 case.
                argument.value = Math.Abs(Convert.ToInt32(argument.value));
                break;
            case ArgumentType.INT64:
                argument.value = Math.Abs(Convert.ToInt64(argument.value));
                break;
            case ArgumentType.FLOAT:
                argument.value = Math.Abs(Convert.ToSingle(argument.value));
                break;
            case ArgumentType.DOUBLE:
                argument.value = Math.Abs(Convert.ToDouble(argument.value));
                break;
            case ArgumentType.MIN_MAX_FLOAT:
                // A null result leaves the value unchanged. Text that is not valid JSON makes
                // DeserializeObject throw, which is not caught here.
                if (JsonConvert.DeserializeObject<MinMaxValue<float>>($"{argument.value}") is { } minMaxFloat)
                {
                    minMaxFloat.min = Math.Abs(minMaxFloat.min);
                    minMaxFloat.max = Math.Abs(minMaxFloat.max);
                    argument.value = minMaxFloat;
                }
                break;
            case ArgumentType.MIN_MAX_DOUBLE:
                if (JsonConvert.DeserializeObject<MinMaxValue<double>>($"{argument.value}") is { } minMaxDouble)
                {
                    minMaxDouble.min = Math.Abs(minMaxDouble.min);
                    minMaxDouble.max = Math.Abs(minMaxDouble.max);
                    argument.value = minMaxDouble;
                }
                break;
            // Three fields of the filter are made non-negative: maxActiveMarkets,
            // sortingFreaquency and ignoreFirst.
            case ArgumentType.ACTIVE_MARKETS_FILTER:
                if (JsonConvert.DeserializeObject<ActiveMarketsFilter>($"{argument.value}") is { } amf)
                {
                    amf.maxActiveMarkets = Math.Abs(amf.maxActiveMarkets);
                    amf.sortingFreaquency = Math.Abs(amf.sortingFreaquency);
                    amf.ignoreFirst = Math.Abs(amf.ignoreFirst);
                    argument.value = amf;
                }
                break;
            case ArgumentType.TOGGLE_DOUBLE:
                if (JsonConvert.DeserializeObject<ToggleDoubleValue>($"{argument.value}") is { } tdv)
                {
                    tdv.value = Math.Abs(tdv.value);
                    argument.value = tdv;
                }
                break;
            case ArgumentType.TOGGLE_MIN_MAX_DOUBLE:
                if (JsonConvert.DeserializeObject<ToggleMinMaxValue<double>>($"{argument.value}") is { } tmmDouble)
                {
                    tmmDouble.min = Math.Abs(tmmDouble.min);
                    tmmDouble.max = Math.Abs(tmmDouble.max);
                    argument.value = tmmDouble;
                }
                break;
            case ArgumentType.TOGGLE_MIN_MAX_FLOAT:
                if (JsonConvert.DeserializeObject<ToggleMinMaxValue<float>>($"{argument.value}") is { } tmmFloat)
                {
                    tmmFloat.min = Math.Abs(tmmFloat.min);
                    tmmFloat.max = Math.Abs(tmmFloat.max);
                    argument.value = tmmFloat;
                }
                break;
            case ArgumentType.TOGGLE_MIN_MAX_INT:
                if (JsonConvert.DeserializeObject<ToggleMinMaxValue<int>>($"{argument.value}") is { } tmmInt)
                {
                    tmmInt.min = Math.Abs(tmmInt.min);
                    tmmInt.max = Math.Abs(tmmInt.max);
                    argument.value = tmmInt;
                }
                break;
            case ArgumentType.MIN_MAX_INT:
                if (JsonConvert.DeserializeObject<MinMaxValue<int>>($"{argument.value}") is { } mmInt)
                {
                    mmInt.min = Math.Abs(mmInt.min);
                    mmInt.max = Math.Abs(mmInt.max);
                    argument.value = mmInt;
                }
                break;
            case ArgumentType.ORDER_SIZE:
                // An ORDER_SIZE value can already be a ValueToggleButton object, as the 512486
                // steps leave it, or JSON text loaded from storage. The direct cast is tried first
                // and the text is parsed only if that fails.
                var toggleBtn = argument.value as ValueToggleButton<double>;
                toggleBtn ??= JsonConvert.DeserializeObject<ValueToggleButton<double>>(argument.value.ToString()!);

                if (toggleBtn is not null)
                {
                    toggleBtn.value = Math.Abs(toggleBtn.value);
                    argument.value = toggleBtn;
                }
                break;
            case ArgumentType.AUTO_STOP_FILTER_LIST:
                // Only each filter's sleepTime is made non-negative. The list is stored back as an
                // object.
                var asflist = argument.value.DeserializeObject<AutoStopFilterList>();
                foreach (var asf in asflist.Values)
                {
                    asf.sleepTime = Math.Abs(asf.sleepTime);
                }
                argument.value = asflist;
                break;
        }
    }

    [Obsolete]
    private static long Parse_513797(AlgorithmConfig algorithm)
    {
        void UpdateArgument(string argumentName)
        {
            if (algorithm.args.TryGetArgument(argumentName, out var argument))
            {
                UpdateArgument_513797(argument);
            }
        }

        // Lists the arguments this step normalizes. The clipboard counterpart repeats the same
        // names, so a change here should be made there too.
        UpdateArgument("stopIfTradeLatencyGreaterThan");
        UpdateArgument("stopIfOrderLatencyGreaterThan");
        UpdateArgument("shotRestartDelay");
        UpdateArgument("restartDelay");
        UpdateArgument("filterCheckFrequency");
        UpdateArgument("timeWindow");
        UpdateArgument("togglePriceStepFilter");
        UpdateArgument("fundingFilterTime");
        UpdateArgument("toggleQav24MinMax");
        UpdateArgument("quoteAssetVolumeLevel");
        UpdateArgument("minMaxBuffer");
        UpdateArgument("volumeBuffer");
        UpdateArgument("minMaxDistance");
        UpdateArgument("buffer");
        UpdateArgument("maxOrders");
        UpdateArgument("activeMarketsFilter");
        UpdateArgument("followPriceDelay");
        UpdateArgument("replaceDelay");
        UpdateArgument("stopPricePercentage");
        UpdateArgument("orderSizeUSDT");
        UpdateArgument("autoPriceDownTimer");
        UpdateArgument("stopLossSpread");
        UpdateArgument("autoPriceDownStep");
        UpdateArgument("maxPositionSizeUsdt");
        UpdateArgument("stopLossDelay");
        UpdateArgument("cancelDelay");
        UpdateArgument("multiOrdersCount");
        UpdateArgument("stopLossTrailingSpread");
        UpdateArgument("secondStopLossTrailingSpread");
        UpdateArgument("autoStopFilterList");
        UpdateArgument("maxSignalLatency");
        UpdateArgument("signalFrequency");

        return 513797;
    }

    [Obsolete]
    private static long ParseFromClipboard_512486(AlgorithmData algorithmData, List<(string name, ArgumentType type, object value)> argsList)
    {
        var algorithmArgument = JsonConvert.DeserializeObject<AlgorithmArguments>(algorithmData.argsJson)
            ?? throw new ArgumentException($"Failed to parse the algorithm from version {algorithmData.appVersion} to version 512486");

        // The stored JSON is rewritten only inside this branch. An orderSizeUSDT that is already
        // ORDER_SIZE is removed from the parsed copy only, so argsJson stays unchanged.
        if (algorithmArgument.Arguments.Remove("orderSizeUSDT", out var orderSizeUSDT) &&
            orderSizeUSDT.argumentType != ArgumentType.ORDER_SIZE)
        {
            algorithmArgument.Arguments["orderSizeUSDT"] = new Argument
            {
                name = "orderSizeUSDT",
                value = new ValueToggleButton<double>(Convert.ToDouble(orderSizeUSDT.value), toggle: false),
                argumentType = ArgumentType.ORDER_SIZE,
                group = 60,
                order = 4,
                label = "mt-algo-order-size-lbl",
                tooltip = "mt-algo-order-size-tt",
                inputLabel = "USDT",
            };

            algorithmData.argsJson = JsonConvert.SerializeObject(algorithmArgument);
        }

        // Only the first orderSizeUSDT entry in argsList is wrapped, and the loop stops there. Its
        // name and type stay the same.
        for (int i = 0; i < argsList.Count; ++i)
        {
            (var name, var type, var val) = argsList[i];
            if (name is "orderSizeUSDT")
            {
                argsList[i] = (name, type, new ValueToggleButton<double>(Convert.ToDouble(val), toggle: false));
                break;
            }
        }

        return 512486;
    }

    [Obsolete]
    private static long ParseFromClipboard_513797(AlgorithmData algorithmData, List<(string name, ArgumentType type, object value)> argsList)
    {
        // The whole argument set is parsed once, changed by the local helper, and serialized back
        // at the end.
        var algorithmArgument = JsonConvert.DeserializeObject<AlgorithmArguments>(algorithmData.argsJson)
            ?? throw new ArgumentException($"Failed to parse the algorithm from version {algorithmData.appVersion} to version 513158");

        void UpdateArgument(string argumentName)
        {
            if (algorithmArgument.TryGetArgument(argumentName, out var argument))
            {
                UpdateArgument_513797(argument);
            }
        }

        UpdateArgument("stopIfTradeLatencyGreaterThan");
        UpdateArgument("stopIfOrderLatencyGreaterThan");
        UpdateArgument("shotRestartDelay");
        UpdateArgument("restartDelay");
        UpdateArgument("filterCheckFrequency");
        UpdateArgument("timeWindow");
        UpdateArgument("togglePriceStepFilter");
        UpdateArgument("fundingFilterTime");
        UpdateArgument("toggleQav24MinMax");
        UpdateArgument("quoteAssetVolumeLevel");
        UpdateArgument("minMaxBuffer");
        UpdateArgument("volumeBuffer");
        UpdateArgument("minMaxDistance");
        UpdateArgument("buffer");
        UpdateArgument("maxOrders");
        UpdateArgument("activeMarketsFilter");
        UpdateArgument("followPriceDelay");
        UpdateArgument("replaceDelay");
        UpdateArgument("stopPricePercentage");
        UpdateArgument("orderSizeUSDT");
        UpdateArgument("autoPriceDownTimer");
        UpdateArgument("stopLossSpread");
        UpdateArgument("autoPriceDownStep");
        UpdateArgument("maxPositionSizeUsdt");
        UpdateArgument("stopLossDelay");
        UpdateArgument("cancelDelay");
        UpdateArgument("multiOrdersCount");
        UpdateArgument("stopLossTrailingSpread");
        UpdateArgument("secondStopLossTrailingSpread");
        UpdateArgument("autoStopFilterList");
        UpdateArgument("maxSignalLatency");
        UpdateArgument("signalFrequency");

        // Serializes even when no listed argument existed, so argsJson is always rewritten by this
        // step.
        algorithmData.argsJson = JsonConvert.SerializeObject(algorithmArgument);

        return 513797;
    }

    [Obsolete]
    private static long Parse_513798(AlgorithmConfig algorithm)
    {
        void UpdateArgument(string argumentName)
        {
            if (algorithm.args.TryGetArgument(argumentName, out var argument))
            {
                UpdateArgument_513798(argument);
            }
        }

        // Only autoStopFilterList is processed in this step.
        UpdateArgument("autoStopFilterList");

        return 513798;
    }

    [Obsolete]
    private static long ParseFromClipboard_513798(AlgorithmData algorithmData, List<(string name, ArgumentType type, object value)> argsList)
    {
        var algorithmArgument = JsonConvert.DeserializeObject<AlgorithmArguments>(algorithmData.argsJson)
            ?? throw new ArgumentException($"Failed to parse the algorithm from version {algorithmData.appVersion} to version 513170");

        void UpdateArgument(string argumentName)
        {
            if (algorithmArgument.TryGetArgument(argumentName, out var argument))
            {
                UpdateArgument_513798(argument);
            }
        }

        UpdateArgument("autoStopFilterList");

        algorithmData.argsJson = JsonConvert.SerializeObject(algorithmArgument);

        return 513798;
    }

    [Obsolete]
    private static long Parse_513799(AlgorithmConfig algorithm)
    {
        // Delegates to the shared extension so the config path and the clipboard path convert the
        // same two arguments. Its return value is the next version.
        return algorithm.args.UpdateArgument_513799();
    }

    [Obsolete]
    private static void UpdateArgument_513798(Argument argument)
    {
        if (argument.argumentType == ArgumentType.AUTO_STOP_FILTER_LIST)
        {
            var asflist = argument.value.DeserializeObject<AutoStopFilterList>();
            // Out-of-range sleep times are clamped to 0 through 9999999. Example: -5 becomes 0 and
            // 12000000 becomes 9999999.
            var maxAllowedValue = 9999999.0f;
            foreach (var asf in asflist.Values)
            {
                if (asf.sleepTime < 0 || asf.sleepTime > maxAllowedValue)
                {
                    asf.sleepTime = Math.Clamp(asf.sleepTime, 0, maxAllowedValue);
                }
                else
                {
                    // An in-range value whose text is longer than seven characters is cut to its
                    // first seven characters and parsed again. Example: a value printed as
                    // 12.345678 becomes 12.3456. Shorter text and failed parses leave the value as
                    // it was. ToString and TryParse both use the current culture.
                    string sleeptimeString = asf.sleepTime.ToString();
                    if (sleeptimeString.Length > 7)
                    {
                        sleeptimeString = sleeptimeString.Substring(0, 7);
                        if (float.TryParse(sleeptimeString, out var sleeptimeFloat))
                        {
                            asf.sleepTime = sleeptimeFloat;
                        }
                    }
                }
            }
            // Stored back as an AutoStopFilterList object, not a JSON string.
            argument.value = asflist;
        }
    }

    [Obsolete]
    private static void UpdateArgument_513799(Argument argument)
    {
        // A single FLOAT limit becomes a range from 0 to that limit. Example: 250 becomes min 0,
        // max 250. An argument that is already MIN_MAX_FLOAT is skipped, so a second run leaves it
        // unchanged.
        if (argument.argumentType == ArgumentType.FLOAT)
        {
            var value = Convert.ToSingle(argument.value);
            argument.argumentType = ArgumentType.MIN_MAX_FLOAT;
            argument.value = new MinMaxValue<float>(0, value);
        }
    }

    [Obsolete]
    private static long UpdateArgument_513799(this AlgorithmArguments args)
    {
        void UpdateArgument(string argumentName)
        {
            if (args.TryGetArgument(argumentName, out var argument))
            {
                UpdateArgument_513799(argument);
            }
        }

        UpdateArgument("stopIfTradeLatencyGreaterThan");
        UpdateArgument("stopIfOrderLatencyGreaterThan");

        return 513799;
    }

    [Obsolete]
    private static long ParseFromClipboard_513799(AlgorithmData algorithmData, List<(string name, ArgumentType type, object value)> argsList)
    {
        var algorithmArgument = JsonConvert.DeserializeObject<AlgorithmArguments>(algorithmData.argsJson)
            ?? throw new ArgumentException($"Failed to parse the algorithm from version {algorithmData.appVersion} to version 513524");

        // rc is always 513799 and is returned at the end, once the stored JSON has been updated.
        var rc = UpdateArgument_513799(algorithmArgument);

        algorithmData.argsJson = JsonConvert.SerializeObject(algorithmArgument);

        // Unlike the orderSizeUSDT loop, every matching entry is converted, not just the first.
        // Both the value and the tuple's type change, so the list matches the MIN_MAX_FLOAT
        // arguments now in argsJson.
        for (int i = 0; i < argsList!.Count; ++i)
        {
            (var name, var type, var val) = argsList[i];

            if (name is "stopIfTradeLatencyGreaterThan" or "stopIfOrderLatencyGreaterThan")
            {
                val = new MinMaxValue<float>(0, Convert.ToSingle(val));
                type = ArgumentType.MIN_MAX_FLOAT;
                argsList[i] = (name, type, val);
            }
        }

        return rc;
    }
}
