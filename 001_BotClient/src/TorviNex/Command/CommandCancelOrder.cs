/*
 * Runs a chat dialog that cancels open orders on one or more profiles. It asks for the profiles,
 * the market, whether to cancel everything and, if not, which symbols, then asks for confirmation.
 * All answers are written into the single _request object; Text summarises it, and ExecuteMessage
 * turns it into one network payload per symbol, or a single payload when everything is cancelled.
 * NextMessage and BackMessage skip the SYMBOL step whenever cancelAll is true. A caller that
 * already has request data and profiles can open the dialog directly at CONFIRM.
 */
using TorviNex.Commands.Managers;
using TorviNex.Commands.Messages;
using TorviNex.Messangers;
using TorviNex.Types;
using TorviNex.Types.Enums;
using TorviNex.Utils;
using LandeRo;
using LandeRo.Network;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TorviNex.Commands
{
    public sealed class CommandCancelOrder : Command
    {
        /// <summary>
        /// Holds either the caller's object or a fresh request that defaults to the spot market
        /// with cancel-all on. In the first case, every answer below edits the caller's instance.
        /// </summary>
        private readonly OrderListCancelRequestData _request;
        /// <summary>
        /// Set only when the reply was "all", so the summary shows the short "all" label instead of
        /// the expanded symbol list.
        /// </summary>
        private bool _addedAllSymbols = false;

        public CommandCancelOrder(BotController manager, OrderListCancelRequestData cancelData = null, SelectedProfiles selectedProfiles = null)
            : base(CommandType.MENU_ORDER, manager, true)
        {
            _steps = new Step(new Command.StepType[]
            {
                StepType.PROFILE,
                StepType.MARKET,
                StepType.CANCEL_ALL,
                StepType.SYMBOL,
                StepType.CONFIRM,
                StepType.REPEAT,
            });
            _request = cancelData ?? new()
            {
                marketType = LandeRo.Types.MarketType.SPOT,
                cancelAll = true,
                orderListData = new(LandeRo.Types.MarketType.SPOT),
            };
            // Jumps to confirmation only when profiles are passed along with the data. Otherwise
            // the step sequence stays as built above, while the passed values are still used.
            if (cancelData != null && selectedProfiles != null)
            {
                _selectedProfiles.Rewrite(selectedProfiles);
                _steps.Set(StepType.CONFIRM);
                if (!cancelData.cancelAll && !cancelData.symbol.IsNullOrEmpty())
                {
                    // A prefilled "all" symbol is expanded to every symbol of the first profile's
                    // exchange for the request's market. _addedAllSymbols stays false here, so the
                    // summary lists the expanded symbols.
                    if (cancelData.symbol.Equals("all", StringComparison.InvariantCultureIgnoreCase))
                    {
                        _request.symbol = ExchangeManager.GetExchange(_selectedProfiles.FirstExchangeType).GetSymbols(_request.marketType).Join();
                    }
                }
            }
        }

        private string Text()
        {
            StringBuilder newBuilder = new(ChatMessages.HeaderItem(ChatMessages.FieldCancelOrder));
            newBuilder.Append(InputItem(ChatMessages.FieldProfile, _selectedProfiles.ProfileNames, StepType.PROFILE));
            newBuilder.Append(InputItem(ChatMessages.FieldMarket, ChatMessages.Translate(_request.marketType, _selectedProfiles.FirstExchangeType, false), StepType.MARKET));
            newBuilder.Append(InputItem(ChatMessages.FieldCancelAll, ChatMessages.Translate(_request.cancelAll), StepType.CANCEL_ALL));
            // The symbol row is hidden while cancelAll is true, matching the skipped SYMBOL step.
            if (!_request.cancelAll)
            {
                newBuilder.Append(InputItem(ChatMessages.FieldSymbol, _addedAllSymbols ? ChatMessages.TextAll : _request.symbol, StepType.SYMBOL));
            }
            newBuilder.Append('\n');
            return newBuilder.ToString();
        }

        public override MessageData Message()
        {
            var text = Text();
            MessageData description = _steps.CurrentStep.Value switch
            {
                StepType.PROFILE => ChatMessages.SelectProfiles(_selectedProfiles, ProfileManager),
                StepType.MARKET => ChatMessages.MessageMarket(_selectedProfiles.FirstExchangeType),
                StepType.CANCEL_ALL => ChatMessages.MessageCancelAllOrders,
                StepType.SYMBOL => ChatMessages.MessageSymbols,
                StepType.CONFIRM => ChatMessages.MessageConfirm,
                StepType.REPEAT => ChatMessages.MessageRepeatMessage,
                _ => ChatMessages.MessageBadRequest,
            };
            return ChatMessages.AddDescription(text, description);
        }

        protected override MessageData HandleMessage(string text)
        {
            string error = null;
            Func<bool> result = _steps.CurrentStep.Value switch
            {
                StepType.PROFILE => () =>
                {
                    // Any entries in serverErrors reject the reply, and their names are listed in
                    // the DifferenExchanges message.
                    _selectedProfiles.AddList(text, ProfileManager.Profiles, out var serverErrors, out var _);
                    if (serverErrors != null && serverErrors.Any())
                    {
                        error = ChatMessages.DifferenExchanges(string.Join(", ", serverErrors.Select(x => x.Name)));
                        return false;
                    }
                    return true;
                },
                StepType.MARKET => () => Utils.Validator.TryParse(text, out _request.marketType),
                StepType.CANCEL_ALL => () =>
                {
                    // Choosing cancel-all drops any earlier symbol, so a stale symbol list is not
                    // sent along with the cancel-all request. Choosing no keeps it for the SYMBOL
                    // step to overwrite.
                    bool parsed = Utils.Validator.TryParse(text, out _request.cancelAll);
                    if (parsed && _request.cancelAll)
                    {
                        _request.symbol = null;
                    }
                    return parsed;
                },
                StepType.SYMBOL => () =>
                {
                    if (text.Equals("all", StringComparison.InvariantCultureIgnoreCase))
                    {
                        _addedAllSymbols = true;
                        // "all" stores every symbol of the exchange for the chosen market as one
                        // joined string.
                        _request.symbol = ExchangeManager.GetExchange(_selectedProfiles.FirstExchangeType).GetSymbols(_request.marketType).Join();
                        return true;
                    }
                    // The valid part returned by ValidSymbols is stored even when invalid symbols
                    // make the reply fail, so the summary shows the accepted symbols alongside the
                    // error.
                    _request.symbol = ExchangeManager.ValidSymbols(_selectedProfiles.FirstExchangeType, _request.marketType, text, out var invalidSymboils).Join();
                    _addedAllSymbols = false;

                    if (invalidSymboils.Count > 0)
                    {
                        error = ChatMessages.IncorrectSymbols(string.Join(", ", invalidSymboils));
                        return false;
                    }
                    return true;
                },
                _ => () =>
                {
                    error = ChatMessages.TextOutOfRequest;
                    return false;
                }
            };
            if (result.Invoke())
            {
                // When the current step's key equals _firstStep, the same prompt is redrawn rather
                // than advancing. Every other accepted answer moves on through NextMessage, which
                // applies the cancel-all skip.
                return _steps.CurrentStep.Key != _firstStep ? NextMessage() : Message();
            }
            return Error(error);
        }

        protected override MessageData ExecuteMessage()
        {
            // With cancel-all off and no symbol list, the dialog goes back to SYMBOL instead of
            // executing.
            if (string.IsNullOrEmpty(_request.symbol) && !_request.cancelAll)
            {
                _steps.Set(StepType.SYMBOL);
                return Error(null);
            }

            RequestsManager.SendToCore(ListNetworData(_request, _request.symbol), CommandType.CANCEL_ORDER, Message(), LastMessageId, SelectedProfilesName, _cancellation);
            return Message();
        }

        protected override MessageData BackMessage()
        {
            StepType stepType;
            // Going back from CONFIRM with cancel-all on jumps to CANCEL_ALL, skipping the SYMBOL
            // step that was never visited.
            if (_steps.CurrentStep.Value == StepType.CONFIRM && _request.cancelAll)
            {
                stepType = StepType.CANCEL_ALL;
            }
            else
            {
                // The -= operator yields the stepped Step, which is assigned back before its
                // current value is read; Set then reapplies that same value.
                stepType = (_steps -= 1).CurrentStep.Value;
            }
            _steps.Set(stepType);
            return Message();
        }

        protected override MessageData NextMessage()
        {
            StepType stepType;
            // Mirrors BackMessage: with cancel-all chosen, the dialog goes from CANCEL_ALL
            // straight to CONFIRM.
            if (_steps.CurrentStep.Value == StepType.CANCEL_ALL && _request.cancelAll)
            {
                stepType = StepType.CONFIRM;
            }
            else
            {
                stepType = (_steps += 1).CurrentStep.Value;
            }
            _steps.Set(stepType);
            return Message();
        }

        /// <summary>
        /// Builds the payloads keyed by symbol. With cancel-all on, the request itself goes under
        /// an empty-string key.
        /// </summary>
        private static Dictionary<string, NetworkData> ListNetworData(OrderListCancelRequestData data, string items)
        {
            Dictionary<string, NetworkData> result = new();
            if (data.cancelAll)
            {
                result.TryAdd(string.Empty, data);
            }
            else
            {
                // The request is serialised once, and each symbol gets its own deserialised copy,
                // so setting symbol on one copy does not touch the others or the original.
                var byteData = data.Serialize();

                // Commas and spaces both separate symbols, and empty pieces are dropped. For
                // example, "BTCUSDT, ethusdt" gives keys BTCUSDT and ethusdt with symbols btcusdt
                // and ethusdt. A piece repeated with the same spelling keeps only its first copy,
                // because TryAdd ignores existing keys.
                foreach (var item in items.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var instance = new OrderListCancelRequestData();
                    instance.Deserialize(byteData);
                    instance.symbol = item.ToLower();
                    result.TryAdd(item, instance);
                }
            }
            return result;
        }
    }
}
