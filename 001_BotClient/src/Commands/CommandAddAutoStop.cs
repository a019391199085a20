/*
 * Runs a multi-step chat dialog that builds or edits one autostop rule, either balance-based or
 * report-based, and sends it to the core. The constructor fixes the step sequence from the
 * autostop type and the edit flag. Each user reply goes to HandleMessage, which parses it into the
 * shared _autoStopData for the current step and then either redraws the same step or moves on.
 * Message combines the summary built by Text with the prompt for the current step. NextMessage and
 * BackMessage skip the market step for spot and demo exchanges on balance autostops, and
 * ExecuteMessage checks required fields before submitting.
 */
using TorviNex.Client;
using TorviNex.Commands.Managers;
using TorviNex.Commands.Messages;
using TorviNex.Messangers;
using TorviNex.Types;
using TorviNex.Types.Enums;
using TorviNex.Utils;
using LandeRo;
using LandeRo.Algorithms;
using LandeRo.Types;
using LandeRo.Utils;
using System.Collections.Concurrent;
using System.Text;

namespace TorviNex.Commands
{
    public sealed class CommandAddAutoStop : Command
    {
        #region global
        /// <summary>
        /// The rule being built. Every step handler writes into it, Text reads it back, and
        /// ExecuteMessage sends it. In edit mode the ALGORITHMS step replaces it with an entry
        /// picked from _autoStopDatas.
        /// </summary>
        private AutoStopAlgorithmData _autoStopData;
        /// <summary>
        /// Decides which step sequence, summary layout, validation and core command type apply.
        /// </summary>
        private readonly CommandAutoStopAction.AutostopType _autostopType;
        /// <summary>
        /// When set, an ALGORITHMS step follows PROFILE so an existing rule can be picked, the rule
        /// keeps its id, and the *_EDIT command types are sent.
        /// </summary>
        private readonly bool _isEdit;
        /// <summary>
        /// Existing autostops of the selected profile, grouped by type. The collection starts empty
        /// and is replaced once the PROFILE step has connected. Only the ALGORITHMS step prompt and
        /// lookup read it.
        /// </summary>
        private ConcurrentDictionary<CommandAutoStopAction.AutostopType, List<AutoStopAlgorithmData>> _autoStopDatas;

