/*
 * Runs a chat dialog that picks one profile, loads its open orders grouped by market, and lets the
 * user toggle orders in one market. It then either shows their details locally or sends one cancel
 * request per order to the core. Selecting a profile triggers loading inside a progress-bar
 * callback, which replaces _orders. The market step accepts only markets present in _orders, so
 * later lookups by the chosen market find an entry. _selectedOrders maps client order IDs to
 * symbols and feeds both the summary text and the outgoing requests.
 */
using TorviNex.Commands.Messages;
using TorviNex.Types;
using TorviNex.Types.Enums;
using TorviNex.Utils;
using LandeRo.Network;
using LandeRo.Types;
using System.Collections.Concurrent;
using System.Text;

namespace TorviNex.Commands
{
    public sealed class CommandGetOrdersInfo : Command, IDisposable
    {
        /// <summary>
        /// Chosen at the ACTION step; ORDERS_CANCEL takes the value 2 implicitly.
        /// </summary>
        public enum ActionType : byte
        {
            UNKNOWN = 0,
            ORDERS_INFO = 1,
            ORDERS_CANCEL
        }

        /// <summary>
        /// Defaults to info mode, so ExecuteMessage sends nothing to the core unless the user picks
        /// cancel.
        /// </summary>
        private ActionType _action = ActionType.ORDERS_INFO;
        /// <summary>
        /// Open orders of the loaded profile keyed by market; the whole dictionary is replaced each
        /// time a profile is selected.
        /// </summary>
        private ConcurrentDictionary<MarketType, OrderListData> _orders = new();
        /// <summary>
        /// Maps the client order ID of each toggled-on order to its symbol; the symbol later
        /// becomes the grouping key of the outgoing requests.
        /// </summary>
        private Dictionary<string, string> _selectedOrders = new();
        /// <summary>
        /// Template whose exchange and market type are copied into every per-order cancel request.
        /// </summary>
        private readonly OrderCancelRequestData _request = new();

        public CommandGetOrdersInfo(Messangers.BotController manager)
            : base(CommandType.MENU_ORDER, manager, true)
        {
            _steps = new(Command.StepType.PROFILE,
                         Command.StepType.MARKET,
                         Command.StepType.ORDER,
                         Command.StepType.ACTION);
            // Market defaults to futures until the MARKET step parses another one.
            _request.orderRequest = new() { marketType = MarketType.FUTURES };
            // Clears the profile selection so the dialog starts with none chosen.
            _selectedProfiles.profiles.Clear();
        }

        private string Text()
        {
            StringBuilder text = new(ChatMessages.HeaderItem(ChatMessages.FieldGetOrders));
            // While any backing collection is null, the field rows are skipped and only the header
            // is returned.
            if (_orders != null && _request != null && _selectedOrders != null)
            {
                text.Append(InputItem(ChatMessages.FieldProfile,    _selectedProfiles.ProfileNames, Command.StepType.PROFILE));
                text.Append(InputItem(ChatMessages.FieldMarket,     ChatMessages.Translate(_request.orderRequest.marketType, _selectedProfiles.FirstExchangeType, false), Command.StepType.MARKET));
                text.Append(InputItem(ChatMessages.FieldOrder,      SelectedOrdersText(), Command.StepType.ORDER));
                text.Append(InputItem(ChatMessages.FieldAction,     ChatMessages.Translate(_action), Command.StepType.ACTION));
                text.Append('\n');
            }

            return text.ToString();
        }

        public override MessageData Message()
        {
            string text = Text();

            // The description under the field summary depends on the current step; the ORDER case
            // indexes _orders by the chosen market, which the MARKET step has already checked
            // exists.
            return ChatMessages.AddDescription(text, _steps.CurrentStep.Value switch
            {
                Command.StepType.PROFILE  => ChatMessages.SelectProfile(ProfileManager),
                Command.StepType.MARKET   => ChatMessages.AvailableMarket(_selectedProfiles.FirstExchangeType, _orders),
                Command.StepType.ORDER    => ChatMessages.Orders(_orders[_request.orderRequest.marketType], _selectedOrders.Select(x => x.Key), _selectedProfiles.FirstExchangeType),
                Command.StepType.ACTION   => ChatMessages.MessageOrdersAction,
                Command.StepType.CONFIRM  => ChatMessages.MessageConfirm,
                Command.StepType.REPEAT   => ChatMessages.MessageRepeatMessage,
                _                         => ChatMessages.MessageBadRequest,
            });
        }

