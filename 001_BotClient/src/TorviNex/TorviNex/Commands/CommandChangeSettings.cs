using TorviNex.Commands.Messages;
using TorviNex.Messangers;
using TorviNex.Types;
using TorviNex.Types.Enums;
using TorviNex.Utils;
using System;
using System.Text;
using System.Threading.Tasks;

namespace TorviNex.Commands
{
    public sealed class CommandChangeSettings : Command
    {
        public CommandChangeSettings(BotController manager) : base(CommandType.MENU_TG_SETTINGS, manager, false)
        {
            _steps = new(StepType.LANGUAGE,
             StepType.MAX_ACTIVE_COMMANDS,
             StepType.COUNT_BUTTON_COLUMNS,
             StepType.USE_CORE_CONNECTION_NOTIFICATION,
             StepType.TIME_NOTIFICATION_DELAY,
             StepType.COUNT_ATTEMPTS_CONNECT);
        }

        private string Text()
        {
            StringBuilder sb = new(ChatMessages.HeaderItem(ChatMessages.FieldCofiguration));
            sb.Append(InputItem(ChatMessages.FieldLanguage, Language, StepType.LANGUAGE));
            sb.Append(InputItem(ChatMessages.FieldMaxActiveCommands, FileConfig.MaxActiveCommands, StepType.MAX_ACTIVE_COMMANDS));
            sb.Append(InputItem(ChatMessages.FieldCountButtonColumns, FileConfig.CountButtonColumns, StepType.COUNT_BUTTON_COLUMNS));
            sb.Append(InputItem(ChatMessages.FieldUseCoreConnectNotification, ChatMessages.Translate(FileConfig.UseCoreConnectionNotification), StepType.USE_CORE_CONNECTION_NOTIFICATION));
            if (FileConfig.UseCoreConnectionNotification)
            {
                if (FileConfig.TimeNotificationDelay == 0)
                {
                    sb.Append(ChatMessages.TreeItem);
                    sb.Append(InputItem(ChatMessages.FieldTimeNotificationDelayText, ChatMessages.TextNever, StepType.TIME_NOTIFICATION_DELAY));
                }
                else
                {
                    sb.Append(ChatMessages.TreeItem);
                    sb.Append(InputItem(ChatMessages.FieldTimeNotificationDelayText, ChatMessages.TimceConvert(FileConfig.TimeNotificationDelay), StepType.TIME_NOTIFICATION_DELAY));
                }
                sb.Append(ChatMessages.TreeLast);
                sb.Append(InputItem(ChatMessages.FieldCountAttemptsConnect, FileConfig.CountAttemptsConnect, StepType.COUNT_ATTEMPTS_CONNECT));
            }
            sb.Append('\n');
            return sb.ToString();
        }

        public override MessageData Message()
        {
            string text = Text();
            MessageData timeMessage = _steps.CurrentStep.Value switch
            {
                StepType.LANGUAGE => ChatMessages.MessageSelectLanguage,
                StepType.MAX_ACTIVE_COMMANDS => ChatMessages.MessageInputMaxActiveCommands,
                StepType.COUNT_BUTTON_COLUMNS => ChatMessages.MessageInputCountButtonColumns,
                StepType.USE_CORE_CONNECTION_NOTIFICATION => ChatMessages.MessageUseCoreConnecNotification,
                StepType.TIME_NOTIFICATION_DELAY => ChatMessages.MessageTimeNotifationDelay,
                StepType.COUNT_ATTEMPTS_CONNECT => ChatMessages.MessageCountAttemptsConnect,
                StepType.CONFIRM => ChatMessages.MessageConfirm,
                StepType.REPEAT => ChatMessages.MessageRepeatMessage,
                _ => ChatMessages.MessageBadRequest
            };

            return ChatMessages.AddDescription(text, timeMessage);
        }

        protected override MessageData HandleMessage(string text)
        {
            string? error = null;
            Func<bool> handler = _steps.CurrentStep.Value switch
            {
                StepType.LANGUAGE => () =>
                {
                    if (Validator.TryParse(text, out LanguageType value))
                    {
                        if (Language != value)
                        {
                            Language = value;
                            Parallel.ForEach(Commands.Keys, (int messageId) =>
                            {
                                MessangerHandler.EditMessage(messageId, Commands[messageId].Message());
                            });
                            MessangerHandler.SetCommand();
                        }

                        return true;
                    }
                    else
                    {
                        return true;
                    }
                },
                StepType.MAX_ACTIVE_COMMANDS => () =>
                {
                    if (Validator.TryParse(text, out int value))
                    {
                        FileConfig.MaxActiveCommands = value;
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                },
                StepType.COUNT_BUTTON_COLUMNS => () =>
                {
                    if (Validator.TryParse(text, out int value))
                    {
                        FileConfig.CountButtonColumns = value;
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                },
                StepType.USE_CORE_CONNECTION_NOTIFICATION => () =>
                {
                    if (Validator.TryParse(text, out bool value))
                    {
                        FileConfig.UseCoreConnectionNotification = value;
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                },
                StepType.TIME_NOTIFICATION_DELAY => () =>
                {
                    if (Validator.TryParse(text, out int value))
                    {
                        FileConfig.TimeNotificationDelay = value;
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                },
                StepType.COUNT_ATTEMPTS_CONNECT => () =>
                {
                    if (Validator.TryParse(text, out int value))
                    {
                        FileConfig.CountAttemptsConnect = value;
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                },
                _ => () =>
                {
                    error = ChatMessages.TextOutOfRequest;
                    return false;
                }
            };
            bool changeParameter = handler();

            if (changeParameter == false)
                return Error(error);
            else
                return NextMessage();
        }

        protected override MessageData BackMessage()
        {
            StepType stepType;
            if (_steps.CurrentStep.Value == StepType.CONFIRM && FileConfig.UseCoreConnectionNotification == false)
                stepType = StepType.USE_CORE_CONNECTION_NOTIFICATION;
            else
                stepType = (_steps -= 1).CurrentStep.Value;

            _steps.Set(stepType);

            return Message();
        }

        protected override MessageData NextMessage()
        {
            StepType stepType;
            if (_steps.CurrentStep.Value == StepType.USE_CORE_CONNECTION_NOTIFICATION && FileConfig.UseCoreConnectionNotification == false)
                stepType = StepType.CONFIRM;
            else
                stepType = (_steps += 1).CurrentStep.Value;

            _steps.Set(stepType);

            return Message();
        }
    }
}
