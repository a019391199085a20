/*
 * Runs a chat dialog that builds an order request one field at a time and then sends it to the
 * core. The constructor fixes the step order. It then either starts from defaults or, when given
 * an existing request and profiles, jumps straight to confirmation. HandleMessage parses each
 * reply into the request field for the current step and then calls NextMessage. NextMessage and
 * BackMessage walk the step list and skip steps that the order type or the TP/SL switches make
 * irrelevant. Message shows the running summary from Text with the prompt for the current step,
 * and ExecuteMessage checks symbol, size and price before handing the request to RequestsManager.
 */
using TorviNex.Commands.Messages;
using TorviNex.Commands.Managers;
using TorviNex.Messangers;
using TorviNex.StaticServices;
using TorviNex.Types;
using TorviNex.Types.Enums;
using TorviNex.Utils;
using LandeRo.Network;
using LandeRo.Structs;
using LandeRo.Types;
using System.Collections.Concurrent;
using System.Text;

namespace TorviNex.Commands
{
    /// <summary>
    /// Every handler here reads and moves the same _steps cursor inherited from Command, together
    /// with _selectedProfiles, _firstStep and _cancellation.
    /// </summary>
    public sealed class CommandAddOrder: Command
    {
        /// <summary>
        /// The reference never changes after construction; each step writes straight into its
        /// fields through out arguments.
        /// </summary>
        private readonly OrderRequestData _request;
        /// <summary>
        /// Last quote looked up for the chosen symbol, null until a lookup succeeds; it is the base
        /// for converting order value to quantity and for the price distance shown in the summary.
        /// </summary>
        private SymbolPrice? _symbolPrice;
        public CommandAddOrder(BotController manager, OrderRequestData? requestData = null, SelectedProfiles? selectedProfiles = null): base(CommandType.MENU_ORDER, manager)
        {
            // Default next and back move by one position in this exact order, so the special cases
            // in NextMessage and BackMessage depend on this sequence, for example
            // STOP_PRICE_PERCENTAGE sitting between ORDER and SYMBOL.
            _steps = new(
                Command.StepType.PROFILE,
                Command.StepType.MARKET,
                Command.StepType.SIDE,
                Command.StepType.ORDER,
                Command.StepType.STOP_PRICE_PERCENTAGE,
                Command.StepType.SYMBOL,
                Command.StepType.ORDER_SIZE,
                Command.StepType.PRICE,
                Command.StepType.TAKE_IS_ON,
                Command.StepType.TAKE_PERCENTAGE,
                Command.StepType.TAKE_ORDER,
                Command.StepType.TAKE_IS_ICEBERG,
                Command.StepType.TAKE_USE_AUTO_PRICE_DOWN,
                Command.StepType.TAKE_AUTO_PRICE_DOWN_TIMER,
                Command.StepType.TAKE_AUTO_PRICE_DOWN_STEP,
                Command.StepType.TAKE_AUTO_PRICE_DOWN_LIMIT,
                Command.StepType.STOP_LOSS_IS_ON,
                Command.StepType.STOP_LOSS_PERCENTAGE,
                Command.StepType.STOP_LOSS_SPREAD,
                Command.StepType.STOP_LOSS_DELAY,
                Command.StepType.STOP_LOSS_ORDER,
                Command.StepType.STOP_LOSS_TRAILING_IS_ON,
                Command.StepType.STOP_LOSS_TRAILING_SPREAD
                );

            // A supplied request is used as is. Otherwise defaults are a futures limit buy with TP
            // at 1.5% and SL at 3%, both on; symbol, qty and price stay empty until the SYMBOL
            // step fills them.
            _request = requestData ?? new()
            {
                marketType = MarketType.FUTURES,
                orderSideType = OrderSideType.BUY, //выбор покупки или продажи
                symbol = null, //Пара BTCUSDT, ETHUSDT и так далее.
                qty = default, //Количество монет к покупке
                price = default,
                orderSettings = new()
                {
                    clientOrderType = ClientOrderType.LIMIT,
                    isIceberg = false,
                    stopPricePercentage = 3f
                },
                takeProfitSettings = new()
                {
                    isOn = true,
                    percentage = 1.5f,
                    orderType = OrderType.LIMIT,
                    autoPriceDownTimer = 0.5f,
                    autoPriceDownStep = 0.5f,
                    autoPriceDownLimit = 0.2f
                },
                stopLossSettings = new()
                {
                    isOn = true,
                    percentage = 3f,
                    spread = 1,
                    stopLossDelay = 0,
                    orderType = OrderType.MARKET,
                    trailingSpread = 0.5f
                }
            };

            // Both arguments are needed to resume an existing request: the quote is refreshed for
            // its exchange and symbol and the dialog opens on CONFIRM. The TryGetPrice result is
            // ignored, so _symbolPrice can stay null, and ExecuteMessage then sends the user back
            // to SYMBOL.
            if(requestData != null && selectedProfiles != null)
            {
                ExchangeManager.GetExchange(_request.exchangeType).TryGetPrice(_request.symbol, _request.marketType, out _symbolPrice);
                _selectedProfiles.Rewrite(selectedProfiles);
                _steps.Set(Command.StepType.CONFIRM);
            }
        }

