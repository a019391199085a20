/*
 * Drives a chat dialog that collects profiles, a market, symbols and a margin type, then sends a
 * margin-type change for each symbol. Message shows the collected values with the current step's
 * prompt, HandleMessage checks each reply and writes it into the shared _request, and
 * ExecuteMessage checks the result and passes per-symbol copies built by ListNetworData to
 * RequestsManager. A constructor given both a request and profiles skips straight to confirmation.
 */
using System.Text;
using TorviNex.Commands.Managers;
using TorviNex.Commands.Messages;
using TorviNex.Messangers;
using TorviNex.Types;
using TorviNex.Types.Enums;
using TorviNex.Utils;
using LandeRo.Network;
using LandeRo.Types;

namespace TorviNex.Commands;

public sealed class CommandModifyMargin : Command
{
    /// <summary>
    /// True only after the user typed "all" at the symbol step; the summary then shows a short
    /// label instead of the joined symbol list.
    /// </summary>
    private bool _addedAllSymbols;
    private readonly ModifyMarginTypeRequestData _request = new();

    public CommandModifyMargin(BotController manager, ModifyMarginTypeRequestData? marginData = null, SelectedProfiles? selectedProfiles = null) : base
    (
        CommandType.MENU_MANAGEMENT,
        manager,
        true,
        2
    )
    {
        // Profiles come first because the market prompt and the symbol lists both use the first
        // selected profile's exchange.
        _steps = new(StepType.PROFILE, StepType.MARKET, StepType.SYMBOL,
            StepType.MARGIN_TYPE);

        // Without prefilled data the request defaults to futures with cross margin.
        _request = marginData ?? new()
        {
            marketType = MarketType.FUTURES,
            marginType = MarginType.CROSS
        };

        if (marginData != null && selectedProfiles != null)
        {
            _selectedProfiles.Rewrite(selectedProfiles);
            _steps.Set(StepType.CONFIRM);
            // Expands "all" at once into every symbol of the request's market on the first
            // profile's exchange; _addedAllSymbols stays false on this path, so the summary lists
            // the symbols themselves.
            if (marginData.symbol.Equals("all", StringComparison.InvariantCultureIgnoreCase))
            {
                _request.symbol = ExchangeManager.GetExchange(_selectedProfiles.FirstExchangeType).GetSymbols(_request.marketType).Join()!;
            }
        }
    }

    private string Text()
    {
        StringBuilder messageBuilder = new(ChatMessages.HeaderItem(ChatMessages.FieldModifyMargin));
        messageBuilder.Append(this.InputItem(ChatMessages.FieldProfile, _selectedProfiles.ProfileNames, StepType.PROFILE));
        messageBuilder.Append(this.InputItem(ChatMessages.FieldMarket, ChatMessages.Translate(_request.marketType, _selectedProfiles.FirstExchangeType), StepType.MARKET));
        messageBuilder.Append(this.InputItem(ChatMessages.FieldSymbol, _addedAllSymbols ? ChatMessages.TextAll : _request.symbol, StepType.SYMBOL));
        messageBuilder.Append(this.InputItem(ChatMessages.FieldMarginType, ChatMessages.Translate(_request.marginType), StepType.MARGIN_TYPE));
        messageBuilder.Append('\n');
        return messageBuilder.ToString();
    }

    public override MessageData Message()
    {
        var parameter = Text();
        MessageData input = _steps.CurrentStep.Value switch
        {
            StepType.PROFILE => ChatMessages.SelectProfiles(_selectedProfiles, ProfileManager),
            StepType.MARKET => ChatMessages.MessageMarketWithoutSPOT(_selectedProfiles.FirstExchangeType),
            StepType.SYMBOL => ChatMessages.MessageSymbols,
            StepType.MARGIN_TYPE => ChatMessages.MessageMarginType,
            StepType.CONFIRM => ChatMessages.MessageConfirm,
            StepType.REPEAT => ChatMessages.MessageRepeatMessage,
            _ => ChatMessages.MessageBadRequest
        };
        return ChatMessages.AddDescription(parameter, input);
    }