        protected override MessageData HandleMessage(string text)
        {
            string? error = null;
            // Each step maps to a validator lambda that is built first and invoked once at the
            // end, so every branch shares the same success and error routing. The MARKET lambda
            // succeeds only if the parsed market has loaded orders. error stays null except for an
            // unexpected step.
            var _ = _steps.CurrentStep.Value switch
            {
                Command.StepType.PROFILE => new Func<bool>(() =>
                {
                    if (_selectedProfiles.TrySelectProfile(text, ProfileManager.Profiles))
                    {
                        // Orders are fetched inside LoadInfo's callback with a progress bar
                        // disposed when it ends. The step reports success as soon as the profile
                        // is selected, and a failed connection is reported through SendCallback
                        // instead of as this step's error.
                        LoadInfo(Text(), (message, messageId) =>
                        {
                            using var p = new ProgressBar(message, messageId, _botController);
                            if (ProfileManager.TryGetServicesController(text, out var controller) && controller.TryConnect())
                            {
                                // A null result becomes an empty dictionary, so _orders is never
                                // null after loading.
                                _orders = new ConcurrentDictionary<MarketType, OrderListData>(controller.GetOrdersListData(_cancellation) ?? new());
                                // Selections are reset only when the newly loaded profile returned
                                // at least one order.
                                if (!_orders.IsEmpty)
                                {
                                    _selectedOrders = new();
                                }
                            }
                            else
                            {
                                MessangerHandler.SendCallback(LastCallBackID, ChatMessages.ErrorFailedConnection);
                            }
                        });
                        return true;
                    }
                    return false;
                }),     
                Command.StepType.MARKET => new Func<bool>(() => Utils.Validator.TryParse(text, out _request.orderRequest.marketType) && _orders.ContainsKey(_request.orderRequest.marketType)),
                Command.StepType.ORDER => new Func<bool>(() =>
                {
                    // Entering an already selected ID toggles it off, and an ID found in the
                    // chosen market's orders toggles it on. Any other text fails the step.
                    if (_selectedOrders.ContainsKey(text))
                    {
                        _selectedOrders.Remove(text);
                        return true;
                    }
                    else if (_orders[_request.orderRequest.marketType].orders.TryGetValue(text, out var finded))
                    {
                        return _selectedOrders.TryAdd(text, finded.symbol);
                    }
                    return false;
                }),
                Command.StepType.ACTION => new Func<bool>(() => Utils.Validator.TryParse(text, out _action)),
                _ => () => { error = ChatMessages.TextOutOfRequest; return false; }
            };
            // After a successful ORDER input the dialog stays on the same step and re-renders,
            // letting the user toggle several orders; other steps advance.
            return _() ? (_steps.CurrentStep.Value != Command.StepType.ORDER ? NextMessage() : Message()) : Error(error);
        }

        protected override MessageData ExecuteMessage()
        {
            // Without a profile the dialog returns to PROFILE and reports an error.
            if (_selectedProfiles.profiles.IsNullOrEmpty())
            {
                _steps.Set(Command.StepType.PROFILE);
                return Error();
            }

            // Info mode only renders details of the selected orders for the first selected profile
            // and makes no request to the core.
            if (_action == ActionType.ORDERS_INFO)
            {
                return ChatMessages.AddDescription(Message(), ChatMessages.TextOrdersInfo(SelectedProfilesName.First(), _orders[_request.orderRequest.marketType].orders, _selectedOrders.Select(x => x.Key)));
            }

            // Cancel mode sends one request per selected order, tagged GET_ORDERS_LIST, and
            // returns the current message.
            RequestsManager.SendToCore(ListNetworData(_request, _selectedOrders), CommandType.GET_ORDERS_LIST, Message(), LastMessageId, SelectedProfilesName, _cancellation);

            return Message();
        }

        /// <summary>
        /// Builds one cancel request per selected order, keyed by the upper-cased symbol. A
        /// repeated symbol gets a numeric suffix equal to how many keys already contain it; for
        /// example, three orders on btcusdt give BTCUSDT, BTCUSDT1 and BTCUSDT2.
        /// </summary>
        private static Dictionary<string, NetworkData> ListNetworData(OrderCancelRequestData data, Dictionary<string, string> items)
        {
            Dictionary<string, NetworkData> keyValues = new();

            foreach (var item in items)
            {
                // Each request carries only this order's client ID and lower-cased symbol, plus
                // the template's exchange and market.
                var request = new OrderCancelRequestData()
                {
                    orderRequest = new OrderRequestData()
                    {
                        exchangeType = data.orderRequest.exchangeType,
                        marketType = data.orderRequest.marketType,

                        clientOrderId = item.Key,
                        symbol = item.Value.ToLower()
                    }
                };

                if (keyValues.ContainsKey(item.Value.ToUpper()))
                {
                    var count = keyValues.Count(x => x.Key.Contains(item.Value, StringComparison.InvariantCultureIgnoreCase));
                    keyValues.TryAdd($"{item.Value.ToUpper()}{count}", request);
                }
                else
                {
                    keyValues.TryAdd(item.Value.ToUpper(), request);
                }
            }

            return keyValues;
        }

        protected override MessageData RepeatMessage()
        {
            // Repeating info mode returns to MARKET and keeps the loaded orders and profile.
            // Repeating cancel restarts at PROFILE, so orders are fetched again after the
            // cancellations.
            _steps.Set(_action == ActionType.ORDERS_INFO ? Command.StepType.MARKET : Command.StepType.PROFILE);
            return Message();
        }

        /// <summary>
        /// Formats each selected order as symbol, price and side, taken from the current market's
        /// list; returns null while any backing collection is null.
        /// </summary>
        private string? SelectedOrdersText()
        {
            if (_orders != null && _request != null && _selectedOrders != null)
            {
                var descriptions = new List<string>();
                if (_selectedOrders.Count > 0)
                {
                    foreach (var item in _selectedOrders.Keys)
                    {
                        if (_orders.ContainsKey(_request.orderRequest.marketType))
                        {
                            var order = _orders[_request.orderRequest.marketType].orders.First(x => x.Key == item).Value;
                            descriptions.Add($"{order.symbol} {order.price} {order.side}");
                            order = null;
                        }
                    }
                }

                return descriptions.Join();
            }

            return null;
        }
    }
}