        /// <summary>
        /// Builds the summary tree, passing a StepType with each row; rows that do not apply to the
        /// current settings are left out.
        /// </summary>
        private string Text()
        {
            StringBuilder sb = new(ChatMessages.HeaderItem(ChatMessages.FieldAddOrder));
            sb.Append(InputItem(ChatMessages.FieldOrderDetails));
            Extensions.Append(sb, new[] { ChatMessages.TreeItem, InputItem(ChatMessages.FieldProfile, _selectedProfiles.ProfileNames, StepType.PROFILE) });
            Extensions.Append(sb, new[] { ChatMessages.TreeItem, InputItem(ChatMessages.FieldMarket, ChatMessages.Translate(_request.marketType, _selectedProfiles.FirstExchangeType), StepType.MARKET) });
            Extensions.Append(sb, new[] { ChatMessages.TreeItem, InputItem(ChatMessages.FieldSide, ChatMessages.Translate(_request.orderSideType), StepType.SIDE) });
            Extensions.Append(sb, new[] { ChatMessages.TreeItem, InputItem(ChatMessages.FieldOrderType, ChatMessages.Translate(_request.orderSettings.clientOrderType), StepType.ORDER)});
            // The stop-price percentage matters only for STOP_LIMIT orders, which is also why
            // NextMessage skips that step for every other type.
            if (_request.orderSettings.clientOrderType == ClientOrderType.STOP_LIMIT)
            {
                sb.Append(ChatMessages.TreeItem + InputItem(ChatMessages.FieldStopPricePercentage, $"{_request.orderSettings.stopPricePercentage}%", StepType.STOP_PRICE_PERCENTAGE));
            }
            sb.Append(ChatMessages.TreeItem + InputItem(ChatMessages.FieldSymbol, StringSymbolPrice(), StepType.SYMBOL));
            // OCO orders have no price row, so the size row becomes the last branch of the tree.
            sb.Append((_request.orderSettings.clientOrderType == ClientOrderType.OCO ? ChatMessages.TreeLast : ChatMessages.TreeItem) + InputItem(ChatMessages.FieldOrderSize, StringQuantityPrice(), StepType.ORDER_SIZE));
            if(_request.orderSettings.clientOrderType != ClientOrderType.OCO)
            {
                sb.Append(ChatMessages.TreeLast + InputItem(ChatMessages.FieldPrice, StringDistance(), StepType.PRICE));
            }

            // When TP is off, its whole block is hidden, including the "use" switch itself.
            if(_request.takeProfitSettings.isOn)
            {
                //TP
                sb.Append(InputItem("\n" + ChatMessages.FieldTP));
                sb.Append(ChatMessages.TreeItem + InputItem(ChatMessages.FieldUse, ChatMessages.Translate(_request.takeProfitSettings.isOn), StepType.TAKE_IS_ON));
                sb.Append(ChatMessages.TreeItem + InputItem(ChatMessages.FieldPercentage, $"{_request.takeProfitSettings.percentage}%", StepType.TAKE_PERCENTAGE));
                sb.Append(ChatMessages.TreeItem + InputItem(ChatMessages.FieldOrderType, ChatMessages.Translate(_request.takeProfitSettings.orderType), StepType.TAKE_ORDER));
                sb.Append(ChatMessages.TreeLast + InputItem(ChatMessages.FieldUseIceberg, ChatMessages.Translate(_request.takeProfitSettings.isIceberg), StepType.TAKE_IS_ICEBERG));
            }

            // The auto-price-down block needs both switches on, matching NextMessage, which skips
            // its three settings when either is off.
            if(_request.takeProfitSettings.useAutoPriceDown && _request.takeProfitSettings.isOn)
            {
                sb.Append(InputItem("\n" + ChatMessages.FieldTPAutoPriceDown));
                Extensions.Append(sb, new[] { ChatMessages.TreeItem, InputItem(ChatMessages.FieldUse, ChatMessages.Translate(_request.takeProfitSettings.useAutoPriceDown), StepType.TAKE_USE_AUTO_PRICE_DOWN) });
                sb.Append(ChatMessages.TreeItem + InputItem(ChatMessages.FieldTimer, $"{_request.takeProfitSettings.autoPriceDownTimer}{ChatMessages.TextSecond}", StepType.TAKE_AUTO_PRICE_DOWN_TIMER));
                sb.Append(ChatMessages.TreeItem + InputItem(ChatMessages.FieldStep, $"{_request.takeProfitSettings.autoPriceDownStep}%", StepType.TAKE_AUTO_PRICE_DOWN_STEP));
                sb.Append(ChatMessages.TreeLast + InputItem(ChatMessages.FieldLimit, $"{_request.takeProfitSettings.autoPriceDownLimit}%", StepType.TAKE_AUTO_PRICE_DOWN_LIMIT));

            }

            if(_request.stopLossSettings.isOn)
            {
                //SL
                sb.Append(InputItem("\n" + ChatMessages.FieldSL));
                sb.Append(ChatMessages.TreeItem + InputItem(ChatMessages.FieldUse, ChatMessages.Translate(_request.stopLossSettings.isOn), StepType.STOP_LOSS_IS_ON));
                sb.Append(ChatMessages.TreeItem + InputItem(ChatMessages.FieldPercentage, $"{_request.stopLossSettings.percentage}%", StepType.STOP_LOSS_PERCENTAGE));
                sb.Append(ChatMessages.TreeItem + InputItem(ChatMessages.FieldSpread, $"{_request.stopLossSettings.spread}%", StepType.STOP_LOSS_SPREAD));
                sb.Append(ChatMessages.TreeItem + InputItem(ChatMessages.FieldDelay, $"{_request.stopLossSettings.stopLossDelay}{ChatMessages.TextSecond}", StepType.STOP_LOSS_DELAY));
                sb.Append(ChatMessages.TreeLast + InputItem(ChatMessages.FieldOrderType, ChatMessages.Translate(_request.stopLossSettings.orderType), StepType.STOP_LOSS_ORDER));
            }

            // The trailing block appears only while stop loss itself is on.
            if(_request.stopLossSettings.tralingIsOn && _request.stopLossSettings.isOn)
            {
                sb.Append(InputItem("\n" + ChatMessages.FieldTrailing));
                Extensions.Append(sb, new[] { ChatMessages.TreeItem, InputItem(ChatMessages.FieldUse, ChatMessages.Translate(_request.stopLossSettings.tralingIsOn), StepType.STOP_LOSS_TRAILING_IS_ON) });
                sb.Append(ChatMessages.TreeLast + InputItem(ChatMessages.FieldSpread, $"{_request.stopLossSettings.trailingSpread}%", StepType.STOP_LOSS_TRAILING_SPREAD));
            }

            sb.Append('\n');
            return sb.ToString();
        }

