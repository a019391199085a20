/*
 * Runs a chat dialog that lets the user pick one profile and a market, then toggle any number of
 * that profile's take-profit/stop-loss orders and apply a cancel, panic, join or split action to
 * them. Picking a profile reloads the orders from the profile's services controller into a
 * per-market cache. Toggling orders keeps two lists in step: _selectedTPSL holds the ids and
 * _request holds the items. ExecuteMessage checks the profile, the selection and the action in
 * that order, then sends either the whole list or an id-keyed dictionary to the core.
 */
using System.Collections.Concurrent;
using System.Text;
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

namespace TorviNex.Commands;

public class CommandTPSLAction : Command
{
    /// <summary>
    /// UNKNOWN blocks execution. The other four values map one-to-one onto the TPSL_* core
    /// commands.
    /// </summary>
    public enum ActionType : byte
    {
        UNKNOWN,
        CANCEL,
        PANIC,
        JOIN,
        SPLIT
    }

    private ActionType _action;
    private MarketType _market;
    /// <summary>
    /// Orders loaded for the chosen profile, grouped by market. Each market of the profile's
    /// exchange gets a list when the profile is picked.
    /// </summary>
    private ConcurrentDictionary<MarketType, TPSLInfoListData> _tpslList = new();
    /// <summary>
    /// Ids of the toggled orders as text. This list mirrors _request.infoData, which holds the same
    /// orders as objects.
    /// </summary>
    private List<string> _selectedTPSL = new();
    private TPSLInfoListData _request = new();

    public CommandTPSLAction(BotController manager) : base(CommandType.MENU_ORDER, manager, true)
    {
        _steps = new(new[]
        {
            StepType.PROFILE,
            StepType.MARKET,
            StepType.TPSL,
            StepType.ACTION
        });

        _action = ActionType.CANCEL;
        _market = MarketType.FUTURES;
        // Starts with no profile selected. Execution is therefore refused until the user picks
        // one.
        _selectedProfiles.profiles.Clear();
    }

    private string Text()
    {
        string TPSL()
        {
            StringBuilder config = new();

            // Each selected order shows its value as qty times entryPrice, for example 2 × 50 =
            // 100, together with its TP and SL on/off flags.
            foreach (var item in _request.infoData)
                config.Append($"{item.symbol} | {ChatMessages.FieldOrder}: {item.qty * item.entryPrice} | TP: {ChatMessages.Translate(item.takeProfitSettings.isOn)}, SL: {ChatMessages.Translate(item.stopLossSettings.isOn)}");

            return config.ToString();
        }

        var builder = new StringBuilder(ChatMessages.HeaderItem(ChatMessages.FieldGetTPSL));
        builder.Append(InputItem(ChatMessages.FieldProfile, _selectedProfiles.ProfileNames, StepType.PROFILE));
        builder.Append(InputItem(ChatMessages.FieldMarket, ChatMessages.Translate(_market, _selectedProfiles.FirstExchangeType), StepType.MARKET));
        builder.Append(InputItem(ChatMessages.FieldOrder, TPSL(), StepType.TPSL));
        builder.Append(InputItem(ChatMessages.FieldAction, ChatMessages.Translate(_action), StepType.ACTION));
        builder.Append('\n');

        return builder.ToString();
    }

    protected override MessageData HandleMessage(string text)
    {
        string error = string.Empty;
        bool success =  ((Func<bool>)(_steps.CurrentStep.Value switch
        {
            StepType.PROFILE => () =>
            {
                if (text.IsNullOrEmpty())
                    return false;

                // Only one profile is selected. A successful pick discards all cached and selected
                // orders, seeds an empty list for every market of the profile's exchange, and then
                // reloads the orders.
                if (_selectedProfiles.TrySelectProfile(text, ProfileManager.Profiles) && ProfileManager.TryGetServicesController(text, out ServicesController? controller))
                {
                    _tpslList.Clear();
                    _request.infoData.Clear();
                    _selectedTPSL.Clear();

                    foreach (var item in ExchangeManager.GetExchange(_selectedProfiles.FirstExchangeType).Markets)
                        _tpslList.TryAdd(item, new());

                    LoadTPSL(controller);
                    return true;
                }

                return false;
            },
            StepType.MARKET => () => text.TryParse(out _market),
            StepType.TPSL => () =>
            {
                // The reply is an order id that acts as a toggle. An already selected id is
                // removed from both lists. Otherwise the id is looked up in the current market's
                // orders and added to both lists. An unknown id fails the step.
                if (_selectedTPSL.Contains(text))
                {
                    _selectedTPSL.Remove(text);
                    for (int i = 0; i < _request.infoData.Count; i++)
                        if (_request.infoData[i].id.ToString() == text)
                        {
                            _request.infoData.Remove(_request.infoData[i]);
                            return true;
                        }

                    return true;
                }

                if (_tpslList.TryGetValue(_market, out var list))
                    foreach (var item in _tpslList[_market].infoData)
                        if (item.id.ToString() == text)
                        {
                            _selectedTPSL.Add(text);
                            _request.infoData.Add(item);
                            return true;
                        }

                return false;
            },
            StepType.ACTION => () => text.TryParse(out _action),
            _ => () =>
            {
                error = ChatMessages.TextOutOfRequest;
                return false;
            }
        }))();

        if (success == false)
            return Error(error);

        // The TPSL step stays in place after a toggle so several orders can be picked. Every other
        // step advances.
        if (_steps.CurrentStep.Value != StepType.TPSL)
            return NextMessage();

        return Message();
    }

