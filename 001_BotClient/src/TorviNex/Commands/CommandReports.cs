using TorviNex.Commands.Messages;
using TorviNex.Messangers;
using TorviNex.Types;
using TorviNex.Types.Enums;
using TorviNex.Utils;
using LandeRo.Network;
using LandeRo.Types;
using System.Text;
using static LandeRo.Network.ReportRequestData;

namespace TorviNex.Commands
{
    public sealed class CommandReports : Command
    {
        private readonly ReportRequestData _request;
        private DateTimeOffset _rangeStart;
        private DateTimeOffset _rangeEnd;

        public CommandReports(BotController manager) :
            base(CommandType.MENU, manager)
        {
            _steps = new([
                StepType.PROFILE,
                StepType.DATE_FROM,
                StepType.DATE_TO,
                StepType.MARKET,
                StepType.QUOTE,
                StepType.INFO
                ]);
            _request = new()
            {
                actionType = ActionType.UNKNOWN,
                exchangeType = ExchangeType.NONE,

                unixTimeFrom = 0,
                unixTimeTo = 0,
                marketTypes = new(),
            };
            _rangeStart = new();
            _rangeEnd = new();
        }

        private string Text()
        {
            StringBuilder builder = new(ChatMessages.HeaderItem(ChatMessages.FieldReports));
            builder.Append(InputItem(ChatMessages.FieldProfile, _selectedProfiles.ProfileNames, StepType.PROFILE));
            builder.Append(InputItem(ChatMessages.FieldFrom, ChatMessages.DateTimeConvert(_rangeStart, _request.unixTimeFrom == 0), StepType.DATE_FROM));
            builder.Append(InputItem(ChatMessages.FieldTo, ChatMessages.DateTimeConvert(_rangeEnd, _request.unixTimeTo == 0), StepType.DATE_TO));
            builder.Append(InputItem(ChatMessages.FieldMarkets, _request.marketTypes.Count > 0 ? string.Join(",", _request.marketTypes.Select(x => ChatMessages.Translate(x, _selectedProfiles.FirstExchangeType))) : null, StepType.MARKET));
            builder.Append(InputItem($"{ChatMessages.FieldQuote}/{ChatMessages.FieldSymbol}", _request.symbolsFilter, StepType.QUOTE));
            builder.Append(InputItem(ChatMessages.FieldInfo, _request.algoNamesFilter, StepType.INFO));
            builder.Append('\n');
            return builder.ToString();
        }

        public override MessageData Message()
        {
            string text = Text();
            MessageData message = _steps.CurrentStep.Value switch
            {
                StepType.PROFILE => ChatMessages.SelectProfiles(_selectedProfiles, ProfileManager),
                StepType.DATE_FROM => ChatMessages.MessageInputDate,
                StepType.DATE_TO => ChatMessages.MessageInputDate,
                StepType.MARKET => ChatMessages.MessageMarkets(_selectedProfiles.FirstExchangeType),
                StepType.QUOTE => ChatMessages.MessageInputQuote,
                StepType.INFO => ChatMessages.MessageInfo,
                StepType.CONFIRM => ChatMessages.MessageConfirm,
                StepType.REPEAT => ChatMessages.MessageRepeatMessage,
                _ => ChatMessages.MessageBadRequest
            };
            return ChatMessages.AddDescription(text, message);
        }

        protected override MessageData HandleMessage(string text)
        {
            string error = null;
            Func<bool> handleData = _steps.CurrentStep.Value switch
            {
                StepType.PROFILE => () =>
                {
                    _selectedProfiles.AddList(text, ProfileManager.Profiles, out _, out IEnumerable<string> incorrect, true);
                    if (incorrect != null && incorrect.Any())
                    {
                        error = ChatMessages.IncorrectProfiles(string.Join(", ", incorrect));
                        incorrect = null;
                        return false;
                    }
                    return true;
                },
                StepType.DATE_FROM => () =>
                {
                    if (Validator.TrySetDateTime(text, ref _rangeStart, ref _rangeEnd))
                    {
                        _steps += 1;
                        _request.unixTimeFrom = _rangeStart.ToUnixTimeMilliseconds();
                        _request.unixTimeTo = _rangeEnd.ToUnixTimeMilliseconds();
                        return true;
                    }
                    else if (DateTime.TryParse(text, out DateTime dateTime))
                    {
                        _rangeStart = dateTime;
                        _request.unixTimeFrom = _rangeStart.ToUnixTimeMilliseconds();
                        return true;
                    }
                    return false;
                },
                StepType.DATE_TO => () =>
                {
                    if (Validator.TrySetDateTime(text, ref _rangeStart, ref _rangeEnd))
                    {
                        _request.unixTimeFrom = _rangeStart.ToUnixTimeMilliseconds();
                        _request.unixTimeTo = _rangeEnd.ToUnixTimeMilliseconds();
                        return true;
                    }
                    if (DateTime.TryParse(text, out DateTime dateTime))
                    {
                        _rangeEnd = dateTime;
                        _request.unixTimeTo = _rangeEnd.ToUnixTimeMilliseconds();
                        return true;
                    }
                    return false;
                },
                StepType.MARKET => () =>
                {
                    if (Validator.TryParse(text, out MarketType market))
                    {
                        if (_request.marketTypes.Contains(market))
                            _request.marketTypes.Remove(market);
                        else
                            _request.marketTypes.Add(market);
                        return true;
                    }
                    return false;
                },
                StepType.QUOTE => () =>
                {
                    _request.symbolsFilter = text;
                    return true;
                },
                StepType.INFO => () =>
                {
                    _request.algoNamesFilter = text;
                    return true;
                },
                _ => () => { error = ChatMessages.TextOutOfRequest; return false; }
            };
            bool success = handleData();
            return success
                ? _steps.CurrentStep.Key != _firstStep && _steps.CurrentStep.Value != StepType.MARKET
                ? NextMessage()
                : Message()
                : Error(error);
        }

        protected override MessageData ExecuteMessage()
        {
            if (_selectedProfiles.profiles.IsNullOrEmpty())
            {
                _steps.Set(StepType.PROFILE);
                return Error();
            }
            if (_request.unixTimeFrom == 0)
            {
                _steps.Set(StepType.DATE_FROM);
                return Message();
            }
            if (_request.unixTimeTo == 0)
            {
                _steps.Set(StepType.DATE_TO);
                return Message();
            }
            if (_request.marketTypes.Count == 0)
            {
                _request.marketTypes.Add(MarketType.SPOT);
                _request.marketTypes.Add(MarketType.FUTURES);
                _request.marketTypes.Add(MarketType.DELIVERY);
            }
            RequestsManager.SendToCore(_request, CommandType.GET_REPORTS, Message(), LastMessageId, SelectedProfilesName, _cancellation);
            return Message();
        }
    }
}
