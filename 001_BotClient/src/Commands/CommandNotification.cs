/*
 * Drives a chat screen where the user picks profiles and then switches individual notification
 * kinds on or off before sending the whole set in one request. Text renders the current flag
 * values as a tree, Message adds the prompt for the current step, HandleMessage applies a profile
 * list or flips one flag in the shared _request, and ExecuteMessage sends _request to the core as
 * a notification change.
 */
using System.Text;
using TorviNex.Commands.Messages;
using TorviNex.Messangers;
using TorviNex.Types;
using TorviNex.Types.Enums;
using LandeRo.Types;

namespace TorviNex.Commands;

public sealed class CommandNotification : Command, IDisposable
{
    /// <summary>
    /// The same object is rendered by Text, edited in place by HandleMessage and sent by
    /// ExecuteMessage.
    /// </summary>
    private readonly NotificationData _request;

    public CommandNotification(BotController manager) : base(CommandType.MENU_TG_SETTINGS, manager, true, 0)
    {
        // Two steps: the profile selection, then the toggle screen.
        _steps = new(StepType.PROFILE, StepType.NOTIFICATION);
        _request = new(true, false);
    }

    /// <summary>
    /// Each row label is the same ChatMessages field text that HandleMessage compares against, so
    /// the label of a row is also the input that flips it.
    /// </summary>
    private string Text()
    {
        StringBuilder messageBuilder = new(ChatMessages.HeaderItem(ChatMessages.FieldNotification));
        messageBuilder.Append(this.InputItem(ChatMessages.FieldProfile, _selectedProfiles.ProfileNames, StepType.PROFILE));
        // Rows are drawn with TreeItem and only the final one with TreeLast; a flag added at the
        // end has to take TreeLast and turn the current last row into TreeItem.
        messageBuilder.Append(ChatMessages.TreeItem + this.InputItem(ChatMessages.FieldEmulationON, ChatMessages.Translate(_request.NotificationsEmulationEnabled)));
        messageBuilder.Append(ChatMessages.TreeItem +
                              this.InputItem(ChatMessages.FieldOrderFill, ChatMessages.Translate(_request.NotificationsSendOrderFilled)));
        messageBuilder.Append(ChatMessages.TreeItem +
                              this.InputItem(ChatMessages.FieldCompleteDeals, ChatMessages.Translate(_request.NotificationsSendUserNotification)));
        messageBuilder.Append(ChatMessages.TreeItem + this.InputItem(ChatMessages.FieldAlgorithmNotification,
            ChatMessages.Translate(_request.NotificationsSendAlgorithmNotification)));
        messageBuilder.Append(ChatMessages.TreeItem + this.InputItem(ChatMessages.FieldSystemStatusAlerts,
            ChatMessages.Translate(_request.NotificationsSendPerformanceAlerts)));
        messageBuilder.Append(ChatMessages.TreeItem + this.InputItem(ChatMessages.FieldPeriodicTradingReport,
            ChatMessages.Translate(_request.NotificationsSendReportNotification)));
        messageBuilder.Append(ChatMessages.TreeItem +
                              this.InputItem(ChatMessages.FieldHourlyTradingReport, ChatMessages.Translate(_request.NotificationsSendReportHourNotification)));

        // The trading-ban, license, update, listing and leverage rows follow the report rows; each
        // pairs a field label with the flag that HandleMessage flips for it.
        messageBuilder.Append(ChatMessages.TreeItem + this.InputItem(ChatMessages.FieldTradingBan, ChatMessages.Translate(_request.NotificationsSendBanNotification)));
        messageBuilder.Append(ChatMessages.TreeItem + this.InputItem(ChatMessages.FieldLicenseAPIKey, ChatMessages.Translate(_request.NotificationsSendLicenseNotification)));
        messageBuilder.Append(ChatMessages.TreeItem + this.InputItem(ChatMessages.FieldVersionUpdate, ChatMessages.Translate(_request.NotificationsSendUpdateNotification)));

        messageBuilder.Append(ChatMessages.TreeItem +
                              this.InputItem(ChatMessages.FieldListingNotification, ChatMessages.Translate(_request.NotificationsSendListingNotification)));
        
        messageBuilder.Append(ChatMessages.TreeLast +
                              this.InputItem(ChatMessages.FieldLeverageNotification, ChatMessages.Translate(_request.NotificationsSendLeverageNotification)));
        messageBuilder.Append('\n');
        return messageBuilder.ToString();
    }

    public override MessageData Message()
    {
        var parameter = Text();
        // The toggle step's prompt is built from _request on every call, so it is rebuilt from the
        // current flags after each change.
        MessageData input = _steps.CurrentStep.Value switch
        {
            StepType.PROFILE => ChatMessages.SelectProfiles(_selectedProfiles, ProfileManager),
            StepType.NOTIFICATION => ChatMessages.Notification(_request),
            StepType.CONFIRM => ChatMessages.MessageConfirm,
            StepType.REPEAT => ChatMessages.MessageRepeatMessage,
            _ => ChatMessages.MessageBadRequest
        };
        return ChatMessages.AddDescription(parameter, input);
    }

