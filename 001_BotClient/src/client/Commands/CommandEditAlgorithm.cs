/*
 * Runs a chat dialog that edits a saved trading algorithm and sends the result to the core. The
 * user picks a profile, and that profile's algorithms are fetched. One algorithm is chosen by id
 * and wrapped in a parameters object for its group, and its parameters are then edited one at a
 * time. Message draws the prompt for the current step under the summary from Text, and
 * HandleMessage applies the user's reply for that step. The NextMessage and BackMessage overrides
 * loop between the parameter menu and value entry instead of walking the step list straight
 * through. _changeParameterName is the shared state that decides whether the menu shows groups,
 * one group's parameters or a value prompt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TorviNex.Client;
using TorviNex.Commands.AlgorithmCommands;
using TorviNex.Commands.Messages;
using TorviNex.Messangers;
using TorviNex.Types;
using TorviNex.Types.Enums;
using TorviNex.Utils;
using LandeRo.Network;
using LandeRo.Types;
using Telegram.Bot.Types.Enums;
using static TorviNex.Commands.Messages.ChatMessages;

namespace TorviNex.Commands
{
    public sealed class CommandEditAlgorithm : Command
    {
        /// <summary>
        /// Algorithms fetched for the selected profile. It starts empty, and a null fetch result is
        /// replaced by an empty list, so the algorithm step always has a list to show.
        /// </summary>
        private List<AlgorithmData> _algorithmsData = new();
        /// <summary>
        /// Editable wrapper around the chosen algorithm. While it is null, the parameter step and
        /// ExecuteMessage answer with a bad request.
        /// </summary>
        private BaseAlgorithmParameters _selectedAlgorithm;
        /// <summary>
        /// Values supplied by the caller and written into the algorithm once the user picks it. It
        /// stays null when the dialog starts from the beginning.
        /// </summary>
        private Dictionary<string, string> _newParameters;
        /// <summary>
        /// Empty means the group menu is showing. A group name means that group's parameter list is
        /// showing. Any other value is the parameter key waiting for a new value.
        /// </summary>
        private string _changeParameterName = string.Empty;

        public CommandEditAlgorithm(BotController manager) : base(CommandType.EDIT_ALGORITHMS_PARAMETERS, manager)
        {
            // CONFIRM is not in this list; NextMessage jumps to it when the parameter menu is
            // answered with an empty choice.
            _steps = new(
                Command.StepType.PROFILE,
                Command.StepType.ALGORITHM,
                Command.StepType.ALGORITHM_PARAMETERS,
                Command.StepType.SET_VALUE);
        }

        /// <summary>
        /// Starts at confirmation with an algorithm that is already built, so ExecuteMessage can
        /// save it without any dialog.
        /// </summary>
        public CommandEditAlgorithm(BotController manager, BaseAlgorithmParameters selectedAlgorithm, SelectedProfiles selectedProfiles) : this(manager)
        {
            _selectedProfiles.Rewrite(selectedProfiles);
            _selectedAlgorithm = selectedAlgorithm;
            _steps.Set(StepType.CONFIRM);
        }

        /// <summary>
        /// Skips profile selection because the algorithm list is supplied. Once the user picks an
        /// algorithm, ApplyNewParameters writes these values into it and moves to the parameter
        /// menu.
        /// </summary>
        public CommandEditAlgorithm(BotController manager, Dictionary<string, string> newParameters, List<AlgorithmData> algorithmsData, SelectedProfiles selectedProfiles) : this(manager)
        {
            _newParameters = newParameters;
            _selectedProfiles.Rewrite(selectedProfiles);
            _algorithmsData = algorithmsData;
            _steps.Set(StepType.ALGORITHM);
        }

        public override MessageData Message()
        {
            var text = Text();
            MessageData message;

            switch (_steps.CurrentStep.Value)
            {
                case StepType.PROFILE:
                    message = ChatMessages.SelectProfile(ProfileManager);
                    break;
                case StepType.ALGORITHM:
                    message = ChatMessages.AlgorithmNames(_algorithmsData);
                    break;
                case StepType.ALGORITHM_PARAMETERS:
                    message = SelectParameterMessage();
                    break;
                case StepType.SET_VALUE:
                    message = SetParameterMessage();
                    break;
                case StepType.CONFIRM:
                    message = ChatMessages.MessageConfirm;
                    break;
				case StepType.REPEAT:
                    message = ChatMessages.MessageRepeatMessage;
					break;
                default:
                    message = ChatMessages.MessageBadRequest;
                    break;
            }

            return ChatMessages.AddDescription(text, message);
        }

        private MessageData SelectParameterMessage()
        {
            if (_selectedAlgorithm == null)
            {
                return ChatMessages.MessageBadRequest;
            }
            else if (string.IsNullOrEmpty(_changeParameterName))
            {
                // No group has been chosen yet, so the group buttons for this algorithm are shown.
                return ChatMessages.AlgorithmParameters(AdvancedButtons.AlgorithmMenuParameters(_selectedAlgorithm.ParametersGroupList), true);
            }

            if (Validator.TryParse<GroupParametersType>(_changeParameterName, out var parameter))
            {
                // The Main group has no submenu. It maps straight to the naming rule parameter,
                // and NextMessage then continues as it does for any chosen parameter.
                if (parameter == GroupParametersType.Main)
                {
                    _changeParameterName = "namingRule";
                    return NextMessage();
                }

                // Lists the parameters of the chosen group, built from the algorithm's current
                // item data.
                return ChatMessages.AlgorithmParameters(
                    AdvancedButtons.AlgorithmParameters(parameter, _selectedAlgorithm.GetAlgorithmItemData()),
                    false
                    );
            }
            return ChatMessages.MessageBadRequest;
        }

        /// <summary>
        /// Maps the chosen parameter key to its input prompt. SetParameter passes the same key to
        /// SetValue, so a key with no case here shows a bad request instead of a prompt.
        /// </summary>
        private MessageData SetParameterMessage()
        {
            switch (_changeParameterName)
            {
                case "namingRule": return ChatMessages.MessageAlgorithmName;
                case "marketType": return ChatMessages.MessageMarket(_selectedProfiles.FirstExchangeType);
                case "symbol": return ChatMessages.MessageSymbol;
                case "quoteAssets": return ChatMessages.MessageAlgorithmQuoteAssets;
                case "whiteList": return ChatMessages.MessageAlgorithmInputWhiteList;
                case "blackList": return ChatMessages.MessageAlgorithmInputBlackList;

                case "isEmulated": return ChatMessages.MessageAlgorithmEmulationMode;
                case "orderIsIceberg": return ChatMessages.MessageAlgorithmOrderIsIceberg;
                case "side": return ChatMessages.MessageSide;
                case "orderSizeUSDT": return ChatMessages.MessageAlgorithmInputOrderSize;
                case "orderSizeMinUSDT": return ChatMessages.MessageAlgorithmUseMinOrderSize;

                case "takeProfitIsOn": return ChatMessages.MessageAlgorithmTpIsOn;
                case "takeProfitPercentage": return ChatMessages.MessageAlgorithmTpPercentage;
                case "stopLossIsOn": return ChatMessages.MessageAlgorithmSlIsOn;
                case "stopLossPercentage": return ChatMessages.MessageAlgorithmSlPercentage;
                case "stopLossTrailingIsOn": return ChatMessages.MessageAlgorithmTsIsOn;
                case "stopLossTrailingSpread": return ChatMessages.MessageAlgorithmTsPercentage;

                case "distance": return ChatMessages.MessagAlgorithmShotDistance;
                case "buffer": return ChatMessages.MessageAlgorithmShotBuffer;
                case "followPriceDelay": return ChatMessages.MessageAlgorithmShotFollowPriceDelay;
                case "useTickerSource": return ChatMessages.MessageAlgorithmShotSourceType;

                case "longPeriod": return ChatMessages.MessageAlgorithmAverageLongPeriod;
                case "shortPeriod": return ChatMessages.MessageAlgorithmAverageShortPeriod;
                case "priceDistance": return ChatMessages.MessagAlgorithmAverageOrderPriceDistance;
                case "triggerDistance": return ChatMessages.MessageAlgorithmAverageTriggerDistance;
                
                case "quoteAssetVolumeLevel": return ChatMessages.MessageAlgorithmDepthShotQuoteAssetVolumeLevel;
                case "minDistance": return ChatMessages.MessageAlgorithmDepthShotMinDistance;
                case "maxDistance": return ChatMessages.MessageAlgorithmDepthShotMaxDistance;
                case "volumeBuffer": return ChatMessages.MessageAlgorithmDepthShotVolumeBuffer;

                case "channelList": return ChatMessages.MessageAlgorithmSignalChannelList;

                case "avgTimeframe": return ChatMessages.MessageAlgorithmMarketWatcherAvgTimeFrame;
                case "bidDelta": return ChatMessages.MessageAlgorithmMarketWathcerBidDelta;
                case "askDelta": return ChatMessages.MessageAlgorithmMarketWathcerAskDelta;
                case "signalFrequency": return ChatMessages.MessageAlgorithmMarketWathcerSignalFrequency;

                default: return ChatMessages.MessageBadRequest;
            }
        }

        /// <summary>
        /// Summary shown above every prompt: the selected profiles and, once an algorithm is
        /// chosen, that algorithm's own text.
        /// </summary>
        string Text()
        {
            var text = new StringBuilder(HeaderItem(ChatMessages.FieldEditAlgorithm));

            text.AppendLine(this.InputItem(FieldProfile, _selectedProfiles.ProfileNames, StepType.PROFILE));
            if(_selectedAlgorithm == null)
            {
                return text.ToString();
            }
            text.Append(_selectedAlgorithm.Text());
            text.Append('\n');
            return text.ToString();
        }
        
        /// <summary>
        /// At the parameter step the reply is only stored as the chosen name. NextMessage then
        /// decides from it whether to show a group, go to confirmation or ask for a value.
        /// </summary>
        protected override MessageData HandleMessage(string text)
        {
            var error = string.Empty;
            var func = _steps.CurrentStep.Value switch
            {
                StepType.PROFILE => () => LoadAlgorithmInfo(text),
                StepType.ALGORITHM => () => SetAlgorithm(text),
                StepType.ALGORITHM_PARAMETERS => () =>
                {
                    _changeParameterName = text;
                    return true;
                },
                StepType.SET_VALUE => () => SetParameter(text),
                _ => (Func<bool>)(() => false),
            };

            if (!func.Invoke())
            {
                return Error(error);
            }

            return NextMessage();
        }

        /// <summary>
        /// Selects the profile by name, then fetches its algorithms under a progress bar inside the
        /// callback passed to LoadInfo.
        /// </summary>
        private bool LoadAlgorithmInfo(string profileName)
        {
            if (_selectedProfiles.TrySelectProfile(profileName, ProfileManager.Profiles))
            {
                LoadInfo(Text(), (message, messageId) =>
                {
                    using (new ProgressBar(message, messageId, _botController))
                    {
                        if (ProfileManager.TryGetServicesController(profileName, out var servicesController))
                        {
                            _algorithmsData = servicesController.GetAlgorithmsData(_cancellation) ?? new List<AlgorithmData>();
                        }
                        else
                        {
                            // When the profile has no services controller, the user gets a
                            // failed-connection callback and _algorithmsData keeps its previous
                            // contents.
                            MessangerHandler.SendCallback(LastCallBackID, ChatMessages.ErrorFailedConnection);
                        }
                    }
                });
                return true;
            }
            return true;
        }

        /// <summary>
        /// Parses the reply as an id and wraps the first algorithm with that id in the class for
        /// its group. For example, "42" matching an item of group AVERAGES yields an
        /// AverageAlgorithmParameters. It returns false for a non-numeric reply, an unknown id or
        /// an unhandled group.
        /// </summary>
        private bool SetAlgorithm(string text)
        {
            if (_algorithmsData is null)
            {
                return false;
            }

            if (Validator.TryParse<long>(text, out var algorithmID))
            {
                foreach (var values in _algorithmsData)
                {
                    if (values.id == algorithmID)
                    {
                        var exchangeType = _selectedProfiles.FirstExchangeType;
                        _selectedAlgorithm = values.groupType switch
                        {
                            AlgorithmGroupType.SHOT => new ShotAlgorithmParameters(exchangeType, values),
                            AlgorithmGroupType.AVERAGES => new AverageAlgorithmParameters(exchangeType, values),
                            AlgorithmGroupType.DEPTH_SHOT => new DepthShotAlgorithmParameters(exchangeType, values),
                            AlgorithmGroupType.SIGNALS => new SignalAlgorithmParameters(exchangeType, values),
                            AlgorithmGroupType.MARKET_WATCHER => new MarketWatcherAlgorithmParameters(exchangeType, values),
                            AlgorithmGroupType.MARKET_SAVER => new MarketSaverAlgorithmParameters(exchangeType, values),
                            _ => null,
                        };
                        // Runs before the null check because ApplyNewParameters itself returns
                        // early when no algorithm was built.
                        ApplyNewParameters();
                        return _selectedAlgorithm != null;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Writes the caller-supplied values into the chosen algorithm in dictionary order without
        /// checking SetValue's result. It then moves the dialog to the parameter menu.
        /// </summary>
        private void ApplyNewParameters()
        {
            if(_selectedAlgorithm is null || _newParameters is null)
            {
                return;
            }

            foreach (var newParameter in _newParameters)
            {
                _selectedAlgorithm.SetValue(newParameter.Key, newParameter.Value);
            }
            _steps.Set(StepType.ALGORITHM_PARAMETERS);
        }

        /// <summary>
        /// Applies the reply to the chosen parameter. On success the item data refreshes its info
        /// so the summary shows the new value.
        /// </summary>
        private bool SetParameter(string text)
        {
            if (_selectedAlgorithm == null)
            {
                return false;
            }

            if(_selectedAlgorithm.SetValue(_changeParameterName, text))
            {
                _selectedAlgorithm.GetAlgorithmItemData().UpdateAlgorithmInfo();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sends the edited algorithm to the core. A running algorithm is first sent with STOP and
        /// then, as the same data object, with SAVE_START so it restarts with the new settings. A
        /// stopped algorithm gets a single SAVE request.
        /// </summary>
        protected override MessageData ExecuteMessage()
        {
            if (_selectedAlgorithm == null)
            {
                return ChatMessages.MessageBadRequest;
            }
            // Clearing the name makes a redrawn parameter step show the group menu again.
            _changeParameterName = string.Empty;
            var data = _selectedAlgorithm.GetAlgorithmItemData().GetAndUpdatedData();
            var actionType = AlgorithmData.ActionType.SAVE;

            if (data.isRunning)
            {
                actionType = AlgorithmData.ActionType.SAVE_START;
                data.actionType = AlgorithmData.ActionType.STOP;
                // The STOP request has to go out before actionType is overwritten on the same data
                // object for the second request.
                RequestsManager.SendToCore(data, CommandType.EDIT_ALGORITHMS_PARAMETERS, Message(), LastMessageId, SelectedProfilesName, _cancellation);
            }

            data.actionType = actionType;
            RequestsManager.SendToCore(data, CommandType.EDIT_ALGORITHMS_PARAMETERS, Message(), LastMessageId, SelectedProfilesName, _cancellation);

            return Message();
        }

        /// <summary>
        /// After a value is set, the dialog steps back one to the parameter menu with the name
        /// cleared, so editing loops. In the menu, a group choice redraws the same step as that
        /// group's list, and an empty choice goes to confirmation. Anything else follows the base
        /// step order.
        /// </summary>
        protected override MessageData NextMessage()
        {
            if (_currentStepType == StepType.SET_VALUE)
            {
                _steps -= 1;
                _changeParameterName = string.Empty;
                return Message();
            }
            else if (_currentStepType == StepType.ALGORITHM_PARAMETERS && Validator.TryParse<GroupParametersType>(_changeParameterName, out var parameter))
            {
                return Message();
            }
            else if (_currentStepType == StepType.ALGORITHM_PARAMETERS && string.IsNullOrEmpty(_changeParameterName))
            {
                _steps.Set(StepType.CONFIRM);
                return Message();
            } 
            return base.NextMessage();
        }

        /// <summary>
        /// Back from a group other than Main returns to the group menu within the same step. Back
        /// from the menu itself drops the algorithm so it is chosen again, and back from value
        /// entry forgets the parameter.
        /// </summary>
        protected override MessageData BackMessage()
        {
            if (_currentStepType == StepType.ALGORITHM_PARAMETERS && Validator.TryParse<GroupParametersType>(_changeParameterName, out var parameter) && parameter != GroupParametersType.Main)
            {
                _changeParameterName = string.Empty;
                return Message();
            }
            else if (_currentStepType == StepType.ALGORITHM_PARAMETERS)
            {
                _selectedAlgorithm = null;
            }
            else if (_currentStepType == StepType.SET_VALUE)
            {
                _changeParameterName = string.Empty;
            }
            return base.BackMessage();
        }
        /// <summary>
        /// Drops the chosen algorithm so the repeated dialog selects one anew.
        /// </summary>
        protected override MessageData RepeatMessage()
        {
            _selectedAlgorithm = null;
            return base.RepeatMessage();
        }
    }
}
