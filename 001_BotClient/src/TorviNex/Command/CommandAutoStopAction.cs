/*
 * Runs a two-step chat dialog that starts, stops or removes autostop entries on one profile. The
 * user picks a profile, which loads that profile's autostop entries from its services client, then
 * toggles entries by id or with "all" until execution. Loaded entries live in
 * _autoStopAlgorithmDatas, grouped by autostop type. The picked subset is kept in
 * _selectedAutoStopAlgorithmDatas, keyed by type and then by id; Text renders that subset and
 * Message pairs it with the prompt for the current step. ExecuteMessage applies the action to the
 * picked entries, then sends the whole loaded collection to the core.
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
using LandeRo.Network;
using LandeRo.Utils;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TorviNex.Commands
{
    public sealed class CommandAutoStopAction : Command
    {
        /// <summary>
        /// Decides how an entry is shown in the summary: ON_BALANCE entries show one market type
        /// and an asset, while any other type shows a list of market types.
        /// </summary>
        public enum AutostopType
        {
            ON_BALANCE,
            ON_REPORT
        }
        /// <summary>
        /// Fixed for each instance. It decides which entries may be picked (any for REMOVE, only
        /// stopped ones for START, only running ones for STOP) and what ExecuteMessage does to
        /// them.
        /// </summary>
        public enum ActionType
        {
            START,
            STOP,
            REMOVE
        }

        private readonly ActionType _actionType;
        /// <summary>
        /// Holds everything loaded for the selected profile. It is replaced, not merged, on each
        /// load, and it starts empty, so the ALGORITHMS step has nothing to pick until a load has
        /// finished.
        /// </summary>
        private ConcurrentDictionary<AutostopType, List<AutoStopAlgorithmData>> _autoStopAlgorithmDatas = new();
        /// <summary>
        /// Holds the picked entries, one inner map per autostop type keyed by entry id, so picking
        /// the same id twice toggles it instead of duplicating it. Inner maps are created lazily
        /// and stay in place after they become empty.
        /// </summary>
        private readonly ConcurrentDictionary<AutostopType, ConcurrentDictionary<long, AutoStopAlgorithmData>> _selectedAutoStopAlgorithmDatas = new();

        public CommandAutoStopAction(BotController manager, ActionType actionType)
            : base(CommandType.MENU_AUTO_STOPS, manager)
        {
            _actionType = actionType;

            _steps = new Step(new Command.StepType[]
            {
                StepType.PROFILE,
                StepType.ALGORITHMS,
            });
            // Starts with no profile selected; ExecuteMessage sends the dialog back to the PROFILE
            // step while this stays empty.
            _selectedProfiles.profiles.Clear();
        }

        private string Text()
        {
            string startText;
            // STOP and any unlisted value share the stop header. The order of the cases does not
            // matter because each one ends in break.
            switch (_actionType)
            {
                case ActionType.START:
                    startText = ChatMessages.FieldStartAutostop;
                    break;
                case ActionType.STOP:
                default:
                    startText = ChatMessages.FieldStopAutostop;
                    break;
                case ActionType.REMOVE:
                    startText = ChatMessages.FieldRemoveAutostop;
                    break;
            }
            StringBuilder newBuilder = new(ChatMessages.HeaderItem(startText));
            newBuilder.Append(InputItem(ChatMessages.FieldProfile, _selectedProfiles.ProfileNames, StepType.PROFILE));
            List<string> items = new();
            // Each picked entry becomes one bracketed line. For example, an ON_BALANCE entry with
            // asset "btc", minMargin 0.5 and id 7 renders as its translated market, BTC, [0.5],
            // the translated type and [7]. The lines are joined with a comma and a newline.
            foreach ((var key, var alrotihmDatas) in _selectedAutoStopAlgorithmDatas)
            {
                foreach (var item in alrotihmDatas.Values)
                {
                    if (key == AutostopType.ON_BALANCE)
                    {
                        items.Add($"[{ChatMessages.Translate(item.marketType, _selectedProfiles.FirstExchangeType, false)}] {item.asset.ToUpper()} [{item.minMargin}] [{ChatMessages.Translate(key)}] [{item.id}]");
                    }
                    else
                    {
                        List<string> marketNames = new();
                        foreach (var vall in item.marketTypes)
                        {
                            marketNames.Add(ChatMessages.Translate(vall, _selectedProfiles.FirstExchangeType, false));
                        }
                        items.Add($"[{marketNames.Join("|")}] [{item.minMargin}] [{ChatMessages.Translate(key)}] [{item.id}]");
                    }
                }
            }
            newBuilder.Append(InputItem(ChatMessages.FieldAutostop, items.Join(",\n"), StepType.ALGORITHMS));
            newBuilder.AppendLine();
            return newBuilder.ToString();
        }

        public override MessageData Message()
        {
            var text = Text();
            // The ALGORITHMS prompt receives both the loaded and the picked collections plus the
            // action, so it can show what is available and what is already chosen.
            MessageData description = _steps.CurrentStep.Value switch
            {
                StepType.PROFILE => ChatMessages.SelectProfile(ProfileManager),
                StepType.ALGORITHMS => ChatMessages.AlgorithmAutoStopNames(_selectedProfiles.FirstExchangeType, _autoStopAlgorithmDatas, _selectedAutoStopAlgorithmDatas, _actionType),
                StepType.CONFIRM => ChatMessages.MessageConfirm,
                StepType.REPEAT => ChatMessages.MessageRepeatMessage,
                _ => ChatMessages.MessageBadRequest,
            };
            return ChatMessages.AddDescription(text, description);
        }

        protected override MessageData HandleMessage(string text)
        {
            string error = null;
            // Each step maps to a closure that reads the reply text and returns whether the reply
            // was accepted.
            Func<bool> result = _steps.CurrentStep.Value switch
            {
                StepType.PROFILE => () =>
                {
                    // The profile is accepted as soon as it matches. Loading happens inside
                    // LoadInfo's callback, and this step returns true whether or not the
                    // connection then succeeds; a failure is reported only through a callback
                    // message.
                    if (_selectedProfiles.TrySelectProfile(text, ProfileManager.Profiles))
                    {
                        LoadInfo(Text(), (message, messageId) =>
                        {
                            using ProgressBar _ = new(message, messageId, _botController);
                            // The client is looked up by the raw reply text, so the text that
                            // selected the profile must also name a services controller.
                            if (ProfileManager.TryGetServicesController(text, out var client) && client.TryConnect())
                            {
                                // A null result from the client becomes an empty dictionary, so
                                // later lookups never meet null.
                                _autoStopAlgorithmDatas = new(client.GetAutostopsData(_cancellation) ??
                                new Dictionary<AutostopType, List<AutoStopAlgorithmData>>());
                                // The old selection is kept when the fresh load is empty and
                                // discarded otherwise, because its entries came from the previous
                                // load.
                                if (_autoStopAlgorithmDatas.Count != 0)
                                {
                                    _selectedAutoStopAlgorithmDatas.Clear();
                                }
                            }
                            else
                            {
                                MessangerHandler.SendCallback(LastCallBackID, ChatMessages.ErrorFailedConnection);
                            }
                        });
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                },
                StepType.ALGORITHMS => () =>
                {
                    // "all" is matched case-insensitively and works as a toggle: it either clears
                    // the selection or fills it with every eligible entry.
                    if (string.Equals(text, "all", System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Both counts are numbers of autostop types, not of entries. This branch
                        // is therefore taken once the selection holds an inner map for every
                        // loaded type, whatever those maps contain.
                        if (_autoStopAlgorithmDatas.Count == _selectedAutoStopAlgorithmDatas.Count)
                        {
                            _selectedAutoStopAlgorithmDatas.Clear();
                        }
                        else
                        {
                            foreach ((var key, var alrotihmDatas) in _autoStopAlgorithmDatas)
                            {
                                foreach (var data in alrotihmDatas)
                                {
                                    // Uses the same eligibility rule as the single-id branch.
                                    // TryAdd leaves already picked entries in place, so repeating
                                    // "all" on a partial selection only adds the missing ones.
                                    if (_actionType == ActionType.REMOVE ||
                                    (_actionType == ActionType.START && !data.isRunning) ||
                                    (_actionType == ActionType.STOP && data.isRunning))
                                    {
                                        if (_selectedAutoStopAlgorithmDatas.TryGetValue(key, out var datasIds))
                                        {
                                            datasIds.TryAdd(data.id, data);
                                        }
                                        else
                                        {
                                            _selectedAutoStopAlgorithmDatas.TryAdd(key, new()
                                            {
                                                [data.id] = data
                                            });
                                        }
                                    }
                                }
                            }
                        }
                        return true;
                    }
                    else if (long.TryParse(text, out var id))
                    {
                        // A numeric reply is taken as an entry id. The search stops at the first
                        // entry with that id that passes the eligibility rule, so an id that
                        // exists but is not eligible (for example a running entry under START)
                        // falls through to false.
                        foreach ((var key, var alrotihmDatas) in _autoStopAlgorithmDatas)
                        {
                            foreach (var data in alrotihmDatas)
                            {
                                if (data.id == id)
                                {
                                    if (_actionType == ActionType.REMOVE ||
                                    (_actionType == ActionType.START && !data.isRunning) ||
                                    (_actionType == ActionType.STOP && data.isRunning))
                                    {
                                        if (_selectedAutoStopAlgorithmDatas.TryGetValue(key, out var datasIds))
                                        {
                                            // Toggles the id: one that is already picked is
                                            // removed, otherwise it is added.
                                            if (!datasIds.TryRemove(data.id, out var _))
                                            {
                                                datasIds.TryAdd(data.id, data);
                                            }
                                        }
                                        else
                                        {
                                            _selectedAutoStopAlgorithmDatas.TryAdd(key, new()
                                            {
                                                [data.id] = data
                                            });
                                        }
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                    // Reached for non-numeric text and for ids that are not found or not eligible.
                    return false;
                },
                _ => () =>
                {
                    error = ChatMessages.TextOutOfRequest;
                    return false;
                }
            };
            if (result.Invoke())
            {
                // On success the ALGORITHMS step redraws itself, so several ids can be toggled one
                // reply at a time; the PROFILE step advances instead.
                return _steps.CurrentStep.Value == StepType.ALGORITHMS ? Message() : NextMessage();
            }
            return Error(null);
        }

        protected override MessageData NextMessage()
        {
            // Leaving the ALGORITHMS step needs at least one picked entry; with none, the reply is
            // answered with Error instead of advancing.
            if (_steps.CurrentStep.Value == StepType.ALGORITHMS && _selectedAutoStopAlgorithmDatas.IsEmpty)
            {
                return Error(null);
            }
            return base.NextMessage();
        }

        protected override MessageData ExecuteMessage()
        {
            // Each guard moves the dialog back to the step that supplies the missing input before
            // reporting the error.
            if (_selectedProfiles.profiles.Count == 0)
            {
                _steps.Set(StepType.PROFILE);
                return Error(null);
            }
            if (_selectedAutoStopAlgorithmDatas.IsEmpty)
            {
                _steps.Set(StepType.ALGORITHMS);
                return Error(null);
            }
            if (_actionType == ActionType.REMOVE)
            {
                // Removal deletes each picked entry from the selection and, only if that delete
                // succeeds, from the loaded list of the same type. Enumerating a
                // ConcurrentDictionary while removing from it does not throw.
                foreach ((var key, var algorithmDatas) in _selectedAutoStopAlgorithmDatas)
                {
                    foreach ((var id, var datas) in algorithmDatas)
                    {
                        if (_selectedAutoStopAlgorithmDatas.TryGetValue(key, out var datasIds) && _autoStopAlgorithmDatas.TryGetValue(key, out var datas2) && datasIds.TryRemove(id, out var _))
                        {
                            datas2.Remove(datas);
                        }
                    }
                }
            }
            else
            {
                // START marks the picked entries as running and STOP marks them as not running;
                // only the flag changes here.
                bool isRunning = _actionType == ActionType.START;
                foreach (var datasIds in _selectedAutoStopAlgorithmDatas.Values)
                {
                    foreach ((_, var x) in datasIds)
                    {
                        x.isRunning = isRunning;
                    }
                }
            }
            // The whole loaded collection goes to the core under START_AUTOSTOP for all three
            // actions. After REMOVE, the sent lists simply no longer contain the removed entries.
            RequestsManager.SendToCore(_autoStopAlgorithmDatas, CommandType.START_AUTOSTOP, Message(), LastMessageId, SelectedProfilesName, _cancellation);
            return Message();
        }
    }
}
