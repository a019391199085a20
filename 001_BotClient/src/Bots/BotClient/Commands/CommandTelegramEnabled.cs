/*
 * Drives a step-by-step chat dialog that turns Telegram notifications on or off for the selected
 * profiles, optionally with a custom bot token and a chat id. Each user reply goes through
 * HandleMessage, which validates it into the shared _request for the current step and then moves
 * on through NextMessage. NextMessage and BackMessage skip the steps that the current answers make
 * irrelevant. Message redraws the summary header with the prompt for the step. ExecuteMessage
 * sends the finished request to the core for the chosen profiles.
 */
using System.Text;
using TorviNex.Commands.Messages;
using TorviNex.Messangers;
using TorviNex.Types;
using TorviNex.Types.Enums;
using TorviNex.Utils;

namespace TorviNex.Commands;

public sealed class CommandTelegramEnabled : Command
{
    /// <summary>
    /// Collects the answers across steps. It is filled in field by field by HandleMessage and sent
    /// as a whole by ExecuteMessage.
    /// </summary>
    private readonly NotificationData _request;

    public CommandTelegramEnabled(BotController manager) : base(CommandType.MENU_TG_SETTINGS, manager, true)
    {
        // The nominal order of the steps. BOT_TOKEN and CHAT_ID are reached only when the answers
        // before them enable those branches.
        _steps = new(new[]
        {
            StepType.PROFILE,
            StepType.ENABLED,
            StepType.USE_CUSTOM_BOT,
            StepType.BOT_TOKEN,
            StepType.CHAT_ID
        });

        _request = new(false, true);
    }

    private string Text()
    {
        // Draws the summary as a tree. The custom-bot, token and chat-id rows appear only under an
        // enabled switch, and the token row is nested one level deeper, under the custom-bot row.
        var builder = new StringBuilder(ChatMessages.HeaderItem(ChatMessages.FieldTelegramEnabled));
        builder.Append(InputItem(ChatMessages.FieldProfile, _selectedProfiles.ProfileNames, StepType.PROFILE));
        builder.Append(InputItem(ChatMessages.FieldTelegramEnabled, ChatMessages.Translate(_request.NotificationsTelegramIsEnabled), StepType.ENABLED));

        if (_request.NotificationsTelegramIsEnabled == true)
        {
            builder.Append(ChatMessages.TreeItem + InputItem(ChatMessages.FieldUseCustomBot, ChatMessages.Translate(_request.NotificationsTelegramUseCustomBot), StepType.USE_CUSTOM_BOT));

            if (_request.NotificationsTelegramUseCustomBot == true)
                builder.Append(ChatMessages.TreeT + ChatMessages.TreeSpace + ChatMessages.TreeLast +
                    InputItem(ChatMessages.FieldTokenBot, _request.NotificationsTelegramCustomBotToken, StepType.BOT_TOKEN));

            builder.Append(ChatMessages.TreeLast + InputItem(ChatMessages.FieldChatID, _request.NotificationsTelegramChatId, StepType.CHAT_ID));
        }

        builder.Append('\n');

        return builder.ToString();
    }

    public override MessageData Message()
    {
        string header = Text();
        MessageData body;

        // The header always shows the current answers, and the step picks the prompt beneath it.
        // Any step not listed here falls back to the bad-request prompt.
        switch (_steps.CurrentStep.Value)
        {
            case StepType.PROFILE:
                body = ChatMessages.SelectProfiles(_selectedProfiles, ProfileManager);
                break;
            case StepType.ENABLED:
                body = ChatMessages.MessageNotificationEnabled;
                break;
            case StepType.USE_CUSTOM_BOT:
                body = ChatMessages.MessageNotificationUseCustomBot;
                break;
            case StepType.BOT_TOKEN:
                body = ChatMessages.MessageNotificationBotToken;
                break;
            case StepType.CHAT_ID:
                body = ChatMessages.MessageNotificationChatId;
                break;
            case StepType.CONFIRM:
                body = ChatMessages.MessageConfirm;
                break;
            case StepType.REPEAT:
                body = ChatMessages.MessageRepeatMessage;
                break;
            default:
                body = ChatMessages.MessageBadRequest;
                break;
        }

        return ChatMessages.AddDescription(header, body);
    }

