using TorviNex.Client;
using TorviNex.Commands.Managers;
using TorviNex.Commands.Messages;
using TorviNex.Exchanges;
using TorviNex.Messangers;
using TorviNex.Types;
using TorviNex.Types.Enums;
using TorviNex.Utils;
using LandeRo.Network;
using LandeRo.Types;
using LandeRo.Utils;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CommandType = TorviNex.Types.Enums.CommandType;

namespace TorviNex.Commands
{
    public sealed class CommandTransferBalance : Command
    {
        private readonly TransferFundsRequestData _request;
        private ConcurrentDictionary<MarketType, AccountInfoData> _balance = new ConcurrentDictionary<MarketType, AccountInfoData>();

        public CommandTransferBalance(BotController manager, TransferFundsRequestData transferData = null, SelectedProfiles selectedProfiles = null) : base(CommandType.MENU_BALANCE, manager, true, 0)
        {
            _steps = new Step(StepType.PROFILE, StepType.MARKET, StepType.SYMBOL, StepType.AMOUNT, StepType.TO_MARKET);

            _request = transferData ?? new TransferFundsRequestData()
            {
                transferFrom = MarketType.SPOT,
                transferTo = MarketType.FUTURES
            };

            if (transferData != null && selectedProfiles != null)
            {
                _selectedProfiles.Rewrite(selectedProfiles);
                _steps.Set(StepType.CONFIRM);
            }
            else
            {
                _selectedProfiles.profiles.Clear();
            }
        }

        private string Text()
        {
            string Amount()
            {
                var builder = new StringBuilder();

                builder.Append(Math.Round(_request.amount, 3, MidpointRounding.ToNegativeInfinity));

                if (_balance.ContainsKey(_request.transferFrom))
                {
                    if (!_request.asset.IsNullOrEmpty())
                    {
                        if (_balance[_request.transferFrom].balances.ContainsKey(_request.asset.ToLower()))
                        {
                            double amount = _balance[_request.transferFrom].balances[_request.asset.ToLower()].AvailableAmount;

                            if (_request.amount == 0)
                                _request.amount = amount;

                            builder.Append(ChatMessages.Monospace($"  [Available: {Math.Round(amount, 3, MidpointRounding.ToNegativeInfinity)}]"));

                        }
                    }
                }

                return builder.ToString();
            }

            StringBuilder mask = new StringBuilder(ChatMessages.HeaderItem(ChatMessages.FieldTransferBalance));
            mask.Append(InputItem(ChatMessages.FieldProfile, _selectedProfiles.ProfileNames, StepType.PROFILE));
            mask.Append(InputItem(ChatMessages.FieldFromMarket, ChatMessages.Translate(_request.transferFrom, _selectedProfiles.FirstExchangeType), StepType.MARKET));
            mask.Append(InputItem(ChatMessages.FieldSymbol, _request.asset, StepType.SYMBOL));
            mask.Append(InputItem(ChatMessages.FieldAmount, Amount(), StepType.AMOUNT));
            mask.Append(InputItem(ChatMessages.FieldToMarket, ChatMessages.Translate(_request.transferTo, _selectedProfiles.FirstExchangeType), StepType.TO_MARKET));
            mask.Append('\n');

            return mask.ToString();
        }

        public override MessageData Message()
        {
            string text = Text();

            return ChatMessages.AddDescription(text, _steps.CurrentStep.Value switch
            {
                StepType.PROFILE => ChatMessages.SelectProfile(ProfileManager),
                StepType.MARKET => ChatMessages.AvailableMarket(_balance, _selectedProfiles.FirstExchangeType),
                StepType.SYMBOL => _balance.TryGetValue(_request.transferFrom, out var fromBalance) ? ChatMessages.AvailableAssets(fromBalance, _selectedProfiles.FirstExchangeType) : ChatMessages.MessageBadRequest,
                StepType.AMOUNT => ChatMessages.MessageAmount,
                StepType.TO_MARKET => ChatMessages.MessageTransferMarket(_selectedProfiles.FirstExchangeType, _request.transferFrom, _request.asset),
                StepType.CONFIRM => ChatMessages.MessageConfirm,
                StepType.REPEAT => ChatMessages.MessageRepeatMessage,
                _ => ChatMessages.MessageBadRequest,
            });
        }

