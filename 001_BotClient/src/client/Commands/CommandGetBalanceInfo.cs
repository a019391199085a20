/*
 * Asks for one or more profiles and a market type, then sends a balance request for them to the
 * core. A constructor call given both values starts at confirmation and skips the dialog.
 */
using TorviNex.Commands.Messages;
using TorviNex.Messangers;
using TorviNex.Types;
using TorviNex.Types.Enums;
using TorviNex.Utils;
using LandeRo.Network;
using LandeRo.Types;
using System.Linq;
using System.Text;

namespace TorviNex.Commands
{
    sealed public class CommandGetBalanceInfo : Command
    {
        /// <summary>
        /// Stays UNKNOWN until the market step parses a reply.
        /// </summary>
        private MarketType _marketType = MarketType.UNKNOWN;

        public CommandGetBalanceInfo(BotController manager, MarketType marketType = default, SelectedProfiles selectedProfiles = null) : base(CommandType.MENU_BALANCE, manager)
        {
            _steps = new(
                  StepType.PROFILE,
                  StepType.MARKET);

            // Both values must be given; a preset market without profiles still runs the full
            // dialog.
            if (marketType != default && selectedProfiles != null)
            {
                _marketType = marketType;
                _selectedProfiles.Rewrite(selectedProfiles);
                _steps.Set(StepType.CONFIRM);
            }
        }

        private string Text()
        {
            var text = new StringBuilder(ChatMessages.HeaderItem(ChatMessages.FieldGetBalance));

            text.Append(this.InputItem(ChatMessages.FieldProfile, _selectedProfiles.ProfileNames, StepType.PROFILE));
            text.Append(this.InputItem(ChatMessages.FieldMarket, ChatMessages.Translate(_marketType, _selectedProfiles.FirstExchangeType, false), StepType.MARKET));
            text.Append('\n');

            return text.ToString();
        }

        public override MessageData Message()
        {
            var text = Text();
            MessageData message;

            switch (_steps.CurrentStep.Value)
            {
                case StepType.PROFILE:
                    message = ChatMessages.SelectProfiles(_selectedProfiles, ProfileManager);
                    break;
                case StepType.MARKET:
                    message = ChatMessages.MessageMarket(_selectedProfiles.FirstExchangeType);
                    break;
                case StepType.CONFIRM:
                    message = ChatMessages.MessageConfirm;
                    break;
				case StepType.REPEAT:
                    message = ChatMessages.MessageRepeatMessage;
					break;
                default:
                    message = ChatMessages.MessageBadRequest;
                    break;
            }

            return ChatMessages.AddDescription(text, message);
        }


        protected override MessageData HandleMessage(string text)
        {
            string error = null;

            var func = _steps.CurrentStep.Value switch
            {
                StepType.PROFILE => (System.Func<bool>)(() => 
                {
                    // Adds the named profiles to the selection. Names that match no profile are
                    // joined into one error, such as "a, b".
                    _selectedProfiles.AddList(text, ProfileManager.Profiles, out _, out var incorrectProfiles, false);
                    if (incorrectProfiles is not null && incorrectProfiles.Any())
                    {
                        error = ChatMessages.IncorrectProfiles(string.Join(", ", incorrectProfiles));
                        return false;
                    }
                    return true;
                }),
                StepType.MARKET => (System.Func<bool>)(() => Validator.TryParse(text, out _marketType)),
                _ => () => false
            };

            if (!func.Invoke())
            {
                return Error(error);
            }

			// While the first step is current, the prompt is redrawn instead of advancing, so more
			// profiles can be added before moving on.
			if (_steps.CurrentStep.Key != _firstStep)
			{
                return NextMessage();
			}
            return Message();
        }

        protected override MessageData ExecuteMessage()
        {
            // With no profiles selected, the request is not sent and the dialog returns to the
            // profile step with an error.
            if(_selectedProfiles.profiles.IsNullOrEmpty())
            {
                _steps.Set(StepType.PROFILE);
                return Error();
            }

            // The market type is the payload of the request, and the selected profile names choose
            // its targets.
            RequestsManager.SendToCore(_marketType, CommandType.GET_BALANCE, Message(), LastMessageId, SelectedProfilesName, _cancellation);
            return Message();
        }
    }
}