        public enum DetailsType : byte
        {
            PROFILES, ORDER, TP, SL
        }
        /// <summary>
        /// Re-renders the full summary each time, so values changed in earlier steps show up next
        /// to the prompt for the current step.
        /// </summary>
        public override MessageData Message()
        {
            string detailsText = Text();

            // CONFIRM and REPEAT are not in the step list but still get prompts, and any other
            // step falls back to a bad-request message.
            MessageData messageData = _steps.CurrentStep.Value switch
            {
                Command.StepType.PROFILE => ChatMessages.SelectProfiles(_selectedProfiles, ProfileManager),
                Command.StepType.MARKET => ChatMessages.MessageMarketEdit(_selectedProfiles.FirstExchangeType),
                Command.StepType.SIDE => ChatMessages.MessageSide,
                Command.StepType.ORDER => ChatMessages.MessageOrder,
                Command.StepType.STOP_PRICE_PERCENTAGE => ChatMessages.MessageStopPricePercentage,
                Command.StepType.SYMBOL => ChatMessages.MessageOrderSymbol,
                Command.StepType.ORDER_SIZE => ChatMessages.MessageOrderSize,
                Command.StepType.PRICE => ChatMessages.MessagePrice,
                Command.StepType.TAKE_IS_ON => ChatMessages.MessageTakeIsOn,
                Command.StepType.TAKE_PERCENTAGE => ChatMessages.MessageTakePercentage,
                Command.StepType.TAKE_ORDER => ChatMessages.MessageTPOrder,
                Command.StepType.TAKE_IS_ICEBERG => ChatMessages.MessageTPIsIceberg,
                Command.StepType.TAKE_USE_AUTO_PRICE_DOWN => ChatMessages.MessageTPUseAutoPriceDown,
                Command.StepType.TAKE_AUTO_PRICE_DOWN_TIMER => ChatMessages.MessageTPAutoPriceDownTimer,
                Command.StepType.TAKE_AUTO_PRICE_DOWN_STEP => ChatMessages.MessageTPAutoPriceDownStep,
                Command.StepType.TAKE_AUTO_PRICE_DOWN_LIMIT => ChatMessages.MessageTPAutoPriceDownLimit,
                Command.StepType.STOP_LOSS_IS_ON => ChatMessages.MessageSLIsOn,
                Command.StepType.STOP_LOSS_PERCENTAGE => ChatMessages.MessageSLPercentage,
                Command.StepType.STOP_LOSS_SPREAD => ChatMessages.MessageSLSpread,
                Command.StepType.STOP_LOSS_DELAY => ChatMessages.MessageSLDelay,
                Command.StepType.STOP_LOSS_ORDER => ChatMessages.MessageSLOrder,
                Command.StepType.STOP_LOSS_TRAILING_IS_ON => ChatMessages.MessageSLTrailingIsOn,
                Command.StepType.STOP_LOSS_TRAILING_SPREAD => ChatMessages.MessageSLTrailingSpread,
                Command.StepType.CONFIRM => ChatMessages.MessageConfirmEdit,
                Command.StepType.REPEAT => ChatMessages.MessageRepeatMessage,
                _ => ChatMessages.MessageBadRequest
            };

            return ChatMessages.AddDescription(detailsText, messageData);
        }

