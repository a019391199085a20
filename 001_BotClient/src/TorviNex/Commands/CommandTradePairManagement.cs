/*
 * Runs a short chat dialog that chooses an exchange, a market and a quote asset, then lists the
 * trading pairs matching that filter. The filter lives in _request and is either filled with
 * defaults and walked step by step or passed in complete, in which case the dialog opens at
 * confirmation. HandleMessage validates each reply against the exchange data, and ExecuteMessage
 * looks up the matching symbols.
 */
using System.Text;
using TorviNex.Commands.Managers;
using TorviNex.Commands.Messages;
using TorviNex.Messangers;
using TorviNex.Types;
using TorviNex.Types.Enums;
using TorviNex.Utils;
using LandeRo.Types;

namespace TorviNex.Commands;

public sealed class CommandTradePairManagement : Command
{
    private readonly TradePairFilterData _request;

    /// <summary>
    /// Without data the dialog starts at EXCHANGE with Gate.io futures and a USDT quote. With data
    /// it jumps straight to CONFIRM using the given filter.
    /// </summary>
    public CommandTradePairManagement(BotController manager, TradePairFilterData? data = null) : base(CommandType.MENU_MANAGEMENT, manager, false, 1)
    {
        _steps = new(new[]
        {
            StepType.EXCHANGE,
            StepType.MARKET,
            StepType.QUOTE
        });

        if (data is null)
            _request = new()
            {
                ExchangeType = ExchangeType.GATE_IO,
                MarketType = MarketType.FUTURES,
                Quote = "USDT"
            };
        else
        {
            _request = data;
            _steps.Set(StepType.CONFIRM);
        }
    }

    private string Text()
    {
        var builder = new StringBuilder(ChatMessages.HeaderItem(ChatMessages.FieldTradePairs));
        builder.Append(InputItem(ChatMessages.FieldExchange, _request.ExchangeType, StepType.EXCHANGE));
        builder.Append(InputItem(ChatMessages.FieldMarket, ChatMessages.Translate(_request.MarketType, _request.ExchangeType), StepType.MARKET));
        builder.Append(InputItem(ChatMessages.FieldQuote, _request.Quote, StepType.QUOTE));
        builder.Append('\n');

        return builder.ToString();
    }

    public override MessageData Message()
    {
        string header = Text();
        MessageData body = _steps.CurrentStep.Value switch
        {
            StepType.EXCHANGE => ChatMessages.MessageExchange,
            StepType.MARKET => ChatMessages.MessageMarket(_request.ExchangeType),
            StepType.QUOTE => ChatMessages.QuotesNames(ExchangeManager.GetQuotesList(_request.ExchangeType, _request.MarketType)),
            StepType.CONFIRM => ChatMessages.MessageConfirm,
            StepType.REPEAT => ChatMessages.MessageRepeatMessage,
            _ => ChatMessages.MessageBadRequest
        };

        return ChatMessages.AddDescription(header, body);
    }

    protected override MessageData HandleMessage(string text)
    {
        string? error = null;
        bool success = ((Func<bool>)(_steps.CurrentStep.Value switch
        {
            StepType.EXCHANGE => () => text.TryParse(out _request.ExchangeType),
            StepType.MARKET => () =>
            {
                // Changing the market clears the quote, because available quotes depend on the
                // market. Execution then refuses to run until a quote is chosen again.
                _request.Quote = string.Empty;
                return text.TryParse(out _request.MarketType);
            },
            StepType.QUOTE => () =>
            {
                // A quote is accepted only if it appears in that exchange's and market's quote
                // list.
                if (ExchangeManager.GetQuotesList(_request.ExchangeType, _request.MarketType).Contains(text))
                {
                    _request.Quote = text;
                    return true;
                }

                return false;
            },
            _ => () =>
            {
                error = ChatMessages.TextOutOfRequest;
                return false;
            }
        }))();

        if (success == false)
            return Error(error);

        return NextMessage();
    }

    protected override MessageData ExecuteMessage()
    {
        // An empty quote sends the dialog back to the QUOTE step.
        if (string.IsNullOrEmpty(_request.Quote))
        {
            _steps.Set(StepType.QUOTE);
            return Error();
        }

        // On success the matching symbols are appended to the current message as one monospace
        // line joined by commas, for example BTCUSDT,ETHUSDT. On failure the dialog shows a
        // callback notice and returns to the QUOTE step.
        if (ExchangeManager.TryGetSymbolsByQuote(_request.ExchangeType, _request.MarketType, _request.Quote, out var symbols))
            return ChatMessages.AddDescription(Message(), ChatMessages.Monospace<string>(string.Join(",", symbols)));

        MessangerHandler.SendCallback(LastCallBackID, "Bad quote asset");
        _steps.Set(StepType.QUOTE);
        return Error("Bad quote asset");
    }
}