    protected override MessageData HandleMessage(string text)
    {
        string? error = null;
        // Picks a validator lambda for the current step and invokes it at once. On failure, error
        // is set only by the profile step and the out-of-range case, so the other steps report a
        // null error.
        bool success = ((Func<bool>)(_steps.CurrentStep.Value switch
        {
            StepType.PROFILE => () =>
            {
                // Parses the reply into profile names. Any names that are not found come back in
                // errors and reject the whole step.
                _selectedProfiles.AddList(text, ProfileManager.Profiles, out _, out var errors, false);
                if (errors is not null && errors.Any())
                {
                    error = ChatMessages.IncorrectProfiles(string.Join(", ", errors));
                    errors = null;
                    return false;
                }

                return true;
            },
            StepType.ENABLED => () => text.TryParse(out _request.NotificationsTelegramIsEnabled),
            StepType.USE_CUSTOM_BOT => () => text.TryParse(out _request.NotificationsTelegramUseCustomBot),
            StepType.BOT_TOKEN => () =>
            {
                // An empty token or chat id is rejected. Any non-empty text is stored as is,
                // without further format checks.
                if (string.IsNullOrEmpty(text))
                    return false;

                _request.NotificationsTelegramCustomBotToken = text;
                return true;
            },
            StepType.CHAT_ID => () =>
            {
                if (string.IsNullOrEmpty(text))
                    return false;

                _request.NotificationsTelegramChatId = text;
                return true;
            },
            _ => () =>
            {
                error = ChatMessages.TextOutOfRequest;
                return false;
            }
        }))();

        if (success == false)
            return Error(error);

        // When the current step's key equals _firstStep, the same step's message is shown again
        // instead of advancing.
        return _steps.CurrentStep.Key != _firstStep ? NextMessage() : Message();
    }

    protected override MessageData ExecuteMessage()
    {
        // Execution needs at least one profile. Otherwise the dialog returns to the PROFILE step.
        if (_selectedProfiles.profiles.IsNullOrEmpty())
        {
            _steps.Set(StepType.PROFILE);
            return Error();
        }

        RequestsManager.SendToCore(_request, CommandType.CHANGE_TELEGRAM_ENABLED, Message(), LastMessageId, SelectedProfilesName, _cancellation);

        return Message();
    }

    protected override MessageData BackMessage()
    {
        // Undoes the forward skips. From CONFIRM with notifications disabled it returns straight
        // to ENABLED. From CHAT_ID without a custom bot it returns to USE_CUSTOM_BOT and passes
        // over BOT_TOKEN. Only the last branch actually decrements _steps.
        var currentStep =
                        _steps.CurrentStep.Value is StepType.CONFIRM && !_request.NotificationsTelegramIsEnabled ?
                        StepType.ENABLED :
                        _steps.CurrentStep.Value is StepType.CHAT_ID && !_request.NotificationsTelegramUseCustomBot ?
                        StepType.USE_CUSTOM_BOT :
                        (_steps -= 1).CurrentStep.Value;

        _steps.Set(currentStep);

        return Message();
    }

    protected override MessageData NextMessage()
    {
        // Disabling notifications at ENABLED jumps straight to CONFIRM. Declining a custom bot at
        // USE_CUSTOM_BOT jumps to CHAT_ID, past BOT_TOKEN. Otherwise the dialog advances one step.
        var currentStep =
                        _currentStepType is StepType.ENABLED && !_request.NotificationsTelegramIsEnabled ?
                        StepType.CONFIRM :
                        _currentStepType is StepType.USE_CUSTOM_BOT && !_request.NotificationsTelegramUseCustomBot ?
                        StepType.CHAT_ID :
                        (_steps += 1).CurrentStep.Value;

        _steps.Set(currentStep);

        return Message();
    }
}
