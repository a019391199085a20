/*
 * Edits an existing connection profile through chat steps for name, client token, exchange,
 * address and port. The edited profile replaces the stored one only after a test connection
 * succeeds. HandleMessage works on the copy in _profile and keeps the original name in
 * _oldProfile, so nothing stored changes until ExecuteMessage. ExecuteMessage connects on a
 * background thread and swaps the profiles only after that.
 */
using TorviNex.Client;
using TorviNex.Commands.Messages;
using TorviNex.Messangers;
using TorviNex.Types;
using TorviNex.Types.Enums;
using TorviNex.Utils;
using LandeRo;
using LandeRo.Types;
using System;
using System.Text;
using System.Threading;
using static TorviNex.Commands.Messages.ChatMessages;

namespace TorviNex.Commands
{
    public sealed class CommandEditProfile : Command
    {
        public CommandEditProfile(BotController manager) : base(CommandType.MENU_PROFILE, manager, false)
        {
            _steps = new(
                  StepType.PROFILE,
                  StepType.NAME,
                  StepType.CLIENT_TOKEN, 
                  StepType.EXCHANGE,
                  StepType.ADDRESS,
                  StepType.PORT);

            // A fresh record named "User" means _profile is never null before a profile is picked.
            _profile = ProfileManager.GetNewProfile("User");
        }

        private string Text()
        {
            var text = new StringBuilder(HeaderItem(FieldEditProfile));
            // The field lines stay hidden while the profile is still being chosen.
            if (_steps.CurrentStep.Key != _firstStep)
            {
                text.Append(this.InputItem(FieldProfileName, _profile.Name, StepType.NAME));
                // The token is kept Base64-encoded and decoded back to text for display; for
                // example, a stored "YWJj" shows as "abc".
                text.Append(this.InputItem(FieldClientToken, Encoding.UTF8.GetString(Convert.FromBase64String(_profile.clientToken)), StepType.CLIENT_TOKEN));
                text.Append(this.InputItem(FieldExchange, _profile.clientExchange, StepType.EXCHANGE));
                text.Append(this.InputItem(FieldAddress, _profile.clientConnect2Address, StepType.ADDRESS));
                text.Append(this.InputItem(FieldPort, _profile.clientConnect2Port, StepType.PORT));
                text.Append('\n');
            }

            return text.ToString();
        }

        /// <summary>
        /// Name of the profile being edited. While it is empty, ExecuteMessage restarts the dialog.
        /// </summary>
        private string _oldProfile = string.Empty;
        /// <summary>
        /// Working copy changed by the steps and stored by ExecuteMessage.
        /// </summary>
        private ProfileRecord _profile;

