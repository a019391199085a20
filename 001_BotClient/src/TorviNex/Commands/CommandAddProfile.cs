using TorviNex.Client;
using TorviNex.Commands.Messages;
using TorviNex.Messangers;
using TorviNex.Types;
using TorviNex.Utils;
using LandeRo;
using System.Text;

namespace TorviNex.Commands
{
    public sealed class CommandAddProfile : Command
    {
        private ProfileRecord _profile;

        public CommandAddProfile(BotController manager, ProfileRecord? profile = null) : base(Types.Enums.CommandType.MENU_PROFILE, manager, false)
        {
            _steps = new(StepType.NAME,
                         StepType.CLIENT_TOKEN,
                         StepType.ADDRESS,
                         StepType.PORT,
                         StepType.EXCHANGE);
            if (profile is null)
            {
                _profile = ProfileManager.GetNewProfile("user");
            }
            else
            {
                _profile = profile;
                _profile.Name = ProfileManager.GetNewProfile(profile.Name).Name;
            }
            _selectedProfiles.profiles.Clear();
        }

        private string Text()
        {
            StringBuilder sb = new(ChatMessages.HeaderItem(ChatMessages.FieldAddProfile));
            sb.Append(InputItem(ChatMessages.FieldProfileName, _profile.Name, StepType.NAME));
            sb.Append(InputItem(ChatMessages.TextClientToken, Encoding.UTF8.GetString(Convert.FromBase64String(_profile.clientToken)), StepType.CLIENT_TOKEN));
            sb.Append(InputItem(ChatMessages.TextAddress, _profile.coreBindAddress, StepType.ADDRESS));
            sb.Append(InputItem(ChatMessages.TextPort, _profile.coreBindPort, StepType.PORT));
            sb.Append(InputItem(ChatMessages.TextExchange, ChatMessages.Translate(_profile.clientExchange), StepType.EXCHANGE));
            sb.AppendLine();
            return sb.ToString();
        }

        public override MessageData Message() => ChatMessages.AddDescription(Text(), _steps.CurrentStep.Value switch
        {
            StepType.NAME => ChatMessages.MessageProfileName,
            StepType.CLIENT_TOKEN => ChatMessages.MessageProfileClientToken,
            StepType.EXCHANGE => ChatMessages.MessageExchange,
            StepType.ADDRESS => ChatMessages.MessageProfileAddress,
            StepType.PORT => ChatMessages.MessageProfilePort,
            StepType.CONFIRM => ChatMessages.MessageConfirm,
            StepType.REPEAT => ChatMessages.MessageRepeatMessage,
            _ => ChatMessages.MessageBadRequest,
        });

        protected override MessageData HandleMessage(string text)
        {
            string? error = default;
            if (!((Func<bool>)(_steps.CurrentStep.Value switch
            {
                StepType.NAME => () =>
                {
                    _profile = ProfileManager.GetNewProfile(text);
                    return true;
                }
                    ,
                StepType.CLIENT_TOKEN => () =>
                {
                    try
                    {
                        _profile.clientToken = _profile.coreToken = Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
                        return true;
                    }
                    catch
                    {
                        return false;
                    }
                },
                StepType.EXCHANGE => () => Validator.TryParse(text, out _profile.clientExchange),
                StepType.ADDRESS => () =>
                {
                    if (Validator.TryParseAddres(text))
                    {
                        _profile.coreBindAddress = _profile.clientConnect2Address = text;
                        return true;
                    }
                    return false;
                }
                ,
                StepType.PORT => () =>
                {
                    if (Validator.TryParse(text, out int num))
                    {
                        _profile.coreBindPort = _profile.clientConnect2Port = num;
                        return true;
                    }
                    return false;
                }
                ,
                _ => () =>
                {
                    error = ChatMessages.TextOutOfRequest;
                    return false;
                }
            }))())
            {
                return Error(error);
            }
            return NextMessage();
        }

        protected override MessageData ExecuteMessage()
        {
            if (string.IsNullOrEmpty(_profile.clientToken))
            {
                _steps.Set(StepType.CLIENT_TOKEN);
                return Message();
            }
            new Thread(() =>
            {
                int lastMessageId = LastMessageId;
                ServicesController servicesController = new(_profile, _botController);
                var message = Message();
                using (new ProgressBar(message, lastMessageId, _botController))
                {
                    if (servicesController.TryConnect() && !ProfileManager.ExistProfile(_profile.Name) && ProfileManager.TryAddProfile(_profile))
                    {
                        MessangerHandler.SendCallback(LastCallBackID, ChatMessages.TextSuccessAdded);
                        MessangerHandler.EditMessage(lastMessageId, ChatMessages.AddDescription(message, ChatMessages.TextSuccessAdded));
                    }
                    else
                    {
                        MessangerHandler.SendCallback(LastCallBackID, ChatMessages.ErrorFailedConnection);
                        MessangerHandler.EditMessage(lastMessageId, ChatMessages.AddDescription(message, ChatMessages.FailedConnection(_profile.Name)));
                    }
                }
                servicesController.Disconnect();
            }).Start();
            return Message();
        }
    }
}
