/*
 * Runs a chat dialog that collects profiles, a market, a leverage action, symbols and optionally a
 * new leverage, then sends one leverage-change request per symbol to the core. The constructor can
 * prefill the request and profiles and jump straight to the LEVERAGE step. NextMessage and
 * BackMessage skip LEVERAGE in both directions when the action is MODIFY_TO_MAX. ExecuteMessage
 * serializes the finished request once, and ListNetworData deserializes a copy for each symbol,
 * overriding only its asset.
 */
using TorviNex.Client;
using TorviNex.Commands.Managers;
using TorviNex.Commands.Messages;
using TorviNex.Types;
using TorviNex.Types.Enums;
using TorviNex.Utils;
using LandeRo;
using LandeRo.Network;
using LandeRo.Types;
using System.Text;

namespace TorviNex.Commands
{
    public sealed class CommandModifyLeverage : Command
    {
        /// <summary>
        /// Filled in step by step; asset holds all chosen symbols as one joined string.
        /// </summary>
        private readonly ModifyLeverageRequestData _request;
        /// <summary>
        /// Only affects display: when true, the symbol row shows TextAll instead of the full joined
        /// list.
        /// </summary>
        private bool _addedAllSymbols;

        public CommandModifyLeverage(Messangers.BotController manager, ModifyLeverageRequestData? leverageData = null, SelectedProfiles? selectedProfiles = null)
            : base(CommandType.MENU_MANAGEMENT, manager, true, 3)
        {
            _steps = new(Command.StepType.PROFILE,
                         Command.StepType.MARKET,
                         Command.StepType.ACTION,
                         Command.StepType.SYMBOL,
                         Command.StepType.LEVERAGE);
            // Without prefilled data the request defaults to futures and MODIFY_TO_MAX; supplied
            // data is used by reference as the request itself.
            _request = leverageData ?? new()
            {
                marketType = MarketType.FUTURES,
                actionType = ModifyLeverageRequestData.ActionType.MODIFY_TO_MAX
            };

            // Prefilling needs both arguments; the given profiles are taken over and the dialog
            // opens at LEVERAGE.
            if (leverageData != null && selectedProfiles != null)
            {
                _selectedProfiles.Rewrite(selectedProfiles);
                _steps.Set(Command.StepType.LEVERAGE);
                // A prefilled asset of "all", in any letter case, is expanded to every symbol the
                // first profile's exchange lists for the market.
                if (leverageData.asset.Equals("all", StringComparison.InvariantCultureIgnoreCase))
                {
                    _request.asset = ExchangeManager.GetExchange(_selectedProfiles.FirstExchangeType).GetSymbols(_request.marketType).Join();
                }
            }
        }

        private string Text()
        {
            StringBuilder text = new(ChatMessages.HeaderItem(ChatMessages.FieldModifyLeverage));

            text.Append(InputItem(ChatMessages.FieldProfile,    _selectedProfiles.ProfileNames, Command.StepType.PROFILE));
            text.Append(InputItem(ChatMessages.FieldMarket,     ChatMessages.Translate(_request.marketType, _selectedProfiles.FirstExchangeType, false), Command.StepType.MARKET));
            text.Append(InputItem(ChatMessages.FieldAction,     _request.actionType == ModifyLeverageRequestData.ActionType.MODIFY_TO_NEW ? ChatMessages.FieldNewLeverage : ChatMessages.FieldMaxLeverage, Command.StepType.ACTION));
            text.Append(InputItem(ChatMessages.FieldSymbol,     _addedAllSymbols ? ChatMessages.TextAll : _request.asset, Command.StepType.SYMBOL));
            // The leverage row is hidden for MODIFY_TO_MAX, matching the step skip in NextMessage
            // and BackMessage.
            if (_request.actionType != ModifyLeverageRequestData.ActionType.MODIFY_TO_MAX)
            {
                text.Append(InputItem(ChatMessages.FieldLeverage,   _request.newLeverage, Command.StepType.LEVERAGE));
            }
            text.Append('\n');

            return text.ToString();
        }

        public override MessageData Message()
        {
            string text = Text();

            return ChatMessages.AddDescription(text, _steps.CurrentStep.Value switch
            {
                Command.StepType.PROFILE    => ChatMessages.SelectProfiles(_selectedProfiles, ProfileManager),
                Command.StepType.MARKET     => ChatMessages.MessageMarketWithoutSPOT(_selectedProfiles.FirstExchangeType),
                Command.StepType.ACTION     => ChatMessages.MessageLeverageActionType,
                Command.StepType.SYMBOL     => ChatMessages.MessageSymbols,
                Command.StepType.LEVERAGE   => ChatMessages.MessageLeverage,
                Command.StepType.CONFIRM    => ChatMessages.MessageConfirm,
                Command.StepType.REPEAT     => ChatMessages.MessageRepeatMessage,
                _                           => ChatMessages.MessageBadRequest
            });
        }

