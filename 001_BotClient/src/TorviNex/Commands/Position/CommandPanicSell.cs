using TorviNex.Client;
using TorviNex.Commands.Managers;
using TorviNex.Commands.Messages;
using TorviNex.Messangers;
using TorviNex.Types;
using TorviNex.Types.Enums;
using TorviNex.Utils;
using LandeRo;
using LandeRo.Network;
using LandeRo.Types;
using System.Collections.Concurrent;
using System.Text;

namespace TorviNex.Commands
{
    public sealed class CommandPanicSell : Command
    {
        private readonly PanicSellRequestData _request;
        private bool _addedAllSymbols = false;
        private readonly ConcurrentDictionary<string, Dictionary<MarketType, HashSet<string>>> _positionSymbols = [];
        private bool _loadedPositions = false;


        public CommandPanicSell(BotController manager, PanicSellRequestData? requestData = null, SelectedProfiles? selectedProfiles = null) :
            base(CommandType.MENU, manager)
        {
            _steps = new([Command.StepType.PROFILE, Command.StepType.MARKET, Command.StepType.SYMBOL]);
            _request = requestData ?? new() { marketType = MarketType.FUTURES, isPanicSelling = true };
            if (requestData != null && selectedProfiles != null)
            {
                _selectedProfiles.Rewrite(selectedProfiles);
                _ = SetSymbol(requestData.symbol ?? string.Empty);
                return;
            }
            if (_selectedProfiles.profiles.Any())
            {
                _steps += 1;
                _isInit = false;
                LoadSymbols();
            }
        }

        private Dictionary<MarketType, HashSet<string>> Positions()
        {
            Dictionary<MarketType, HashSet<string>> data = [];
            foreach (var exchange in ExchangeManager.GetExchange(_selectedProfiles.FirstExchangeType).Markets)
                data.Add(exchange, new());

            foreach (var profile in _positionSymbols)
                foreach (var market in profile.Value)
                    foreach (var symbol in market.Value)
                        data[market.Key].Add(symbol);
            return data;
        }

        private string Text()
        {
            StringBuilder builder = new(ChatMessages.HeaderItem(ChatMessages.FieldPanicSell));
            builder.Append(InputItem(ChatMessages.FieldProfile, _selectedProfiles.ProfileNames, StepType.PROFILE));
            builder.Append(InputItem(ChatMessages.FieldMarket, ChatMessages.Translate(_request.marketType, _selectedProfiles.FirstExchangeType), StepType.MARKET));
            builder.Append(InputItem(ChatMessages.FieldSymbol, _addedAllSymbols ? ChatMessages.TextAll : _request.symbol, StepType.SYMBOL));
            builder.Append('\n');
            return builder.ToString();
        }

        public override MessageData Message()
        {
            string text = Text();
            MessageData message = _steps.CurrentStep.Value switch
            {
                StepType.PROFILE => ChatMessages.SelectProfiles(_selectedProfiles, ProfileManager),
                StepType.MARKET => ChatMessages.AvailableMarket(_selectedProfiles.FirstExchangeType, Positions()),
                StepType.SYMBOL => Positions().TryGetValue(_request.marketType, out var symboles) ? ChatMessages.SelectSymbols(symboles) : ChatMessages.MessageOrderSymbol,
                StepType.CONFIRM => ChatMessages.MessageConfirm,
                StepType.REPEAT => ChatMessages.MessageRepeatMessage,
                _ => ChatMessages.MessageBadRequest
            };
            return ChatMessages.AddDescription(text, message);
        }

        protected override MessageData HandleMessage(string text)
        {
            string error = null;
            Func<bool> func = _steps.CurrentStep.Value switch
            {
                StepType.PROFILE => () => BoolHandleProfiles(text, true),
                StepType.MARKET => () => { return Validator.TryParse(text, out _request.marketType); },
                StepType.SYMBOL => () => { return SetSymbol(text); },
                _ => () => { error = ChatMessages.TextOutOfRequest; return false; }
            };
            return func() ? (_steps.CurrentStep.Value switch { StepType.PROFILE or StepType.SYMBOL => Message(), _ => NextMessage() }) : Error(error);

            bool BoolHandleProfiles(string text, bool all)
            {
                _selectedProfiles.AddList(text, ProfileManager.Profiles, out IEnumerable<ProfileRecord>? profiles, out IEnumerable<string>? incorrect, all);
                _loadedPositions = false;
                if (profiles != null && profiles.Any())
                {
                    error = ChatMessages.DifferenExchanges(string.Join(", ", profiles.Select(x => x.Name)));
                    profiles = null;
                    return false;
                }
                return true;
            }
        }

        private bool SetSymbol(string text)
        {
            if (text.Equals("all", StringComparison.InvariantCultureIgnoreCase))
            {
                if (Positions().TryGetValue(_request.marketType, out var symbols))
                {
                    if (symbols.Count > 0)
                        if (!string.IsNullOrEmpty(_request.symbol) && _request.symbol.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Length == symbols.Count)
                        {
                            _request.symbol = string.Empty;
                        }
                        else
                        {
                            _request.symbol = ExchangeManager.ValidSymbols(_selectedProfiles.FirstExchangeType, _request.marketType, string.Join(", ", symbols), out _).Join();
                        }
                }
            }
            else
            {
                _addedAllSymbols = false;
                _request.symbol = ExchangeManager.ValidSymbols(_selectedProfiles.FirstExchangeType, _request.marketType, _request.symbol + ", " + text, out _).Join();
            }
            return true;
        }


        protected override MessageData ExecuteMessage()
        {
            if (_selectedProfiles.profiles.IsNullOrEmpty())
            {
                _steps.Set(StepType.PROFILE);
                return Error();
            }
            if (string.IsNullOrEmpty(_request.symbol))
            {
                if (!_loadedPositions)
                    LoadSymbols();
                _steps.Set(StepType.SYMBOL);
                return Error();
            }
            RequestsManager.SendToCore(ListNetworData(_request.Serialize(), _request.symbol), CommandType.PANIC_SELL, Message(), LastMessageId, SelectedProfilesName, _cancellation);
            return Message();
        }

        protected override MessageData NextMessage()
        {
            if (_steps.CurrentStep.Value == StepType.PROFILE)
                if (!_selectedProfiles.profiles.Any())
                    return Error();
                else
                    LoadSymbols();
            _steps += 1;
            return Message();
        }

        private static Dictionary<string, NetworkData> ListNetworData(byte[] data, string items)
        {
            Dictionary<string, NetworkData> networdata = [];
            foreach (string symbol in items.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                PanicSellRequestData panicSellRequestData = new();
                panicSellRequestData.Deserialize(data);
                panicSellRequestData.symbol = symbol.ToLower();
                _ = networdata.TryAdd(symbol, panicSellRequestData);
            }
            return networdata;
        }

        private void LoadSymbols()
        {
            _positionSymbols.Clear();
            LoadInfo(Text(), (message, messageId) =>
            {
                using (new ProgressBar(message, messageId, _botController))
                {
                    Parallel.ForEach(_selectedProfiles.profiles.Keys, profileName =>
                    {
                        if (ProfileManager.TryGetServicesController(profileName, out ServicesController? controller) && controller.TryConnect())
                        {
                            _positionSymbols.TryAdd(profileName, new());
                            foreach (var data in controller.GetSeymbolsPostitionsListData(_cancellation))
                                _ = _positionSymbols[profileName].TryAdd(data.Key, data.Value);
                        }
                    });
                }
                _loadedPositions = true;
            });
        }
    }
}