        /// <summary>
        /// Section keywords are checked first, then the reply is parsed as the value for the
        /// current step.
        /// </summary>
        protected override MessageData HandleMessage(string? text)
        {
            // The null-forgiving operator assumes the caller never passes null. Because the match
            // is case-insensitive and runs before parsing, a reply such as "tp" or "Edit" is
            // always taken as a keyword.
            switch(text!.ToUpper())
            {
                case "EDIT":
                    string detailsText = Text();
                    return ChatMessages.AddDescription(detailsText, ChatMessages.MessageOrderDetails);
                // "ORDER" opens the order section at MARKET, its first field, not at the ORDER
                // step of the same name.
                case "ORDER":
                    _steps.Set(Command.StepType.MARKET);
                    return Message();
                case "TP":
                    _steps.Set(Command.StepType.TAKE_IS_ON);
                    return Message();
                case "SL":
                    _steps.Set(Command.StepType.STOP_LOSS_IS_ON);
                    return Message();
                case "PROFILES":
                    _steps.Set(_firstStep);
                    return Message();
            }

            string? error = null;
            // Each case yields a closure, so nothing is parsed until func() runs below; Validator
            // writes the parsed value directly into _request.
            Func<bool> func = _steps.CurrentStep.Value switch
            {
                Command.StepType.PROFILE => () => {
                    // The selection is rejected when the named profiles span different exchanges,
                    // since the later lookups use only the first exchange type.
                    _selectedProfiles.AddList(text, ProfileManager.Profiles, out var differenceExchanges, out var different1);
                    if(differenceExchanges != null && differenceExchanges.Any())
                    {
                        error = ChatMessages.DifferenExchanges(string.Join(", ", differenceExchanges.Select(x => x.Name)));
                        return false;
                    }
                    return true;
                },
                Command.StepType.MARKET => () => Validator.TryParse(text, out _request.marketType),
                Command.StepType.SYMBOL => () => {
                    // The symbol stored is the one returned with the quote, not the raw reply
                    // text.
                    if(ExchangeManager.GetExchange(_selectedProfiles.FirstExchangeType).TryGetPrice(text, _request.marketType, out _symbolPrice) && _symbolPrice != null )
                    {
                        _request.symbol = _symbolPrice.Symbol;
                        // Choosing a symbol presets an order worth 100 in quote terms at the
                        // current price. For example, at a price of 25000, qty = 100 / 25000 =
                        // 0.004, and the limit price starts at the market price.
                        _request.qty = 100 / _symbolPrice.Price;
                        _request.price = _symbolPrice.Price;
                        return true;
                    }
                    return false;
                },
                Command.StepType.SIDE => () => Validator.TryParse(text, out _request.orderSideType),
                Command.StepType.PRICE => () => Validator.TryParse(text, out _request.price),
                Command.StepType.ORDER => () => Validator.TryParse(text, out _request.orderSettings.clientOrderType),
                Command.StepType.STOP_PRICE_PERCENTAGE => () => Validator.TryParse(text, out _request.orderSettings.stopPricePercentage), //%
                Command.StepType.ORDER_SIZE => () => {
                    // Size is entered as a value and needs a price to convert, so without a quote
                    // the cursor is moved back to SYMBOL and the reply is rejected.
                    if(_symbolPrice == null)
                    {
                        _steps.Set(Command.StepType.SYMBOL);
                        return false;
                    }
                    if(Validator.TryParse(text, out decimal size))
                    {
                        // For example, entering 50 at a price of 25000 gives qty = 50 / 25000 =
                        // 0.002.
                        _request.qty = size / _symbolPrice.Price;
                        return true;
                    }
                    return false;
                },
                Command.StepType.TAKE_IS_ON => () => Validator.TryParse(text, out _request.takeProfitSettings.isOn),
                Command.StepType.TAKE_PERCENTAGE => () => Validator.TryParse(text, out _request.takeProfitSettings.percentage, false),//%
                Command.StepType.TAKE_ORDER => () => Validator.TryParse(text, out _request.takeProfitSettings.orderType),
                Command.StepType.TAKE_IS_ICEBERG => () => Validator.TryParse(text, out _request.takeProfitSettings.isIceberg),
                Command.StepType.TAKE_USE_AUTO_PRICE_DOWN => () => Validator.TryParse(text, out _request.takeProfitSettings.useAutoPriceDown),
                Command.StepType.TAKE_AUTO_PRICE_DOWN_TIMER => () => Validator.TryParse(text, out _request.takeProfitSettings.autoPriceDownTimer), //сек
                Command.StepType.TAKE_AUTO_PRICE_DOWN_STEP => () => Validator.TryParse(text, out _request.takeProfitSettings.autoPriceDownStep), //%
                Command.StepType.TAKE_AUTO_PRICE_DOWN_LIMIT => () => Validator.TryParse(text, out _request.takeProfitSettings.autoPriceDownLimit), //%
                Command.StepType.STOP_LOSS_IS_ON => () => Validator.TryParse(text, out _request.stopLossSettings.isOn),
                Command.StepType.STOP_LOSS_PERCENTAGE => () => Validator.TryParse(text, out _request.stopLossSettings.percentage),
                Command.StepType.STOP_LOSS_SPREAD => () => Validator.TryParse(text, out _request.stopLossSettings.spread, false),
                Command.StepType.STOP_LOSS_DELAY => () => Validator.TryParse(text, out _request.stopLossSettings.stopLossDelay), //сек
                Command.StepType.STOP_LOSS_ORDER => () => Validator.TryParseSL(text, out _request.stopLossSettings.orderType),
                Command.StepType.STOP_LOSS_TRAILING_IS_ON => () => Validator.TryParse(text, out _request.stopLossSettings.tralingIsOn),
                Command.StepType.STOP_LOSS_TRAILING_SPREAD => () => Validator.TryParse(text, out _request.stopLossSettings.trailingSpread), //%
                _ => () => { error = ChatMessages.TextOutOfRequest; return false; }, 
            };

            // On a failed parse the cursor stays put, unless ORDER_SIZE moved it to SYMBOL, and an
            // error reply is returned.
            if(!func())
            {
                return Error(null);
            }

            // A valid reply advances the dialog. On the first step the same prompt is rendered
            // again instead.
            if(_steps.CurrentStep.Key != _firstStep)
            {
                return NextMessage();
            }
            else
            {
                return Message();
            }
        }

