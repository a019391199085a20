using TorviNex.Commands.Messages;
using TorviNex.Messangers;
using TorviNex.Types;
using TorviNex.Types.Enums;
using TorviNex.Utils;
using System.Text;

namespace TorviNex.Commands
{
    public class CommandPositions : Command
    {
        public CommandPositions(BotController manager, SelectedProfiles? selectedProfiles = null) : base(CommandType.MENU, manager)
        {
            _steps = new([Command.StepType.PROFILE]);
            if (selectedProfiles != null)
            {
                _selectedProfiles.Rewrite(selectedProfiles);
                _steps.Set(StepType.CONFIRM);
            }
        }

        private string Text()
        {
            StringBuilder builder = new(ChatMessages.HeaderItem(ChatMessages.FieldPositions));
            builder.Append(InputItem(ChatMessages.FieldProfiles, _selectedProfiles.ProfileNames, StepType.PROFILE));
            builder.Append('\n');
            return builder.ToString();
        }

        public override MessageData Message()
        {
            string text = Text();
            MessageData message = _steps.CurrentStep.Value switch
            {
                StepType.PROFILE => ChatMessages.SelectProfiles(_selectedProfiles, ProfileManager),
                StepType.CONFIRM => ChatMessages.MessageConfirm,
                StepType.REPEAT => ChatMessages.MessageRepeatMessage,
                _ => ChatMessages.MessageBadRequest
            };
            return ChatMessages.AddDescription(text, message);
        }

        protected override MessageData ExecuteMessage()
        {
            if (_selectedProfiles.profiles.IsNullOrEmpty())
            {
                _steps.Set(StepType.PROFILE);
                return Error();
            }
            RequestsManager.SendToCore(_selectedProfiles.FirstExchangeType, CommandType.GET_POSITIONS, Message(), LastMessageId, SelectedProfilesName, _cancellation);
            return Message();
        }
    }
}
