using TorviNex.Commands.Managers;
using TorviNex.Commands.Messages;
using TorviNex.Messangers;
using TorviNex.Types;
using TorviNex.Types.Enums;
using TorviNex.Utils;
using System.Text;

namespace TorviNex.Commands
{
    public sealed class CommandCoreStatus : Command
    {

        public CommandCoreStatus(BotController manager, SelectedProfiles? selectedProfiles = null) :
            base(CommandType.MENU_CORE, manager, true)
        {
            _steps = new(StepType.PROFILE);

            if (selectedProfiles != null)
            {
                _selectedProfiles.Rewrite(selectedProfiles);
                _steps.Set(StepType.CONFIRM);
            }
        }

        private string Text()
        {
            StringBuilder sb = new(ChatMessages.HeaderItem(ChatMessages.FieldCoreStatus));
            sb.Append(InputItem(ChatMessages.FieldProfile, _selectedProfiles.ProfileNames, StepType.PROFILE));
            sb.Append('\n');
            return sb.ToString();
        }

        public override MessageData Message()
        {
            string text = Text();
            MessageData timeMessage = _steps.CurrentStep.Value switch
            {
                StepType.PROFILE => ChatMessages.SelectProfiles(_selectedProfiles, ProfileManager),
                StepType.CONFIRM => ChatMessages.MessageConfirm,
                StepType.REPEAT => ChatMessages.MessageRepeatMessage,
                _ => ChatMessages.MessageBadRequest,
            };

            return ChatMessages.AddDescription(text, timeMessage);
        }

        protected override MessageData ExecuteMessage()
        {
            if (_selectedProfiles.profiles.IsNullOrEmpty())
            {
                _steps.Set(StepType.PROFILE);
                return Error();
            }
            RequestsManager.SendToCore(default(byte), CommandType.CORE_STATUS, Message(), LastMessageId, SelectedProfilesName, _cancellation);
            return Message();
        }
    }
}
