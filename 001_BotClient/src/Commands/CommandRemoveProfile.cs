using TorviNex.Commands.Messages;
using TorviNex.Messangers;
using TorviNex.Types;
using TorviNex.Types.Enums;
using TorviNex.Utils;

namespace TorviNex.Commands
{
    public sealed class CommandRemoveProfile : Command
    {
        public CommandRemoveProfile(BotController manager, SelectedProfiles? selectedProfiles = null) :
            base(CommandType.MENU_PROFILE, manager)
        {
            _steps = new([Command.StepType.PROFILE]);
            if (selectedProfiles == null)
            {
                _selectedProfiles.profiles.Clear();
            }
            else
            {
                _selectedProfiles.Rewrite(selectedProfiles);
                _steps.Set(StepType.CONFIRM);
            }
        }

        public override MessageData Message()
        {
            return _steps.CurrentStep.Value != StepType.PROFILE
                ? new()
                {
                    BaseText = $"{ChatMessages.HeaderItem(ChatMessages.TextRemoveProfile)}{InputItem(ChatMessages.FieldProfileName, _selectedProfiles.ProfileNames, StepType.PROFILE)}",
                    Buttons = ChatMessages.ButtonsRepeatRequest
                }
                : ChatMessages.AddDescription(ChatMessages.HeaderItem(ChatMessages.TextRemoveProfile), ChatMessages.SelectProfiles(_selectedProfiles, ProfileManager));
        }

        protected override MessageData HandleMessage(string text)
        {
            _selectedProfiles.AddList(text, ProfileManager.Profiles, out _, out _, false);
            return Message();
        }

        protected override MessageData ExecuteMessage()
        {
            if (_selectedProfiles.profiles.Count == 0)
                return Error(ChatMessages.ErrorSelectMinOneProfile);
            foreach (var profile in _selectedProfiles.profiles)
            {
                _ = ProfileManager.TryRemoveProfile(profile.Key);
                ProfileDefaultManager.Remove(profile.Key);
            }
            FileConfig.TrySaveConfig();
            MessangerHandler.SendCallback(LastCallBackID, ChatMessages.TextProfileRemoved + _selectedProfiles.ProfileNames);
            _selectedProfiles.profiles.Clear();
            CommandsManager.SetCurrentCommand(CommandType.MENU_PROFILE);
            return CurrentCommand.Message();
        }
    }
}
