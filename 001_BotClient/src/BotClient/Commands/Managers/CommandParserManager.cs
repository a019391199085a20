/*
 * Turns a chat message that begins with '#' into a Command object for the bot. TryParseCommand
 * collapses whitespace and asks Validator for the command type and the targeted profiles. It then
 * builds a fixed command, hands the text to one of the private Parse* helpers, or falls back to
 * the factories registered in CommandsManager.CommandsContainer. The helpers fill a request-data
 * object from key/value fragments in the text; most ignore a failed lookup, so absent keys leave
 * fields at their defaults. The algorithm-editing path also loads the profile's algorithms through
 * its services controller and reports through executeCommand whether the built command is ready to
 * run at once.
 */
using TorviNex.Commands.AlgorithmCommands;
using TorviNex.Commands.Messages;
using TorviNex.Exchanges;
using TorviNex.Messangers;
using TorviNex.Types;
using TorviNex.Types.Enums;
using TorviNex.Utils;
using LandeRo;
using LandeRo.Network;
using LandeRo.Types;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

namespace TorviNex.Commands.Managers
{
    public sealed class CommandParserManager : Manager
    {
        public CommandParserManager(BotController botController) : base(botController) { }

        /// <summary>
        /// Returns true only when a command object was produced; executeCommand starts true and
        /// only the algorithm-editing branch can clear it.
        /// </summary>
        public bool TryParseCommand(string text, [MaybeNullWhen(false)] out Command command, out bool executeCommand)
        {
            command = null;
            executeCommand = true;

            if (string.IsNullOrEmpty(text))
                return false;

            // Only '#'-prefixed text is treated as a command; runs of spaces, tabs or newlines
            // collapse to one space, so "#add   order\n size" becomes "#add order size" before any
            // pattern is applied.
            if (text[0] == '#')
                text = Regex.Replace(text, @"\s+", " ");
            else
                return false;


            if (Validator.TryRegexParse(text, out CommandType commandType))
            {
                // True only for the five trading-action types; the flag is passed to profile
                // parsing and has no other effect here.
                bool profileHideDefaultSymbols = commandType == CommandType.ADD_ORDER ||
                    commandType == CommandType.CANCEL_ORDER ||
                    commandType == CommandType.PANIC_SELL ||
                    commandType == CommandType.MODIFY_LEVERAGE ||
                    commandType == CommandType.MODIFY_MARGIN;

                if (Validator.TryRegexParse(text, ProfileManager, profileHideDefaultSymbols, out SelectedProfiles profiles))
                {
                    // Types listed here get their dedicated construction, with the parsed profiles
                    // where the constructor takes them; any other type is built by its registered
                    // factory, and a type with neither yields null.
                    command = commandType switch
                    {
                        CommandType.CORE_STATUS => new CommandCoreStatus(_botController, profiles),
                        CommandType.CORE_RESTART => new CommandCoreAction(_botController, CoreServiceCommand.RESTART_WITH_UPDATE, profiles),
                        CommandType.CORE_RESTART_NO_UPDATE => new CommandCoreAction(_botController, CoreServiceCommand.RESTART, profiles),
                        CommandType.CORE_SHUTDOWN => new CommandCoreAction(_botController, CoreServiceCommand.SHUTDOWN, profiles),

                        CommandType.GET_POSITIONS => new CommandPositions(_botController, profiles),

                        CommandType.START_ALL_ALGORITHM => new CommandStartStopAllAlgorithm(_botController, AlgorithmData.ActionType.START_ALL, profiles),
                        CommandType.STOP_ALL_ALGORITHM => new CommandStartStopAllAlgorithm(_botController, AlgorithmData.ActionType.STOP_ALL, profiles),

                        CommandType.REMOVE_PROFILE => new CommandRemoveProfile(_botController, profiles),
                        CommandType.CHANGE_DEFAULT_PROFILES => new CommandChangeDefaultProfiles(_botController, profiles),
                        CommandType.PANIC_SELL => ParsePanicSell(text, profiles),
                        CommandType.ADD_ORDER => ParseAddOrder(text, profiles),
                        CommandType.CANCEL_ORDER => ParseCancelOrder(text, profiles),
                        CommandType.MODIFY_LEVERAGE => ParseModifyLeverage(text, profiles),
                        CommandType.MODIFY_MARGIN => ParseModifyMargin(text, profiles),
                        CommandType.TRANSFER_BALANCE => ParseTransferBalance(text, profiles),
                        CommandType.GET_BALANCE => ParseGetBalanceInfo(text, profiles),

                        CommandType.EDIT_ALGORITHMS_PARAMETERS => ParseEditAlgorithm(text, profiles, out executeCommand),

                        CommandType.ADD_PROFILE => new CommandAddProfile(_botController, null),
                        CommandType.EDIT_PROFILE => new CommandEditProfile(_botController),

                        CommandType.GET_REPORTS => new CommandReports(_botController),
                        CommandType.GET_ORDERS_LIST => new CommandGetOrdersInfo(_botController),
                        CommandType.TRADE_PAIRS => new CommandTradePairManagement(_botController, null),
                        _ => CommandsManager.CommandsContainer.TryGetValue(commandType, out Func<BotController, Command> action) ? action.Invoke(_botController) : null
                    };

                    // Null reaches here when the edit-algorithm lookup finds nothing or the type
                    // has no registered factory, and the method then returns false.
                    if (command == null)
                        MTLogger.Warn($"Failed parser command: {commandType} Text: {text}");
                }
                else
                {
                    MTLogger.Warn($"Failed parsed profiles: {commandType} Text: {text}");

                    // When the profiles cannot be parsed, the command is still built from its
                    // registered factory without profiles, so none of the profile-aware branches
                    // above run; the null-conditional call also covers a null factory stored in
                    // the container.
                    if (CommandsManager.CommandsContainer.TryGetValue(commandType, out Func<BotController, Command> action))
                        command = action?.Invoke(_botController);
                    else
                        MTLogger.Warn($"Incorrect command type: {commandType}");
                }
            }

            return command != null;
        }