        public CommandAddAutoStop(BotController manager, CommandAutoStopAction.AutostopType autostopType, bool isEdit = false) : base(CommandType.MENU_AUTO_STOPS, manager, true)
        {
            // A fresh record means a new rule starts with default field values until the edit flow
            // swaps in an existing one.
            _autoStopData = new AutoStopAlgorithmData();
            _autoStopDatas = new ConcurrentDictionary<CommandAutoStopAction.AutostopType, List<AutoStopAlgorithmData>>();
            _isEdit = isEdit;
            _autostopType = autostopType;
            // Clears any profile selection inherited through the base command, so the dialog
            // always starts with no profile chosen.
            _selectedProfiles.profiles.Clear();

            // Edit mode inserts ALGORITHMS right after PROFILE for both known types. Any other
            // autostop type falls to the last arm, which always includes ALGORITHMS whatever the
            // edit flag says.
            _steps = _autostopType switch
            {
                CommandAutoStopAction.AutostopType.ON_BALANCE => _isEdit ?
                new Step(
                 StepType.PROFILE,
                 StepType.ALGORITHMS,
                StepType.MARKET,
                StepType.QUOTE,
                StepType.KEY_WORDS,
                StepType.KEY_WORDS_EXCEPT,
                StepType.MAX_LOSS,
                StepType.IS_PANIC)
                :
                new Step(
                StepType.PROFILE,
                StepType.MARKET,
                StepType.QUOTE,
                StepType.KEY_WORDS,
                StepType.KEY_WORDS_EXCEPT,
                StepType.MAX_LOSS,
                StepType.IS_PANIC),

                CommandAutoStopAction.AutostopType.ON_REPORT => _isEdit ?
                new Step(
                StepType.PROFILE,
                StepType.ALGORITHMS,
                StepType.TIMEFRAME,
                StepType.MARKETS,
                StepType.SYMBOLS,
                StepType.SYMBOLS_EXCEPT,
                StepType.OPEN_BY,
                StepType.OPEN_BY_EXCEPT,
                StepType.KEY_WORDS,
                StepType.KEY_WORDS_EXCEPT,
                StepType.MAX_LOSS)
                :
                new Step(
                StepType.PROFILE,
                StepType.TIMEFRAME,
                StepType.MARKETS,
                StepType.SYMBOLS,
                StepType.SYMBOLS_EXCEPT,
                StepType.OPEN_BY,
                StepType.OPEN_BY_EXCEPT,
                StepType.KEY_WORDS,
                StepType.KEY_WORDS_EXCEPT,
                StepType.MAX_LOSS),

                _ =>
                new Step(
                StepType.PROFILE,
                StepType.ALGORITHMS,
                StepType.TIMEFRAME,
                StepType.MARKETS,
                StepType.SYMBOLS,
                StepType.SYMBOLS_EXCEPT,
                StepType.OPEN_BY,
                StepType.OPEN_BY_EXCEPT,
                StepType.KEY_WORDS,
                StepType.KEY_WORDS_EXCEPT,
                StepType.MAX_LOSS),
            };
            // New balance rules start with a preset quote asset and the futures market.
            // ExecuteMessage's checks for an unknown market or an empty asset therefore pass even
            // if the user skips those steps.
            if (!_isEdit && _autostopType == CommandAutoStopAction.AutostopType.ON_BALANCE)
            {
                _autoStopData.asset = "total(usdt)";
                _autoStopData.marketType = MarketType.FUTURES;
            }
        }
        /// <summary>
        /// Builds the running summary shown above every prompt. Each field goes through InputItem
        /// with its step type, and the fields shown follow the order of that type's step sequence.
        /// </summary>
        private string Text()
        {
            StringBuilder text = new StringBuilder(ChatMessages.HeaderItem(_isEdit ? ChatMessages.FieldEditAutostop : ChatMessages.FieldAddAutostop));
            text.Append(InputItem(ChatMessages.FieldProfile, _selectedProfiles.ProfileNames, StepType.PROFILE));

            if (_autostopType == CommandAutoStopAction.AutostopType.ON_BALANCE)
            {
                if (_isEdit)
                {
                    // Guards against a null asset before ToUpper, because an edited rule's asset
                    // comes from loaded data.
                    var symbol = _autoStopData.asset ?? string.Empty;
                    // The edit header shows the chosen rule as market, asset, max loss, type and
                    // id, so the user can see which rule is being changed.
                    text.Append(InputItem(ChatMessages.FieldAutostop, $"[{ChatMessages.Translate(_autoStopData.marketType, _selectedProfiles.FirstExchangeType, false)}] {symbol.ToUpper()} [{_autoStopData.minMargin}] [{ChatMessages.Translate(_autostopType)}] [{_autoStopData.id}]", StepType.ALGORITHMS));
                }
                // The market line is hidden for spot and demo exchanges, matching NextMessage,
                // which skips the MARKET step for them.
                if (_selectedProfiles.FirstExchangeType is not ExchangeType.SPOT and not ExchangeType.DEMO) text.Append(InputItem(ChatMessages.FieldMarket, ChatMessages.Translate(_autoStopData.marketType, _selectedProfiles.FirstExchangeType, false), StepType.MARKET));

                text.Append(InputItem(ChatMessages.FieldQuote, _autoStopData.asset, StepType.QUOTE));
                text.Append(InputItem(ChatMessages.FieldKeyWordsAutoStop, _autoStopData.algorithmComment, StepType.KEY_WORDS));
                text.Append(InputItem(ChatMessages.FieldKeyWordsAutoStopUse, _autoStopData.notAlgorithmComment, StepType.KEY_WORDS_EXCEPT));
                text.Append(InputItem(ChatMessages.FieldMaxLoss, _autoStopData.minMargin, StepType.MAX_LOSS));
                text.Append(InputItem(ChatMessages.FieldPanicSell, _autoStopData.panicIfTriggered, StepType.IS_PANIC));
                text.AppendLine();

            }
            else if (_autostopType == CommandAutoStopAction.AutostopType.ON_REPORT)
            {
                text.Append(InputItem(ChatMessages.FieldTimeframe, _autoStopData.timeFrame, StepType.TIMEFRAME));
                var markets = new List<string>();
                // Report rules hold several market types. Each is translated once and reused,
                // joined with "|" in the edit header and with "," in the markets line.
                foreach (var map in _autoStopData.marketTypes) markets.Add(ChatMessages.Translate(map, _selectedProfiles.FirstExchangeType, false));
                if (_isEdit)
                {
                    text.Append(InputItem(ChatMessages.FieldAutostop, $"[{markets.Join("|")}] [{_autoStopData.minMargin}] [{ChatMessages.Translate(_autostopType)}] [{_autoStopData.id}]", StepType.ALGORITHMS));
                }
                text.Append(InputItem(ChatMessages.FieldMarkets, markets.Join(","), StepType.MARKETS));
                text.Append(InputItem(ChatMessages.FieldSymbols, _autoStopData.symbolFilter, StepType.SYMBOLS));
                text.Append(InputItem(ChatMessages.FieldSymbolsExcept, _autoStopData.notSymbolFilter, StepType.SYMBOLS_EXCEPT));
                text.Append(InputItem(ChatMessages.FieldOpenBy, _autoStopData.reportComment, StepType.OPEN_BY));
                text.Append(InputItem(ChatMessages.FieldOpenByExcept, _autoStopData.notReportComment, StepType.OPEN_BY_EXCEPT));
                text.Append(InputItem(ChatMessages.FieldKeyWordsAutoStop, _autoStopData.algorithmComment, StepType.KEY_WORDS));
                text.Append(InputItem(ChatMessages.FieldKeyWordsAutoStopUse, _autoStopData.notAlgorithmComment, StepType.KEY_WORDS_EXCEPT));
                text.Append(InputItem(ChatMessages.FieldMaxLoss, _autoStopData.minMargin, StepType.MAX_LOSS));
                text.AppendLine();
            }
            return text.ToString();
        }
        #endregion global
        #region Handlers
        /// <summary>
        /// The prompt depends only on the current step. CONFIRM and REPEAT are covered even though
        /// no constructor sequence lists them, and any unmatched step gets the bad-request message.
        /// </summary>
        public override MessageData Message()
        {
            string text = Text();
            MessageData message = _steps.CurrentStep.Value switch
            {
                StepType.PROFILE => ChatMessages.SelectProfile(ProfileManager),
                StepType.ALGORITHMS => ChatMessages.AlgorithmAutoStopNames(_selectedProfiles.FirstExchangeType, _autoStopDatas, autostopType: _autostopType),
                StepType.MARKET => ChatMessages.MessageMarketEdit(_selectedProfiles.FirstExchangeType),
                StepType.QUOTE => ChatMessages.MessageInputQuote,
                StepType.KEY_WORDS => ChatMessages.MessageKeyWords,
                StepType.KEY_WORDS_EXCEPT => ChatMessages.MessageKeyWordsNotUse,
                StepType.MAX_LOSS => ChatMessages.MessageMaxLoss,
                StepType.IS_PANIC => ChatMessages.MessagePanic,
                StepType.TIMEFRAME => ChatMessages.MessageTimeframe,
                StepType.MARKETS => ChatMessages.MessageMarkets(_selectedProfiles.FirstExchangeType),
                StepType.SYMBOLS => ChatMessages.MessageSymbols,
                StepType.SYMBOLS_EXCEPT => ChatMessages.MessageSymbolsExcept,
                StepType.OPEN_BY => ChatMessages.MessageOpenBy,
                StepType.OPEN_BY_EXCEPT => ChatMessages.MessageOpenByExcept,
                StepType.CONFIRM => ChatMessages.MessageConfirm,
                StepType.REPEAT => ChatMessages.MessageRepeatMessage,

                _ => ChatMessages.MessageBadRequest
            };
            // Puts the summary text and the step prompt into one message, so the user sees all the
            // values entered so far while answering.
            return ChatMessages.AddDescription(text, message);
        }
        /// <summary>
        /// Each arm is a deferred parser for one step that writes into _autoStopData and returns
        /// whether the input was accepted. The chosen function runs once at the end, and its result
        /// decides which message is returned.
        /// </summary>
        protected override MessageData HandleMessage(string text)
        {
            string? error = null;
            Func<bool> handled = _steps.CurrentStep.Value switch
            {
                StepType.PROFILE => new Func<bool>(() =>
                {
                    // Only a name that TrySelectProfile accepts moves on. The autostop list is
                    // then loaded under a progress bar, using the same text as the profile key.
                    if (_selectedProfiles.TrySelectProfile(text, ProfileManager.Profiles))
                    {
                        LoadInfo(Text(), (message, messageId) =>
                        {
                            using ProgressBar progressBar = new(message, messageId, _botController);
                            if (ProfileManager.TryGetServicesController(text, out ServicesController? servicesController) && servicesController.TryConnect())
                            {
                                // A null result from GetAutostopsData becomes an empty dictionary,
                                // so the ALGORITHMS step always has a non-null collection to
                                // search.
                                _autoStopDatas = new ConcurrentDictionary<CommandAutoStopAction.AutostopType, List<AutoStopAlgorithmData>>(servicesController.GetAutostopsData(_cancellation) ?? new Dictionary<CommandAutoStopAction.AutostopType, List<AutoStopAlgorithmData>>());
                            }
                            else
                            {
                                MessangerHandler.SendCallback(LastCallBackID, ChatMessages.ErrorFailedConnection);
                            }
                        });
                        // The step counts as handled even when the connection fails. The user is
                        // told through the callback, and _autoStopDatas keeps its previous
                        // contents.
                        return true;
                    }
                    return false;
                }),
                StepType.ALGORITHMS => new Func<bool>(() =>
                {
                    // The reply must be a numeric id. Only rules under the current autostop type
                    // are searched, and the first one whose id matches becomes the working record.
                    // For example, "17" matches only a rule with id 17 in this type's list.
                    if (!string.IsNullOrEmpty(text) && long.TryParse(text, out long result))
                    {
                        foreach (var datas in _autoStopDatas)
                        {
                            if (datas.Key != _autostopType) continue;
                            foreach (AutoStopAlgorithmData algorithmData in datas.Value)
                            {
                                if (algorithmData.id == result)
                                {
                                    _autoStopData = algorithmData;
                                    return true;
                                }
                            }
                        }
                    }
                    return false;
                }),
                StepType.MARKET => new Func<bool>(() =>
                {
                    return Validator.TryParse(text, out _autoStopData.marketType);
                }),
                StepType.QUOTE => new Func<bool>(() =>
                {
                    // The quote asset is stored upper-cased, so "usdt" becomes "USDT".
                    _autoStopData.asset = text.ToUpper();
                    return true;
                }),
                StepType.KEY_WORDS => new Func<bool>(() =>
                {
                    _autoStopData.algorithmComment = text;
                    return true;
                }),
                StepType.KEY_WORDS_EXCEPT => new Func<bool>(() =>
                {
                    return Validator.TryParse(text, out _autoStopData.notAlgorithmComment);
                }),
                StepType.MAX_LOSS => new Func<bool>(() =>
                {
                    if (double.TryParse(text, out var num))
                    {
                        // Max loss is always stored as zero or below: an input of 5 becomes -5,
                        // while -5 and 0 are kept as entered.
                        _autoStopData.minMargin = num > 0.0 ? -num : num;
                        return true;
                    }
                    return false;
                }),
                StepType.IS_PANIC => new Func<bool>(() =>
                {
                    return Validator.TryParse(text, out _autoStopData.panicIfTriggered);
                }),
                StepType.TIMEFRAME => new Func<bool>(() =>
                {
                    if (!string.IsNullOrEmpty(text))
                    {
                        if (Validator.TryParse(text, out AutoStopsTimeFrame result))
                        {
                            _autoStopData.timeFrame = result;
                            return true;
                        }
                    }
                    return false;
                }),
                StepType.MARKETS => new Func<bool>(() =>
                {
                    // Each comma-separated market toggles its membership: already present means
                    // removed, absent means added. Entries that fail to parse are ignored, yet any
                    // non-empty reply counts as handled.
                    if (!string.IsNullOrEmpty(text))
                    {
                        foreach (string ind in text.Split(','))
                        {
                            if (Validator.TryParse(ind, out MarketType type))
                            {
                                if (_autoStopData.marketTypes.Contains(type))
                                {
                                    _autoStopData.marketTypes.Remove(type);
                                }
                                else
                                {
                                    _autoStopData.marketTypes.Add(type);
                                }
                            }
                        }
                        return true;
                    }
                    return false;
                }),
                StepType.SYMBOLS => new Func<bool>(() =>
                {
                    // Symbols are upper-cased and then toggled against the current filter. For
                    // example, with filter "BTCUSDT,ETHUSDT", the reply "ethusdt,solusdt" removes
                    // ETHUSDT and adds SOLUSDT, giving "BTCUSDT,SOLUSDT".
                    text = text.ToUpperInvariant();
                    List<string> symbols = string.IsNullOrEmpty(_autoStopData.symbolFilter) ? new List<string>() : _autoStopData.symbolFilter.Split(",").ToList();
                    foreach (string symbol in text.Split(","))
                    {
                        if (symbols.Contains(symbol, StringComparer.InvariantCultureIgnoreCase))
                        {
                            symbols.Remove(symbol);
                        }
                        else
                        {
                            symbols.Add(symbol);
                        }
                    }
                    _autoStopData.symbolFilter = symbols.Join(",");
                    return true;
                }),
                StepType.OPEN_BY => new Func<bool>(() =>
                {
                    _autoStopData.reportComment = text;
                    return true;
                }),
                StepType.SYMBOLS_EXCEPT => new Func<bool>(() =>
                {
                    return Validator.TryParse(text, out _autoStopData.notSymbolFilter);
                }),
                StepType.OPEN_BY_EXCEPT => new Func<bool>(() =>
                {
                    return Validator.TryParse(text, out _autoStopData.notReportComment);
                }),
                _ => new Func<bool>(() =>
                {
                    error = ChatMessages.TextOutOfRequest;
                    return false;
                }),
            };
            // MARKETS and SYMBOLS redraw the same step after a successful reply so more entries
            // can be toggled; other accepted steps advance. A rejected reply returns Error(null).
            return handled() ? _steps.CurrentStep.Value is StepType.MARKETS or StepType.SYMBOLS ? Message() : NextMessage() : Error(null);
        }
        protected override MessageData NextMessage()
        {
            // For balance rules on spot or demo exchanges, the step after PROFILE (or after
            // ALGORITHMS in edit mode) jumps straight to QUOTE and skips MARKET.
            if ((_autostopType == CommandAutoStopAction.AutostopType.ON_BALANCE && _selectedProfiles.FirstExchangeType is ExchangeType.SPOT or ExchangeType.DEMO) &&
                (_isEdit && _steps.CurrentStep.Value == StepType.ALGORITHMS || !_isEdit && _steps.CurrentStep.Value == StepType.PROFILE))
            {
                _steps.Set(StepType.QUOTE);
                return Message();
            }

            // Leaving MARKETS is refused while no market is selected, so a report rule cannot move
            // on with an empty market list.
            if (_steps.CurrentStep.Value == StepType.MARKETS && _autoStopData.marketTypes.Count == 0) return Error(null);

            return base.NextMessage();
        }
        protected override MessageData BackMessage()
        {
            // This mirrors the forward skip in NextMessage: going back from QUOTE on a spot or
            // demo balance rule returns to ALGORITHMS when editing, otherwise to PROFILE.
            if ((_autostopType == CommandAutoStopAction.AutostopType.ON_BALANCE && _selectedProfiles.FirstExchangeType is ExchangeType.SPOT or ExchangeType.DEMO) &&
                _steps.CurrentStep.Value == StepType.QUOTE)
            {
                _steps.Set(_isEdit ? StepType.ALGORITHMS : StepType.PROFILE);
                return Message();
            }

            // Going back from KEY_WORDS while the market is futures jumps to MARKET. The check
            // looks only at marketType, not at the autostop type.
            if (_steps.CurrentStep.Value == StepType.KEY_WORDS && _autoStopData.marketType == MarketType.FUTURES)
            {
                _steps.Set(StepType.MARKET);
                return Message();
            }

            return base.BackMessage();
        }
        protected override MessageData ExecuteMessage()
        {
            // The checks below return to the first missing required value: a profile, then for
            // balance rules a known market and a non-empty asset, or for report rules at least one
            // market.
            if (_selectedProfiles.profiles.Count == 0)
            {
                _steps.Set(StepType.PROFILE);
                return Error(null);
            }

            if (_autostopType == CommandAutoStopAction.AutostopType.ON_BALANCE)
            {
                if (_autoStopData.marketType == MarketType.UNKNOWN)
                {
                    _steps.Set(StepType.MARKET);
                    return Error(null);
                }
                if (string.IsNullOrEmpty(_autoStopData.asset))
                {
                    _steps.Set(StepType.QUOTE);
                    return Error(null);
                }
            }
            else if (_autostopType == CommandAutoStopAction.AutostopType.ON_REPORT && _autoStopData.marketTypes.Count == 0)
            {
                _steps.Set(StepType.MARKETS);
                return Error(null);
            }
            if (!_isEdit)
            {
                // New rules get their id from the current UTC time. Edited rules keep the id of
                // the rule picked in the ALGORITHMS step.
                _autoStopData.id = TimeOffset.UtcNow;
            }

            // Balance rules on spot or demo exchanges are always submitted with the futures
            // market, because those exchanges never show the MARKET step.
            if (_autostopType == CommandAutoStopAction.AutostopType.ON_BALANCE && _autoStopData.marketType != MarketType.FUTURES && _selectedProfiles.FirstExchangeType is ExchangeType.SPOT or ExchangeType.DEMO) { _autoStopData.marketType = MarketType.FUTURES; }

            // The type and edit flag select the core command. The default arm covers ON_REPORT
            // edits and any other autostop type. The current Message() output is sent along with
            // the last message id and the selected profile names.
            RequestsManager.SendToCore(new KeyValuePair<CommandAutoStopAction.AutostopType, AutoStopAlgorithmData>(_autostopType, _autoStopData),
                _autostopType switch
                {
                    CommandAutoStopAction.AutostopType.ON_BALANCE when !_isEdit => CommandType.ADD_AUTOSTOP_ON_BALANCE,
                    CommandAutoStopAction.AutostopType.ON_REPORT when !_isEdit => CommandType.ADD_AUTOSTOP_ON_REPORT,
                    CommandAutoStopAction.AutostopType.ON_BALANCE when _isEdit => CommandType.ADD_AUTOSTOP_ON_BALANCE_EDIT,
                    _ => CommandType.ADD_AUTOSTOP_ON_REPORT_EDIT,
                }, Message(), LastMessageId, SelectedProfilesName, _cancellation);
            // Returns the same summary message, which reflects the values that were submitted.
            return Message();
        }
        #endregion Handlers
    }
}