        protected override MessageData HandleMessage(string text)
        {
            string error = null;

            Func<bool> func = _steps.CurrentStep.Value switch
            {
                StepType.PROFILE => () =>
                {
                    if (_selectedProfiles.TrySelectProfile(text, ProfileManager.Profiles))
                    {
                        void Load(MessageData message, int messageId)
                        {
                            using (new ProgressBar(message, LastMessageId, _botController))
                            {
                                if (ProfileManager.TryGetServicesController(text, out var controller))
                                {
                                    if (controller.TryConnect())
                                    {
                                        _balance = new ConcurrentDictionary<MarketType, AccountInfoData>(controller.GetBalanceData(_cancellation) ?? new ConcurrentDictionary<MarketType, AccountInfoData>());

                                        if (_balance.ContainsKey(MarketType.SPOT))
                                        {
                                            foreach (KeyValuePair<string, BalanceData> data in _balance[MarketType.SPOT].balances)
                                            {
                                                if (data.Value.AvailableAmount > 0.0f && ExchangeManager.TryGetMarketsByQuote(_selectedProfiles.FirstExchangeType, data.Value.asset, out var markets) && markets.Count == 0)
                                                {
                                                    _balance[MarketType.SPOT].balances.Remove(data.Key, out _);
                                                }
                                            }
                                        }

                                        _request.amount = 0;
                                        _request.asset = null;
                                    }
                                    else
                                    {
                                        _selectedProfiles.profiles.Clear();
                                    }
                                }
                                else
                                {
                                    _selectedProfiles.profiles.Clear();
                                }
                            }
                        }

                        LoadInfo(Text(), Load);

                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                ,
                StepType.MARKET => () =>
                {
                    _request.amount = 0;
                    _request.asset = null;

                    return Validator.TryParse(text, out _request.transferFrom);
                },
                StepType.SYMBOL => () =>
                {
                    if ((ExchangeManager.ContainsBaseAsset(_selectedProfiles.FirstExchangeType, _request.transferFrom, text) ||
                        ExchangeManager.ContainsQuote(_selectedProfiles.FirstExchangeType, _request.transferFrom, text)) &&
                        _balance.TryGetValue(_request.transferFrom, out var info) && info.balances.TryGetValue(text.ToLower(), out var held))
                    {
                        _request.asset = text;
                        _request.amount = held.AvailableAmount;

                        return true;
                    }

                    return false;
                },
                StepType.AMOUNT => () =>
                {
                    if (!string.IsNullOrEmpty(_request.asset) && Validator.TryParse(text, out double amount, true))
                    {
                        double available = _balance[_request.transferFrom].balances[_request.asset.ToLower()].AvailableAmount;

                        if (amount > available)
                            amount = available;

                        _request.amount = amount;

                        return true;
                    }

                    return false;
                },
                StepType.TO_MARKET => () =>
                {
                    return Validator.TryParse(text, out _request.transferTo);
                },
                _ => () =>
                {
                    error = ChatMessages.TextOutOfRequest;
                    return false;
                }
            };

            return func() ? NextMessage() : Error(error);
        }

        protected override MessageData ExecuteMessage()
        {
            if (_selectedProfiles.profiles.IsNullOrEmpty())
            {
                _steps.Set(StepType.PROFILE);
                return Error();
            }

            if (_request.amount == 0)
            {
                _steps.Set(StepType.AMOUNT);
                return Error();
            }

            if (string.IsNullOrEmpty(_request.asset))
            {
                _steps.Set(StepType.SYMBOL);
                return Error();
            }

            if (_request.transferFrom == _request.transferTo)
            {
                _steps.Set(StepType.TO_MARKET);
                return Error();
            }

            RequestsManager.SendToCore(_request, CommandType.TRANSFER_BALANCE, Message(), LastMessageId, SelectedProfilesName, _cancellation);

            return Message();
        }
        protected override MessageData RepeatMessage()
        {
            _steps.Set(_firstStep);

            return Message();
        }
    }
}