        /// <summary>
        /// Builds an edit command from "key:value" fragments. Exactly one matching algorithm gives
        /// a command with the values already applied and executeCommand set to true. Several
        /// matches give a command holding the raw values and the candidate list, with
        /// executeCommand left false. No match gives null.
        /// </summary>
        private Command ParseEditAlgorithm(string text, SelectedProfiles profiles, out bool executeCommand)
        {
            // Fragments are separated by ',' or ';'. The first fragment still begins with the
            // command text, so its key carries that prefix.
            string[] cmdParams = text.Split(new char[] { ',', ';' });

            Dictionary<string, string> paramValues = new Dictionary<string, string>();
            executeCommand = false;

            foreach (string p in cmdParams)
            {
                // Only fragments with exactly one ':' are kept: "a:1;b:2" yields a=1 and b=2,
                // while "t:12:30" splits into three parts and is dropped. A key repeated later
                // overwrites the earlier value.
                string[] pValue = p.Split(":");
                if (pValue.Length == 2)
                    paramValues[pValue[0].Trim()] = pValue[1].Trim();
            }

            if (GetAlgorithmItemData(paramValues, profiles, out BaseAlgorithmParameters data, out int algoCount, out List<AlgorithmData> algorithms))
            {
                if (algoCount == 1)
                {
                    executeCommand = true;

                    // Every parsed pair, including lookup keys such as profile, is passed to
                    // SetValue on the parameter object.
                    foreach (var (key, value) in paramValues)
                        data.SetValue(key, value);

                    return new CommandEditAlgorithm(_botController, data, profiles);
                }

                return new CommandEditAlgorithm(_botController, paramValues, algorithms, profiles);
            }

            return null;
        }

        /// <summary>
        /// Algorithms are loaded only when a "profile" value is given, can be selected among the
        /// configured profiles and has a services controller. Otherwise the list stays empty, so no
        /// lookup can match.
        /// </summary>
        private bool GetAlgorithmItemData(Dictionary<string, string> values, SelectedProfiles selectedProfiles, [MaybeNullWhen(false)] out BaseAlgorithmParameters data, out int algoCount, out List<AlgorithmData> algorithms)
        {
            algorithms = new List<AlgorithmData>();
            data = null;
            algoCount = 0;

            if (values.TryGetValue("profile", out string profileValue) && selectedProfiles.TrySelectProfile(profileValue, ProfileManager.Profiles))
            {
                // A fresh CancellationTokenSource is created for each call, and a null result is
                // replaced by an empty list.
                if (ProfileManager.TryGetServicesController(profileValue, out Client.ServicesController controller))
                    algorithms = controller.GetAlgorithmsData(new CancellationTokenSource()) ?? new List<AlgorithmData>();
            }

            // Whichever of "algorithmName" or "algorithmId" the enumeration meets first decides
            // the lookup. An algorithmId that does not parse as a long is skipped and the loop
            // continues, and without either key the method returns false.
            foreach (var (paramName, paramValue) in values)
            {
                if (paramName == "algorithmName")
                    return GetData(alg => alg.GettArgumentValue("info")?.ToString() == paramValue, algorithms, selectedProfiles, out data, out algoCount);

                if (paramName == "algorithmId" && Validator.TryParse(paramValue, out long id))
                    return GetData(alg => alg.id == id, algorithms, selectedProfiles, out data, out algoCount);
            }

            return false;
        }