    protected override MessageData HandleMessage(string text)
    {
        string? error = null;
        // Each step's validator writes into _request or _selectedProfiles and returns success; on
        // failure it leaves text in error for the Error call below.
        Func<bool> func = _steps.CurrentStep.Value switch
        {
            StepType.PROFILE => () =>
            {
                _selectedProfiles.AddList(text, ProfileManager.Profiles, out var differentExchanges, out _);
                if (differentExchanges != null && differentExchanges.Any())
                {
                    error = ChatMessages.DifferenExchanges(string.Join(", ", differentExchanges.Select(x => x.Name)));
                    differentExchanges = null;
                    return false;
                }

                return true;
            },
            StepType.MARKET => () => Validator.TryParse(text, out _request.marketType),
            StepType.SYMBOL => () =>
            {
                if (text.Equals("all", StringComparison.InvariantCultureIgnoreCase))
                {
                    _addedAllSymbols = true;
                    _request.symbol = ExchangeManager.GetExchange(_selectedProfiles.FirstExchangeType).GetSymbols(_request.marketType).Join()!;

                }
                else
                {
                    _addedAllSymbols = false;
                    // Whatever ValidSymbols returns is stored before bad is checked, so rejected
                    // symbols are reported while the accepted ones stay in the request.
                    _request.symbol = ExchangeManager.ValidSymbols(_selectedProfiles.FirstExchangeType, _request.marketType, text, out HashSet<string>? bad).Join()!;

                    if (bad.Count > 0)
                    {
                        error = ChatMessages.IncorrectSymbols(string.Join(", ", bad));
                        bad = null;
                        return false;
                    }
                }

                return true;
            },
            StepType.MARGIN_TYPE => () => Validator.TryParse(text, out _request.marginType),
            _ => () =>
            {
                error = ChatMessages.TextOutOfRequest;
                return false;
            }
        };
        // On success, advances with NextMessage unless the current step's key equals _firstStep,
        // in which case the screen is redrawn instead.
        return func.Invoke() ? _steps.CurrentStep.Key != _firstStep ? NextMessage() : Message() : Error(error);
    }

    protected override MessageData ExecuteMessage()
    {
        // A prefilled or partly filled command can lack profiles or a symbol; each guard sends the
        // dialog back to the step that supplies the missing value.
        if (_selectedProfiles.profiles.IsNullOrEmpty())
        {
            _steps.Set(StepType.PROFILE);
            return Error();
        }

        if (_request.symbol == null)
        {
            _steps.Set(StepType.SYMBOL);
            return Error();
        }
        RequestsManager.SendToCore(ListNetworData(_request.Serialize(), _request.symbol), CommandType.MODIFY_MARGIN,
            Message(), LastMessageId, SelectedProfilesName, _cancellation);
        return Message();
    }

    /// <summary>
    /// Builds one request per symbol: the list is split on commas and spaces, and each piece gets
    /// its own copy deserialized from the same bytes, so changing one copy's symbol leaves the
    /// others unchanged. Symbols are sent lower-cased but keyed as typed, and TryAdd drops exact
    /// duplicates: "BTCUSDT, ethusdt,BTCUSDT" gives keys BTCUSDT and ethusdt with symbols btcusdt
    /// and ethusdt.
    /// </summary>
    private static Dictionary<string, NetworkData> ListNetworData(byte[] data, string items)
    {
        Dictionary<string, NetworkData> list = new();
        foreach (var layer in items.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries))
        {
            ModifyMarginTypeRequestData dataClone = new();
            dataClone.Deserialize(data);
            dataClone.symbol = layer.ToLower();
            list.TryAdd(layer, dataClone);
        }

        return list;
    }
}