        public override MessageData Message()
        {
            var text = Text();
            MessageData message;

            switch (_steps.CurrentStep.Value)
            {
                case StepType.PROFILE:
                    message = ChatMessages.SelectProfile(ProfileManager);
                    break;
                case StepType.NAME:
                    message = ChatMessages.MessageProfileName;
                    break;
                case StepType.CLIENT_TOKEN:
                    message = ChatMessages.MessageProfileClientToken;
                    break;
                case StepType.EXCHANGE:
                    message = ChatMessages.MessageExchange;
                    break;
                case StepType.ADDRESS:
                    message = ChatMessages.MessageProfileAddress;
                    break;
                case StepType.PORT:
                    message = ChatMessages.MessageProfilePort;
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
                StepType.PROFILE => (Func<bool>)(() =>
                {
                    if (ProfileManager.TryGetProfile(text, out var profile))
                    {
                        // Copies the stored profile field by field into a new record so edits stay
                        // off the stored profile until the swap.
                        _profile = new(string.Empty)
                        {
                            Name = profile.Name,
                            coreBindAddress = profile.coreBindAddress,
                            coreBindPort = profile.coreBindPort,
                            clientExchange = profile.clientExchange,
                            clientToken = profile.clientToken,
                            launchMode = profile.launchMode,
                            clientConnect2Address = profile.clientConnect2Address,
                            clientConnect2Port = profile.clientConnect2Port
                        };
                        _oldProfile = _profile.Name;
                        return true;
                    }
                    return false;
                }),
                StepType.NAME => (Func<bool>)(() =>
                {
                    // The reply goes through GetNewProfile, and only the resulting Name is kept.
                    _profile.Name = ProfileManager.GetNewProfile(text).Name;
                    return true;
                }),
                StepType.CLIENT_TOKEN => (Func<bool>)(() =>
                {
                    // Stored as Base64 of the UTF-8 bytes, which is the encoding Text decodes.
                    _profile.clientToken = Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
                    return true;
                }),
                StepType.EXCHANGE => (Func<bool>)(() => Validator.TryParse<ExchangeType>(text, out _profile.clientExchange)),
                StepType.ADDRESS => (Func<bool>)(() =>
                {
                    if (Validator.TryParseAddres(text))
                    {
                        // The same address is used both to connect and as the core bind address;
                        // the port step below does the same with the port.
                        _profile.clientConnect2Address = _profile.coreBindAddress = text;
                        return true;
                    }
                    return false;
                }),
                StepType.PORT => (Func<bool>)(() =>
                {
                    if (Validator.TryParse<int>(text, out var port))
                    {
                        _profile.clientConnect2Port = _profile.coreBindPort = port;
                        return true;
                    }
                    return false;
                }),

                _ => () =>
                {
                    // A reply at a step without a handler reports TextOutOfRequest.
                    error = ChatMessages.TextOutOfRequest;
                    return false;
                }
            };

            if (!func.Invoke())
            {
                return Error(error);
            }
            return NextMessage();
        }

        protected override MessageData ExecuteMessage()
        {
            // With no profile chosen the dialog goes back to the first step. With an empty token
            // it goes back to the token step.
            if (string.IsNullOrEmpty(_oldProfile))
            {
                _steps.Set(_firstStep);
                return Error();
            }
            else if(string.IsNullOrEmpty(_profile.clientToken))
            {
                _steps.Set(StepType.CLIENT_TOKEN);
                return Error();
            }

            if (ProfileManager.TryGetProfile(_oldProfile, out var profile))
            {
                // The test runs on a new thread while ExecuteMessage returns Message at once. When
                // the thread finishes, it edits the chat message with the result.
                new Thread(() =>
                {
                    // Read once at thread start so the result edits the same message the progress
                    // bar used.
                    var messageId = LastMessageId;
                    var servicesController = new ServicesController(_profile, _botController);

                    var message = Message();
                    using (new ProgressBar(message, messageId, _botController))
                    {
                        // The && chain stops at the first false. A failed connection leaves the
                        // stored profiles untouched, and the edited profile is added only after
                        // the old one is removed.
                        if (servicesController.TryConnect() && ProfileManager.TryRemoveProfile(profile) && ProfileManager.TryAddProfile(_profile))
                        {
                            MessangerHandler.SendCallback(LastCallBackID, ChatMessages.TextSuccess);
                            MessangerHandler.EditMessage(messageId, ChatMessages.AddDescription(message, ChatMessages.TextSuccessChanged));
                        }
                        else
                        {
                            MessangerHandler.SendCallback(LastCallBackID, ChatMessages.ErrorFailedConnection);
                            MessangerHandler.EditMessage(messageId, ChatMessages.AddDescription(message, ChatMessages.FailedConnection(_profile.Name)));
                        }
                    }
                    // Disconnects in both outcomes after the progress bar is closed.
                    servicesController.Disconnect();
                }).Start();
               
                return Message();
            }
            // Reached when the originally chosen profile is no longer found.
            MessangerHandler.SendCallback(LastCallBackID, ChatMessages.ErrorFailedConnection);
            return ChatMessages.AddDescription(Message(), ChatMessages.FailedConnection(_profile.Name));
        }
    }
}