        /// <summary>
        /// Counts the matches and keeps the last one. Zero matches returns false. More than one
        /// returns true with data null, which ParseEditAlgorithm treats as the multi-algorithm
        /// case. Exactly one builds the group-specific parameter object with the first selected
        /// profile's exchange type, and returns false if the group type is not one of the six
        /// handled here.
        /// </summary>
        private static bool GetData(Func<AlgorithmData, bool> predicate, List<AlgorithmData> algorithms, SelectedProfiles selectedProfiles, out BaseAlgorithmParameters data, out int algoCount)
        {
            data = null;
            algoCount = 0;

            if (algorithms == null)
                return false;

            AlgorithmData algorithmData = null!;

            foreach (var alg in algorithms)
            {
                if (predicate(alg))
                {
                    algorithmData = alg;
                    algoCount++;
                }
            }

            if (algoCount == 1)
            {
                ExchangeType exchangeType = selectedProfiles.FirstExchangeType;

                data = algorithmData.groupType switch
                {
                    AlgorithmGroupType.SHOT => new ShotAlgorithmParameters(exchangeType, algorithmData),
                    AlgorithmGroupType.AVERAGES => new AverageAlgorithmParameters(exchangeType, algorithmData),
                    AlgorithmGroupType.MARKET_WATCHER => new MarketWatcherAlgorithmParameters(exchangeType, algorithmData),
                    AlgorithmGroupType.SIGNALS => new SignalAlgorithmParameters(exchangeType, algorithmData),
                    AlgorithmGroupType.MARKET_SAVER => new MarketSaverAlgorithmParameters(exchangeType, algorithmData),
                    AlgorithmGroupType.DEPTH_SHOT => new DepthShotAlgorithmParameters(exchangeType, algorithmData),
                    _ => null
                };

                return data != null;
            }

            return algoCount > 0;
        }

        /// <summary>
        /// The panic-sell flag is always on; the market type keeps its default when not found, and
        /// the symbol is set only when at least one pair appears.
        /// </summary>
        private Command ParsePanicSell(string text, SelectedProfiles profiles)
        {
            PanicSellRequestData requestData = new PanicSellRequestData { isPanicSelling = true };

            _ = Validator.TryRegexParse(text, out requestData.marketType);

            if (Validator.TryRegexParse(text, out IEnumerable<string> pairs) && pairs.Any())
                requestData.symbol = pairs.Join();

            return new CommandPanicSell(_botController, requestData, profiles);
        }

