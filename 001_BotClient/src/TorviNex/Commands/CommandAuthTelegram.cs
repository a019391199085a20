using TorviNex.Commands.Messages;
using TorviNex.Messangers;
using TorviNex.Types;
using System.Text;

namespace TorviNex.Commands
{
    public class CommandAuthTelegram : Command
    {
        public CommandAuthTelegram(BotController manager) : base(Types.Enums.CommandType.MENU_PROFILE, manager, false)
        {
            _steps = new(StepType.TELEGRAM_AUTH);
        }

        private string Text()
        {
            var sb = new StringBuilder(ChatMessages.HeaderItem(ChatMessages.FieldTelegramProfile));
            if (TelegramClient.TryGetProfileInfo(out var profile) && profile != null)
            {
                sb.Append(InputItem(ChatMessages.FieldProfile, ChatMessages.TextSuccesAuth));
                sb.Append(ChatMessages.Bold(ChatMessages.FieldProfileUserName + ": "));
                sb.Append(ChatMessages.Monospace(profile.FirstName ?? ""));
                sb.Append(' ');
                sb.Append(ChatMessages.Monospace($"@{profile.Usernames}"));
                sb.Append('\n');
                sb.Append(InputItem(ChatMessages.ErrorPhoneNumber, '+' + profile.PhoneNumber));
            }
            else
                sb.Append(InputItem(ChatMessages.FieldInstruction, ChatMessages.TextInstructionAuthTelegram));
            sb.Append('\n');
            return sb.ToString();
        }

        public override MessageData Message()
        {
            var text = Text();
            if (_steps.CurrentStep.Value == StepType.TELEGRAM_AUTH)
                return ChatMessages.AddDescription(text, (TelegramClient.IsAuthenticated() ? ChatMessages.MessageTelegramSucces : ChatMessages.MessageTelegramInfo));
            else
                return ChatMessages.AddDescription(text, ChatMessages.MessageBadRequest);
        }

        protected override MessageData HandleMessage(string text)
        {
            switch (text.ToLower())
            {
                case "login":
                    TelegramClient.LogIn();
                    break;
                case "logout":
                    TelegramClient.LogOut();
                    break;
            }
            return Message();
        }
    }
}
