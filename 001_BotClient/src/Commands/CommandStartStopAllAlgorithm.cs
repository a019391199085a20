using TorviNex.Commands.Messages;
using TorviNex.Messangers;
using TorviNex.Types;
using TorviNex.Types.Enums;
using TorviNex.Utils;
using LandeRo.Network;
using System.Text;

namespace TorviNex.Commands
{
    public sealed class CommandStartStopAllAlgorithm : Command
    {
        private readonly AlgorithmData _request;

        private CommandType CommandType => _request?.actionType == AlgorithmData.ActionType.START_ALL ? CommandType.START_ALL_ALGORITHM : CommandType.STOP_ALL_ALGORITHM;

        public CommandStartStopAllAlgorithm(BotController manager, AlgorithmData.ActionType action, SelectedProfiles? selectedProfiles = null) : base(CommandType.MENU_ALGORITHM, manager, true)
        {
            _steps = new Step(new StepType[] { StepType.PROFILE });
            _request = new() { actionType = action };
            if (selectedProfiles is not null)
            {
                _selectedProfiles.Rewrite(selectedProfiles);
                _steps.Set(StepType.CONFIRM);
            }
        }

        private string Text()
        {
            string actionName = _request?.actionType switch
            {
                AlgorithmData.ActionType.START_ALL => ChatMessages.FieldStartAll,
                AlgorithmData.ActionType.STOP_ALL  => ChatMessages.FieldStopAll,
                _                                 => ChatMessages.ErrorInfo,
            };

            StringBuilder stringBuilder = new(ChatMessages.HeaderItem(ChatMessages.FieldAlgorithm + " " + actionName));
            _ = stringBuilder.Append(InputItem(ChatMessages.FieldProfile, _selectedProfiles.ProfileNames, _steps.CurrentStep.Value));
            return stringBuilder.ToString();
        }

        public override MessageData Message()
        {
            string text = Text();
            MessageData message = _steps.CurrentStep.Value switch
            {
                StepType.PROFILE => ChatMessages.SelectProfiles(_selectedProfiles, ProfileManager),
                StepType.CONFIRM => ChatMessages.MessageConfirm,
                StepType.REPEAT  => ChatMessages.MessageRepeatMessage,
                _                => ChatMessages.MessageBadRequest,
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
            RequestsManager.SendToCore(_request, CommandType, Message(), LastMessageId, SelectedProfilesName, _cancellation);

            return Message();
        }
    }
}