        private Command ParseAddOrder(string text, SelectedProfiles profiles)
        {
            #region Data parsing
            // The exchange comes from the first selected profile; each field below whose key is
            // missing keeps its default.
            OrderRequestData requestData = new OrderRequestData { exchangeType = profiles.FirstExchangeType };

            _ = Validator.TryRegexParse(text, out requestData.marketType);
            _ = Validator.TryRegexParse(text, out requestData.orderSideType);
            _ = Validator.TryRegexParse(text, out requestData.orderSettings.clientOrderType);
            // The key pattern accepts shortened or differently separated spellings such as "order
            // size", "order_size" or "ord-size". Size is an amount in price units, turned into a
            // quantity below.
            _ = Validator.TryRegexParse(@"o+r+d+e*r*(\W|_)+s+i*z*e*", text, out decimal size);

            // Stop-limit orders take a stop-price percentage that defaults to 1 when the key is
            // absent; other order types leave it untouched.
            if (requestData.orderSettings.clientOrderType == ClientOrderType.STOP_LIMIT)
                requestData.orderSettings.stopPricePercentage = Validator.TryRegexParse(@"s+t*o*p*(\W|_)+p+r*i*c*e*(\W|_)+p+e*r*c*e*n*t*a*g*e*", text, out float percentage) ? percentage : 1f;

            // Market orders skip price parsing, so their price keeps its default.
            if (requestData.orderSettings.clientOrderType != ClientOrderType.MARKET)
                _ = Validator.TryRegexParse("p+r*i*c*e", text, out requestData.price);

            Exchange exchange = ExchangeManager.GetExchange(requestData.exchangeType);

            // Quantity is set only when a pair is given and the exchange returns a price for the
            // first pair and market type: a size of 100 at a price of 25 gives qty 4. The symbol
            // is taken from the returned price rather than from the typed text.
            if (Validator.TryRegexParse(text, out IEnumerable<string> pairs) && pairs.Any() && exchange.TryGetPrice(pairs.First(), requestData.marketType, out SymbolPrice price) && price != null)
            {
                requestData.symbol = price.Symbol;
                requestData.qty = size / price.Price;
            }

            // Take profit is switched on exactly when its percentage is found.
            requestData.takeProfitSettings.isOn = Validator.TryRegexParse(@"t+a*k*e*(\W|_)+p+r*o*f*i*t*(\W|_)+p+e*r*c*e*n*t*a*g*e*", text, out requestData.takeProfitSettings.percentage);

            if (requestData.takeProfitSettings.isOn)
            {
                // Auto price-down needs all three values: timer, step and limit. && stops at the
                // first one missing, so the later values are not read.
                requestData.takeProfitSettings.useAutoPriceDown = Validator.TryRegexParse(@"t+a*k*e*(\W|_)+p+r*o*f*i*t*(\W|_)+a+u*t*o*(\W|_)+p+r*i*c*e*(\W|_)+d+o*w*n*t+i*m*e*r*", text, out requestData.takeProfitSettings.autoPriceDownTimer) && Validator.TryRegexParse(@"t+a*k*e*(\W|_)+p+r*o*f*i*t*(\W|_)+a+u*t*o*(\W|_)+p+r*i*c*e*(\W|_)+d+o*w*n*s+t*e*p*", text, out requestData.takeProfitSettings.autoPriceDownStep) && Validator.TryRegexParse(@"t+a*k*e*(\W|_)+p+r*o*f*i*t*(\W|_)+a+u*t*o*(\W|_)+p+r*i*c*e*(\W|_)+d+o*w*n*l+i*m*i*t*", text, out requestData.takeProfitSettings.autoPriceDownLimit);

                // The take-profit order type defaults to LIMIT, and the iceberg flag is
                // overwritten only when it parses.
                if (!Validator.TryRegexParse(text, out requestData.takeProfitSettings.orderType))
                    requestData.takeProfitSettings.orderType = OrderType.LIMIT;

                if (Validator.TryRegexParse(@"t+a*k*e*(\W|_)+p+r*o*f*i*t*(\W|_)+i+s+(\W|_)+i+c+e+b*e*r*g*", text, out bool isIceberg))
                    requestData.takeProfitSettings.isIceberg = isIceberg;
            }

            // Stop loss is likewise switched on by its percentage; the pattern matches "stop
            // loss", "stop_los" or "s l".
            requestData.stopLossSettings.isOn = Validator.TryRegexParse(@"s+t*o*p*(\W|_)+l+o*s*(\W|_)+p+e*r*c*e*n*t*a*g*e*", text, out requestData.stopLossSettings.percentage);

            if (requestData.stopLossSettings.isOn)
            {
                // Trailing is switched on exactly when a trailing spread value is found.
                requestData.stopLossSettings.tralingIsOn = Validator.TryRegexParse(@"s+t*o*p*(\W|_)+l+o*s*(\W|_)+t+r*a*i*l*i*n*g*(\W|_)+s*p*r*e*a*d*", text, out requestData.stopLossSettings.trailingSpread);

                // Missing stop-loss values default to a MARKET order type, a delay of 0 and a
                // spread of 1.
                if (!Validator.TryRegexParse(text, out requestData.stopLossSettings.orderType))
                    requestData.stopLossSettings.orderType = OrderType.MARKET;

                if (!Validator.TryRegexParse(@"s+t*o*p*(\W|_)+l+o*s*(\W|_)+d+e*l*a*y*", text, out requestData.stopLossSettings.stopLossDelay))
                    requestData.stopLossSettings.stopLossDelay = 0f;

                if (!Validator.TryRegexParse(@"s+t*o*p*(\W|_)+l+o*s*(\W|_)+s+p*r*e*a*d*", text, out requestData.stopLossSettings.spread))
                    requestData.stopLossSettings.spread = 1f;
            }
            #endregion

            return new CommandAddOrder(_botController, requestData, profiles);
        }