        protected override MessageData HandleMessage(string text)
        {
            string? error = null;
            var _ = _steps.CurrentStep.Value switch
            {
                Command.StepType.PROFILE    => new Func<bool>(() =>
                {
                    // Symbols and markets are later looked up through FirstExchangeType, so input
                    // naming profiles on differing exchanges is rejected and their names are
                    // listed.
                    _selectedProfiles.AddList(text, ProfileManager.Profiles, out var exchangeFails, out var unknownProfiles, true);
                    if (exchangeFails != null && exchangeFails.Any())
                    {
                        error = ChatMessages.DifferenExchanges(string.Join(", ", exchangeFails.Select(x => x.Name)));
                        return false;
                    }

                    return true;
                }),
                Command.StepType.MARKET     => new Func<bool>(() => Utils.Validator.TryParse(text, out _request.marketType)),
                Command.StepType.ACTION     => new Func<bool>(() =>
                {
                    bool success = Utils.Validator.TryParse(text, out _request.actionType);
                    // Choosing MODIFY_TO_MAX clears the asset, so the SYMBOL step must supply
                    // symbols again before ExecuteMessage will send.
                    if (success && _request.actionType == ModifyLeverageRequestData.ActionType.MODIFY_TO_MAX)
                    {
                        _request.asset = null;
                    }
                    return success;
                }),
                Command.StepType.SYMBOL     => new Func<bool>(() =>
                {
                    // "all" takes every symbol of the first profile's exchange for the market.
                    // Otherwise only recognised symbols are kept, and any unrecognised one fails
                    // the step, though asset already holds the valid subset.
                    if (text.Equals("all", StringComparison.InvariantCultureIgnoreCase))
                    {
                        _addedAllSymbols = true;
                        _request.asset = ExchangeManager.GetExchange(_selectedProfiles.FirstExchangeType).GetSymbols(_request.marketType).Join();
                    }
                    else
                    {
                        _addedAllSymbols = false;
                        _request.asset = ExchangeManager.ValidSymbols(_selectedProfiles.FirstExchangeType, _request.marketType, text, out var incorect).Join();
                        if (incorect != null && incorect.Count > 0)
                        {
                            error = ChatMessages.IncorrectSymbols(string.Join(", ", incorect));
                            incorect = null;
                            return false;
                        }
                    }

                    return true;
                }),
                Command.StepType.LEVERAGE   => new Func<bool>(() => Utils.Validator.TryParse(text, out _request.newLeverage, true)),
                _ => () => { error = ChatMessages.TextOutOfRequest; return false; }
            };

            // On success the dialog advances, unless the current step's key equals _firstStep, in
            // which case the same prompt is re-rendered. On failure, Error gets the step's
            // message, or null.
            return _() ? (_steps.CurrentStep.Key != _firstStep ? NextMessage() : Message()) : Error(error);
        }

        protected override MessageData ExecuteMessage()
        {
            // Missing profiles or missing symbols send the dialog back to the step that supplies
            // them.
            if (_selectedProfiles.profiles.IsNullOrEmpty())
            {
                _steps.Set(Command.StepType.PROFILE);
                return Error();
            }

            if (string.IsNullOrEmpty(_request.asset))
            {
                _steps.Set(Command.StepType.SYMBOL);
                return Error();
            }

            // Sends one request per symbol to the core as MODIFY_LEVERAGE and returns the current
            // message.
            RequestsManager.SendToCore(ListNetworData(_request.Serialize(), _request.asset), CommandType.MODIFY_LEVERAGE, Message(), LastMessageId, SelectedProfilesName, _cancellation);

            return Message();
        }

        protected override MessageData BackMessage()
        {
            // Going back from CONFIRM under MODIFY_TO_MAX lands on SYMBOL, skipping LEVERAGE.
            // Otherwise the step list moves back by one and that step is set again.
            var stepType = _steps.CurrentStep.Value == Command.StepType.CONFIRM && _request.actionType == ModifyLeverageRequestData.ActionType.MODIFY_TO_MAX
                           ? Command.StepType.SYMBOL : (_steps -= 1).CurrentStep.Value;
            _steps.Set(stepType);
            return Message();
        }

        protected override MessageData NextMessage()
        {
            // Mirror of BackMessage: under MODIFY_TO_MAX, the step after SYMBOL is CONFIRM.
            var stepType = _steps.CurrentStep.Value == Command.StepType.SYMBOL && _request.actionType == ModifyLeverageRequestData.ActionType.MODIFY_TO_MAX
                           ? Command.StepType.CONFIRM : (_steps += 1).CurrentStep.Value;
            _steps.Set(stepType);
            return Message();
        }

        /// <summary>
        /// Splits on commas and spaces, dropping empty pieces, and gives each symbol its own copy
        /// by deserializing the same bytes. For example, "BTCUSDT, ethusdt" yields keys BTCUSDT and
        /// ethusdt with assets btcusdt and ethusdt; an exactly repeated symbol keeps only its first
        /// entry.
        /// </summary>
        private static Dictionary<string, NetworkData> ListNetworData(byte[] data, string items)
        {
            Dictionary<string, NetworkData> keyValues = new();

            foreach (var item in items.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var order = new ModifyLeverageRequestData();
                order.Deserialize(data);
                order.asset = item.ToLower();
                keyValues.TryAdd(item, order);
            }

            return keyValues;
        }
    }
}
