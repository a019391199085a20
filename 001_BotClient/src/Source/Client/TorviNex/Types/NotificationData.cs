using LandeRo.Network;
using LandeRo.Utils;

namespace TorviNex.Types;

[Serializable]
public sealed class NotificationData : NetworkData {
  public bool IsNotification;
  public bool IsTelegramEnabled;

  internal bool NotificationsTelegramIsEnabled, NotificationsTelegramUseCustomBot, NotificationsEmulationEnabled, NotificationsSendOrderFilled,
               NotificationsSendUserNotification, NotificationsSendAlgorithmNotification, NotificationsSendPerformanceAlerts,
               NotificationsSendReportNotification, NotificationsSendReportHourNotification, NotificationsSendBanNotification, NotificationsSendLicenseNotification,
               NotificationsSendUpdateNotification, NotificationsSendListingNotification, NotificationsSendLeverageNotification;
  internal string NotificationsTelegramChatId = string.Empty, NotificationsTelegramCustomBotToken = string.Empty;

  public NotificationData(bool isNotification = false, bool isTelegramEnabled = false) {
    IsNotification = isNotification;
    IsTelegramEnabled = isTelegramEnabled;
  }

  public bool Compare(ProfileSettings profileSettings) {
    if(IsNotification)
      return profileSettings.NotificationsEmulationEnabled == NotificationsEmulationEnabled && profileSettings.NotificationsSendOrderFilled == NotificationsSendOrderFilled
          && profileSettings.NotificationsSendUserNotification == NotificationsSendUserNotification && profileSettings.NotificationsSendAlgorithmNotification == NotificationsSendAlgorithmNotification
          && profileSettings.NotificationsSendPerformanceAlerts == NotificationsSendPerformanceAlerts && profileSettings.NotificationsSendReportNotification == NotificationsSendReportNotification
          && profileSettings.NotificationsSendReportHourNotification == NotificationsSendReportHourNotification && profileSettings.NotificationsSendBanNotification == NotificationsSendBanNotification
          && profileSettings.NotificationsSendLicenseNotification == NotificationsSendLicenseNotification && profileSettings.NotificationsSendUpdateNotification == NotificationsSendUpdateNotification
          && profileSettings.NotificationsSendListingNotification == NotificationsSendListingNotification && profileSettings.NotificationsSendLeverageNotification == NotificationsSendLeverageNotification;

    if(IsTelegramEnabled)
      return profileSettings.NotificationsTelegramIsEnabled == NotificationsTelegramIsEnabled && profileSettings.NotificationsTelegramChatId == NotificationsTelegramChatId
          && profileSettings.NotificationsTelegramUseCustomBot == NotificationsTelegramUseCustomBot && profileSettings.NotificationsTelegramCustomBotToken == NotificationsTelegramCustomBotToken;

    return false;
  }
}