        /// <summary>
        /// Cancel-all is set only when a key such as "cancel all" or "cancel_all" parses. Otherwise
        /// the listed pairs are joined with commas, so pairs A and B give "A,B".
        /// </summary>
        private Command ParseCancelOrder(string text, SelectedProfiles profiles)
        {
            OrderListCancelRequestData reqData = new OrderListCancelRequestData { exchangeType = profiles.FirstExchangeType };

            _ = Validator.TryRegexParse(text, out reqData.marketType);

            if (Validator.TryRegexParse(@"c+a*n*c*e*l*(\W|_)+a+l+", text, out bool isCancellAll))
                reqData.cancelAll = isCancellAll;

            if (!reqData.cancelAll)
            {
                if (Validator.TryRegexParse(text, out IEnumerable<string> pairs))
                {
                    reqData.cancelAll = false;
                    reqData.symbol = string.Join(',', pairs);
                }
            }

            return new CommandCancelOrder(_botController, reqData, profiles);
        }

        private Command ParseModifyLeverage(string text, SelectedProfiles profiles)
        {
            // Starts as MODIFY_TO_MAX; only a parsed leverage value switches it to MODIFY_TO_NEW
            // with that value. Pairs go to asset, joined with commas.
            ModifyLeverageRequestData reqData = new ModifyLeverageRequestData { exchangeType = profiles.FirstExchangeType, actionType = ModifyLeverageRequestData.ActionType.MODIFY_TO_MAX };

            _ = Validator.TryRegexParse(text, out reqData.marketType);

            if (Validator.TryRegexParse(text, out IEnumerable<string> pairs) && pairs.Any())
                reqData.asset = string.Join(',', pairs);

            if (Validator.TryRegexParse("l+e*v*e*r*a*g*e*", text, out reqData.newLeverage))
                reqData.actionType = ModifyLeverageRequestData.ActionType.MODIFY_TO_NEW;

            return new CommandModifyLeverage(_botController, reqData, profiles);
        }

        private Command ParseModifyMargin(string text, SelectedProfiles profiles)
        {
            // Market and margin types keep their defaults when missing, and the symbol is set only
            // when pairs appear.
            ModifyMarginTypeRequestData reqData = new ModifyMarginTypeRequestData { exchangeType = profiles.FirstExchangeType };

            _ = Validator.TryRegexParse(text, out reqData.marketType);
            _ = Validator.TryRegexParse(text, out reqData.marginType);

            if (Validator.TryRegexParse(text, out IEnumerable<string> pairs) && pairs.Any())
                reqData.symbol = string.Join(',', pairs);

            return new CommandModifyMargin(_botController, reqData, profiles);
        }

        private Command ParseTransferBalance(string text, SelectedProfiles profiles)
        {
            TransferFundsRequestData reqData = new TransferFundsRequestData { exchangeType = profiles.FirstExchangeType };

            // Each direction accepts either word order: "market from" or "from market", "market
            // to" or "to market".
            _ = Validator.TryRegexParse(text, out reqData.transferFrom, @"(m+a*r*k*e*t*(\W|_)+f+r+o+m+|f+r+o+m+(\W|_)+m+a*r*k*e*t*)");
            _ = Validator.TryRegexParse(text, out reqData.transferTo, @"(m+a*r*k*e*t*(\W|_)+t+o+|t+o+(\W|_)+m+a*r*k*e*t*)");
            _ = Validator.TryRegexParse("a+m+o+u+n+t+", text, out reqData.amount);

            // Only the first pair becomes the asset, and any others are ignored.
            _ = Validator.TryRegexParse(text, out IEnumerable<string> pairs);
            reqData.asset = pairs?.First();

            return new CommandTransferBalance(_botController, reqData, profiles);
        }

        private Command ParseGetBalanceInfo(string text, SelectedProfiles profiles)
        {
            // The market type keeps its default when it is absent from the text.
            _ = Validator.TryRegexParse(text, out MarketType marketType);
            return new CommandGetBalanceInfo(_botController, marketType, profiles);
        }
    }
}
