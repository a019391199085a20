using TorviNex.Commands.Managers;
using TorviNex.Commands.Messages;
using TorviNex.Messangers;
using TorviNex.Types;
using TorviNex.Types.Enums;
using TorviNex.Utils;
using LandeRo.Network;
using System.Text;

namespace TorviNex.Commands
{
    public sealed class CommandCoreAction : Command
    {
        private readonly CoreActionData _request;

        public CommandCoreAction(BotController manager, CoreServiceCommand action, SelectedProfiles? selectedProfiles = null) :
            base(CommandType.MENU_CORE, manager, true)
        {
            _steps = new(StepType.PROFILE);
            _request = new()
            {
                Action = action
            };

            if (selectedProfiles != null)
            {
                _selectedProfiles.Rewrite(selectedProfiles);
                _steps.Set(StepType.CONFIRM);
            }
        }

        private string Text()
        {
            string actionName = _request.Action switch
            {
                CoreServiceCommand.RESTART_WITH_UPDATE => ChatMessages.FieldRestart,
                CoreServiceCommand.RESTART => ChatMessages.FieldRestartNoUpdate,
                CoreServiceCommand.RESTART_WITH_CLEAR_ARCHIVE_DATA => ChatMessages.FieldRestartClearArchiveData,
                CoreServiceCommand.RESTART_WITH_CLEAR_ORDERS_CACHE => ChatMessages.FieldRestartClearOrderCache,
                CoreServiceCommand.START => ChatMessages.TextButtonRun,
                _ => ChatMessages.FieldShutDuwn
            };

            StringBuilder sb = new(ChatMessages.HeaderItem(actionName));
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

            RequestsManager manager = RequestsManager;
            CoreActionData request = _request;
            CommandType command;

            switch (_request.Action)
            {
                case CoreServiceCommand.RESTART_WITH_UPDATE:
                    command = CommandType.CORE_RESTART;
                    break;
                case CoreServiceCommand.RESTART:
                    command = CommandType.CORE_RESTART_NO_UPDATE;
                    break;
                case CoreServiceCommand.RESTART_WITH_CLEAR_ARCHIVE_DATA:
                    command = CommandType.CORE_RESTART_CLEAR_ARCHIVE_DATA;
                    break;
                case CoreServiceCommand.RESTART_WITH_CLEAR_ORDERS_CACHE:
                    command = CommandType.CORE_RESTART_CLEAR_ORDERS_CACHE;
                    break;
                case CoreServiceCommand.START:
                    command = CommandType.START_CORE;
                    break;
                default:
                    command = CommandType.CORE_SHUTDOWN;
                    break;
            }
            manager.SendToCore(request, command, Message(), LastMessageId, SelectedProfilesName, _cancellation);
            return Message();
        }
    }
}