    protected override MessageData HandleMessage(string text)
    {
        string? error = null;
        Func<bool> func = _steps.CurrentStep.Value switch
        {
            StepType.PROFILE => () =>
            {
                // Rejects the input if any chosen profile is on a different exchange, naming those
                // profiles in the error.
                _selectedProfiles.AddList(text, ProfileManager.Profiles, out var differentExchanges, out _);
                if (differentExchanges != null && differentExchanges.Any())
                {
                    error = ChatMessages.DifferenExchanges(string.Join(", ", differentExchanges.Select(x => x.Name)));
                    differentExchanges = null;
                    return false;
                }

                return true;
            },
            StepType.NOTIFICATION => () =>
            {
                // Input is compared with each label ignoring case under the current culture; the
                // first match flips its flag and the rest are skipped. For example, sending the
                // FieldTradingBan label while NotificationsSendBanNotification is true sets it to
                // false, and sending it again sets it back to true.
                if (string.Equals(text, ChatMessages.FieldOrderFill, StringComparison.CurrentCultureIgnoreCase))
                {
                    _request.NotificationsSendOrderFilled = !_request.NotificationsSendOrderFilled;
                }
                else if (string.Equals(text, ChatMessages.FieldEmulationON, StringComparison.CurrentCultureIgnoreCase))
                {
                    // Checked second although emulation is drawn first; the order of these checks
                    // differs from the order of the rows.
                    _request.NotificationsEmulationEnabled = !_request.NotificationsEmulationEnabled;
                }
                else if (string.Equals(text, ChatMessages.FieldCompleteDeals, StringComparison.CurrentCultureIgnoreCase))
                {
                    _request.NotificationsSendUserNotification = !_request.NotificationsSendUserNotification;
                }
                else if (string.Equals(text, ChatMessages.FieldAlgorithmNotification, StringComparison.CurrentCultureIgnoreCase))
                {
                    _request.NotificationsSendAlgorithmNotification = !_request.NotificationsSendAlgorithmNotification;
                }
                else if (string.Equals(text, ChatMessages.FieldSystemStatusAlerts, StringComparison.CurrentCultureIgnoreCase))
                {
                    _request.NotificationsSendPerformanceAlerts = !_request.NotificationsSendPerformanceAlerts;
                }
                else if (string.Equals(text, ChatMessages.FieldPeriodicTradingReport, StringComparison.CurrentCultureIgnoreCase))
                {
                    _request.NotificationsSendReportNotification = !_request.NotificationsSendReportNotification;
                }
                else if (string.Equals(text, ChatMessages.FieldHourlyTradingReport, StringComparison.CurrentCultureIgnoreCase))
                {
                    _request.NotificationsSendReportHourNotification = !_request.NotificationsSendReportHourNotification;
                }
                else if (string.Equals(text, ChatMessages.FieldTradingBan, StringComparison.CurrentCultureIgnoreCase))
                {
                    _request.NotificationsSendBanNotification = !_request.NotificationsSendBanNotification;
                }
                else if (string.Equals(text, ChatMessages.FieldLicenseAPIKey, StringComparison.CurrentCultureIgnoreCase))
                {
                    _request.NotificationsSendLicenseNotification = !_request.NotificationsSendLicenseNotification;
                }
                else if (string.Equals(text, ChatMessages.FieldVersionUpdate, StringComparison.CurrentCultureIgnoreCase))
                {
                    _request.NotificationsSendUpdateNotification = !_request.NotificationsSendUpdateNotification;
                }
                else if (string.Equals(text, ChatMessages.FieldListingNotification, StringComparison.CurrentCultureIgnoreCase))
                {
                    _request.NotificationsSendListingNotification = !_request.NotificationsSendListingNotification;
                }
                else if (string.Equals(text, ChatMessages.FieldLeverageNotification, StringComparison.CurrentCultureIgnoreCase))
                {
                    _request.NotificationsSendLeverageNotification = !_request.NotificationsSendLeverageNotification;
                }

                // Reached whether or not a label matched, so unknown text redraws the screen
                // without an error.
                return true;
            },
            _ => () =>
            {
                error = ChatMessages.TextOutOfRequest;
                return false;
            }
        };
        // Success only redraws through Message(); unlike the margin command, NextMessage is never
        // called here.
        return func.Invoke() ? Message() : Error(error);
    }

    protected override MessageData ExecuteMessage()
    {
        // Sends _request as one CHANGE_NOTIFICATION request, not split per profile or per item,
        // together with the rendered screen, the last message id and the selected profile names.
        RequestsManager.SendToCore(_request, CommandType.CHANGE_NOTIFICATION, Message(), LastMessageId, SelectedProfilesName, _cancellation);
        return Message();
    }
}