    protected override MessageData ExecuteMessage()
    {
        if (_selectedProfiles.profiles.Count == 0)
        {
            _steps.Set(StepType.PROFILE);
            return Error();
        }

        if (_request.infoData.Count == 0)
        {
            _steps.Set(StepType.TPSL);
            return Error();
        }

        if (_action == ActionType.UNKNOWN)
        {
            _steps.Set(StepType.ACTION);
            return Error();
        }

        // JOIN sends the whole TPSLInfoListData. The other actions send a dictionary keyed by
        // order id. The UNKNOWN arm cannot be reached, because that action has already returned
        // above.
        RequestsManager.SendToCore(_action == ActionType.JOIN ? _request : (object)ListNetworData(_request), _action switch
        {
            ActionType.CANCEL => CommandType.TPSL_CANCEL,
            ActionType.PANIC => CommandType.TPSL_PANIC,
            ActionType.JOIN => CommandType.TPSL_JOIN,
            ActionType.SPLIT => CommandType.TPSL_SPLIT,
            _ => CommandType.UNKNOWN
        }, Message(), LastMessageId, SelectedProfilesName, _cancellation);

        return Message();
    }

    private static Dictionary<string, NetworkData> ListNetworData(TPSLInfoListData data)
    {
        Dictionary<string, NetworkData> dataList = new();
        // Duplicate ids keep only the first item, since TryAdd does not overwrite an existing key.
        data.infoData.ForEach(x => dataList.TryAdd(x.id.ToString(), x));
        return dataList;
    }

    public override MessageData Message()
    {
        string header = Text();
        MessageData body = _steps.CurrentStep.Value switch
        {
            StepType.PROFILE => ChatMessages.SelectProfile(ProfileManager),
            StepType.MARKET => ChatMessages.AvailableMarket(_selectedProfiles.FirstExchangeType, _tpslList),
            StepType.TPSL => ChatMessages.TPSL(_tpslList.TryGetValue(_market, out var tpsl) ? tpsl : new TPSLInfoListData(), _selectedTPSL),
            StepType.ACTION => ChatMessages.MessageTpslAction,
            StepType.CONFIRM => ChatMessages.MessageConfirm,
            StepType.REPEAT => ChatMessages.MessageRepeatMessage,
            _ => ChatMessages.MessageBadRequest
        };

        return ChatMessages.AddDescription(header, body);
    }

    private void LoadTPSL(ServicesController controller)
    {
        // The fetch runs inside LoadInfo with a progress bar that is disposed when the callback
        // ends. A null result leaves every market list empty. The indexer expects each order's
        // market to be one of the keys seeded from the exchange's markets.
        LoadInfo(Text(), (message, messageId) =>
        {
            using ProgressBar progress = new(message, messageId, _botController);
            var info = controller.GetTPSLInfoListData(_cancellation);

            if (info is null)
                return;

            info.infoData.ForEach(x => _tpslList[x.marketType].infoData.Add(x));
        });
    }

    protected override MessageData RepeatMessage()
    {
        // Starts over from the profile step with every order cleared. The market, the action and
        // the selected profile are kept.
        _request.infoData.Clear();
        _selectedTPSL.Clear();
        _tpslList.Clear();
        
        _steps.Set(StepType.PROFILE);

        return Message();
    }
}