        /// <summary>
        /// Each failed check moves the cursor to the step that can fix it before returning an
        /// error, so the user lands on the missing field.
        /// </summary>
        protected override MessageData ExecuteMessage() 
        {
            if(string.IsNullOrEmpty(_request.symbol) || _symbolPrice == null)
            {
                _steps.Set(Command.StepType.SYMBOL);
                return Error(null);
            }

            // The order value is rounded down to three decimals before checking it is positive.
            // For example, qty 0.00001 at 25000 gives 0.25, which passes; qty 0.00000001 gives
            // 0.00025, which rounds to 0 and fails.
            if(Math.Round(_request.qty * _symbolPrice.Price, 3, MidpointRounding.ToNegativeInfinity) <= 0)
            {
                _steps.Set(Command.StepType.ORDER_SIZE);
                return Error(null);
            }

            // OCO orders skip the PRICE step, so a zero price is accepted only for them.
            if(_request.price == 0 && _request.orderSettings.clientOrderType != ClientOrderType.OCO)
            {
                _steps.Set(Command.StepType.PRICE);
                return Error(null);
            }

            // The current rendered message goes along with the request, the last message id, the
            // profile names and the cancellation token, and the same message is returned to the
            // chat.
            RequestsManager.SendToCore(_request, CommandType.ADD_ORDER, Message(), LastMessageId, SelectedProfilesName, _cancellation);
            return Message();
        }

