/*
 * Lets the user replace the set of default profiles. Each reply adds profiles to the selection and
 * redraws the prompt, and execution rebuilds ProfileDefaultManager from that selection, saves the
 * config and returns to the profile menu. Passing an existing selection copies it and jumps to
 * CONFIRM.
 */
using TorviNex.Client;
using TorviNex.Commands.Messages;
using TorviNex.Messangers;
using TorviNex.Types;
using TorviNex.Types.Enums;
using LandeRo;
using System.Linq;
using System.Text;

namespace TorviNex.Commands
{
    public sealed class CommandChangeDefaultProfiles : Command
    {
        public CommandChangeDefaultProfiles(BotController manager, SelectedProfiles selectedProfile = null)
            : base(CommandType.MENU_PROFILE, manager)
        {
            _steps = new(new StepType[]
            {
                StepType.PROFILE,
            });

            if (selectedProfile == null)
            {
                _selectedProfiles.profiles.Clear();
            }
            else
            {
                _selectedProfiles.Rewrite(selectedProfile);
                _steps.Set(StepType.CONFIRM);
            }
        }

        private string Text()
        {
            StringBuilder newBuilder = new();
            newBuilder.Append(ChatMessages.HeaderItem(ChatMessages.TextDefaultProfiles));
            newBuilder.Append(ChatMessages.InputItem(ChatMessages.FieldProfiles, _selectedProfiles.ProfileNames, StepType.PROFILE));
            newBuilder.Append('\n');
            return newBuilder.ToString();
        }

        public override MessageData Message()
        {
            var description = ChatMessages.SelectProfiles(_selectedProfiles, ProfileManager);
            return ChatMessages.AddDescription(Text(), description);
        }

        protected override MessageData HandleMessage(string text)
        {
            // Parse errors are discarded and the step never advances; the prompt is simply redrawn
            // with the updated selection.
            _selectedProfiles.AddList(text, ProfileManager.Profiles, out _, out var _);
            return Message();
        }

        protected override MessageData ExecuteMessage()
        {
            // The defaults are cleared first, then rebuilt by feeding the selected profile keys
            // back through AddList as one comma-separated reply, so the same parsing rules apply
            // as for user input.
            ProfileDefaultManager.profiles.Clear();
            ProfileDefaultManager.AddList(string.Join(", ", _selectedProfiles.profiles.Select(x => x.Key)), ProfileManager.Profiles, out _, out _, false);
            FileConfig.TrySaveConfig();
            // The current command is switched before CurrentCommand.Message() is read, so the
            // reply is built by the command that SetCurrentCommand made current.
            CommandsManager.SetCurrentCommand(CommandType.MENU_PROFILE);
            MessangerHandler.SendCallback(LastCallBackID, ChatMessages.TextSuccess);
            return CurrentCommand.Message();
        }
    }
}