        /// <summary>
        /// Mirrors NextMessage so that going back lands on the step the user last actually saw, not
        /// on a skipped one.
        /// </summary>
        protected override MessageData BackMessage()
        {
            Command.StepType newStep;

            switch(_steps.CurrentStep.Value)
            {
                // Non-STOP_LIMIT orders never visit STOP_PRICE_PERCENTAGE, so back from SYMBOL
                // goes to ORDER.
                case Command.StepType.SYMBOL:
                    if(_request.orderSettings.clientOrderType != ClientOrderType.STOP_LIMIT)
                    { 
                        newStep = Command.StepType.ORDER;
                        break;
                    }
                    goto default;
                // OCO orders skipped PRICE going forward, so back from TAKE_IS_ON returns to
                // ORDER_SIZE.
                case Command.StepType.TAKE_IS_ON:
                    if(_request.orderSettings.clientOrderType == ClientOrderType.OCO)
                    {
                        newStep = Command.StepType.ORDER_SIZE;
                        break;
                    }
                    goto default;
                // With SL on but trailing off, the last visited step was the trailing switch. With
                // both off, it was the SL switch. With trailing on, the default step back is used.
                case Command.StepType.CONFIRM:
                    if(!_request.stopLossSettings.tralingIsOn && _request.stopLossSettings.isOn)
                    {
                        newStep = Command.StepType.STOP_LOSS_TRAILING_IS_ON;
                        break;
                    }
                    if(!_request.stopLossSettings.tralingIsOn && !_request.stopLossSettings.isOn)
                    {
                        newStep = Command.StepType.STOP_LOSS_IS_ON;
                        break;
                    }
                    goto default;
                // Back from the SL switch depends on how much of the TP section was shown. With TP
                // off it goes to the TP switch; with TP on but auto price down off it goes to the
                // auto-price-down switch; otherwise it takes one step back.
                case Command.StepType.STOP_LOSS_IS_ON:
                    if(!_request.takeProfitSettings.useAutoPriceDown && !_request.takeProfitSettings.isOn)
                    {
                        newStep = Command.StepType.TAKE_IS_ON;
                        break;
                    }
                    if(!_request.takeProfitSettings.useAutoPriceDown && _request.takeProfitSettings.isOn)
                    {
                        newStep = Command.StepType.TAKE_USE_AUTO_PRICE_DOWN;
                        break;
                    }
                    goto default;

                // Moves the cursor one position back in the step list and reads the step now under
                // it.
                default:
                    _steps -= 1;
                    newStep = _steps.CurrentStep.Value;
                    break;
            }

            // Set is also called after the default move, so every path ends with the cursor on
            // newStep.
            _steps.Set(newStep);

            return Message();
        }

        /// <summary>
        /// The default moves one position forward in the step list, and the cases below jump over
        /// steps whose settings are not used.
        /// </summary>
        protected override MessageData NextMessage()
        {
            Command.StepType newStep;

            switch(_steps.CurrentStep.Value)
            {
                // Only STOP_LIMIT orders stop at STOP_PRICE_PERCENTAGE; every other type goes
                // straight from ORDER to SYMBOL.
                case Command.StepType.ORDER:
                    if(_request.orderSettings.clientOrderType != ClientOrderType.STOP_LIMIT) 
                    {
                        newStep = Command.StepType.SYMBOL;
                        break;
                    }
                    goto default;
                // OCO orders have no price, so PRICE is skipped.
                case Command.StepType.ORDER_SIZE:
                    if(_request.orderSettings.clientOrderType == ClientOrderType.OCO)
                    {
                        newStep = Command.StepType.TAKE_IS_ON;
                        break;
                    }
                    goto default;

                // With TP off, all remaining TP settings are skipped and the dialog moves on to
                // stop loss.
                case Command.StepType.TAKE_IS_ON:
                    if(!_request.takeProfitSettings.isOn)
                    {
                        newStep = Command.StepType.STOP_LOSS_IS_ON;
                        break;
                    }
                    goto default;
                // With auto price down off, its timer, step and limit are skipped.
                case Command.StepType.TAKE_USE_AUTO_PRICE_DOWN:
                    if(!_request.takeProfitSettings.useAutoPriceDown)
                    {
                        newStep = Command.StepType.STOP_LOSS_IS_ON;
                        break;
                    }
                    goto default;
                // With stop loss off, the dialog goes straight to confirmation, skipping the SL
                // and trailing settings.
                case Command.StepType.STOP_LOSS_IS_ON:
                    if(!_request.stopLossSettings.isOn)
                    {
                        newStep = Command.StepType.CONFIRM;
                        break;
                    }
                    goto default;
                // With trailing off, its spread is skipped and the dialog goes to confirmation.
                case Command.StepType.STOP_LOSS_TRAILING_IS_ON:
                    if(!_request.stopLossSettings.tralingIsOn)
                    {
                        newStep = Command.StepType.CONFIRM;
                        break;
                    }
                    goto default;


                // Moves the cursor one position forward and reads the step now under it.
                default:
                    _steps += 1;
                    newStep = _steps.CurrentStep.Value;
                    break;
            }

            _steps.Set(newStep);

            return Message();
        }

        /// <summary>
        /// Returns null until a symbol with a positive quote is known, which leaves the SYMBOL row
        /// without a value; the price is shown to four decimals.
        /// </summary>
        private string? StringSymbolPrice()
        {
            if(_symbolPrice != null && !string.IsNullOrEmpty(_request.symbol) && _symbolPrice.Price > 0)
            {
                return $"{_request.symbol.ToUpper()}  [{ChatMessages.FieldCurrentPrice}: {Math.Round(_symbolPrice.Price, 4)}]";
            }
            return null;
        }

        /// <summary>
        /// Shows the order value from StringQuantity next to the coin quantity rounded to four
        /// decimals, for example "100  [..: 0.004]".
        /// </summary>
        private string? StringQuantityPrice()
        {
            if(_request.qty > 0)
            {
                return $"{StringQuantity()}  [{ChatMessages.FieldQuantity}: {Math.Round(_request.qty, 4)}]";
            }
            return null;
        }
        private string? StringDistance()
        {
            if(_symbolPrice != null && !string.IsNullOrEmpty(_symbolPrice.Symbol) && _symbolPrice.Price > 0 && _request.price > 0)
            {
                // Distance of the order price from the current price in percent. For example,
                // 25500 against 25000 gives 25500 * 100 / 25000 - 100 = 2.00%, and 24500 gives
                // -2.00%.
                return $"{_request.price}  [{ChatMessages.FieldDistance}: {Math.Round(_request.price * 100 / _symbolPrice.Price - 100, 2)}%]";
            }
            return null;
        }

        /// <summary>
        /// Turns the quantity back into an order value at the current quote, rounded to three
        /// decimals. For example, 0.004 * 25000 = 100.
        /// </summary>
        private string? StringQuantity()
        {
            if(_symbolPrice != null && !string.IsNullOrEmpty(_symbolPrice.Symbol) && _symbolPrice.Price > 0)
            {
                return $"{Math.Round(_request.qty * _symbolPrice.Price, 3)}";
            }
            return null;
        }
    }
}
