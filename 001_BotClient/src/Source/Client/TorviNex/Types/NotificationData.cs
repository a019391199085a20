/*
 * Carries a profile's notification and Telegram settings as a binary network payload and checks
 * them against a ProfileSettings. The two mode flags pick which group of settings a compare
 * covers. Serialize and Deserialize share one fixed field order: 16 booleans followed by two
 * strings. Any field added later has to go into both methods at the same position.
 */
using LandeRo.Network;
using LandeRo.Utils;

namespace TorviNex.Types;

[Serializable]
public sealed class NotificationData : NetworkData {
  /// <summary>
  /// IsNotification and IsTelegramEnabled select the settings group; they travel with the payload
  /// as its first two bytes.
  /// </summary>
  public bool IsNotification;
  public bool IsTelegramEnabled;

  internal bool NotificationsTelegramIsEnabled, NotificationsTelegramUseCustomBot, NotificationsEmulationEnabled, NotificationsSendOrderFilled,
               NotificationsSendUserNotification, NotificationsSendAlgorithmNotification, NotificationsSendPerformanceAlerts,
               NotificationsSendReportNotification, NotificationsSendReportHourNotification, NotificationsSendBanNotification, NotificationsSendLicenseNotification,
               NotificationsSendUpdateNotification, NotificationsSendListingNotification, NotificationsSendLeverageNotification;
  /// <summary>
  /// Both strings start empty so that an unset instance still serializes without a null check.
  /// </summary>
  internal string NotificationsTelegramChatId = string.Empty, NotificationsTelegramCustomBotToken = string.Empty;

  public NotificationData(bool isNotification = false, bool isTelegramEnabled = false) {
    IsNotification = isNotification;
    IsTelegramEnabled = isTelegramEnabled;
  }

  /// <summary>
  /// Returns true only if every field of the selected group matches. IsNotification is checked
  /// first, so when both modes are set only the 12 notification flags are compared. When neither
  /// mode is set, the result is always false.
  /// </summary>
  public bool Compare(ProfileSettings profileSettings) {
    if(IsNotification)
      return profileSettings.NotificationsEmulationEnabled == NotificationsEmulationEnabled && profileSettings.NotificationsSendOrderFilled == NotificationsSendOrderFilled
          && profileSettings.NotificationsSendUserNotification == NotificationsSendUserNotification && profileSettings.NotificationsSendAlgorithmNotification == NotificationsSendAlgorithmNotification
          && profileSettings.NotificationsSendPerformanceAlerts == NotificationsSendPerformanceAlerts && profileSettings.NotificationsSendReportNotification == NotificationsSendReportNotification
          && profileSettings.NotificationsSendReportHourNotification == NotificationsSendReportHourNotification && profileSettings.NotificationsSendBanNotification == NotificationsSendBanNotification
          && profileSettings.NotificationsSendLicenseNotification == NotificationsSendLicenseNotification && profileSettings.NotificationsSendUpdateNotification == NotificationsSendUpdateNotification
          && profileSettings.NotificationsSendListingNotification == NotificationsSendListingNotification && profileSettings.NotificationsSendLeverageNotification == NotificationsSendLeverageNotification;

    // This compares the four Telegram fields, including the chat id and token as ordinal string
    // equality.
    if(IsTelegramEnabled)
      return profileSettings.NotificationsTelegramIsEnabled == NotificationsTelegramIsEnabled && profileSettings.NotificationsTelegramChatId == NotificationsTelegramChatId
          && profileSettings.NotificationsTelegramUseCustomBot == NotificationsTelegramUseCustomBot && profileSettings.NotificationsTelegramCustomBotToken == NotificationsTelegramCustomBotToken;

    return false;
  }

  /// <summary>
  /// Writes each bool as one byte, then each string with a length prefix, as BinaryWriter does.
  /// With both strings empty the payload is 16 + 1 + 1 = 18 bytes.
  /// </summary>
  public override byte[] Serialize() {
    using var stream = new MemoryStream();
    using var writer = new BinaryWriter(stream);
    // This order must stay identical to the read order in Deserialize, since the bytes carry no
    // field names.
    foreach(var flag in new[] { IsNotification, IsTelegramEnabled, NotificationsTelegramIsEnabled, NotificationsTelegramUseCustomBot, NotificationsEmulationEnabled,
               NotificationsSendOrderFilled, NotificationsSendUserNotification, NotificationsSendAlgorithmNotification, NotificationsSendPerformanceAlerts,
               NotificationsSendReportNotification, NotificationsSendReportHourNotification, NotificationsSendBanNotification, NotificationsSendLicenseNotification,
               NotificationsSendUpdateNotification, NotificationsSendListingNotification, NotificationsSendLeverageNotification })
      writer.Write(flag);
    // Null strings are written as empty ones, so a round trip turns null into "".
    writer.Write(NotificationsTelegramChatId ?? "");
    writer.Write(NotificationsTelegramCustomBotToken ?? "");
    // The stream must be flushed before ToArray so that no buffered bytes are lost.
    writer.Flush();
    return stream.ToArray();
  }

  /// <summary>
  /// Reads the same 16 booleans in groups of four, then the two strings. Trailing bytes beyond them
  /// are ignored.
  /// </summary>
  public override bool Deserialize(byte[] data) {
    using var reader = new BinaryReader(new MemoryStream(data));
    // Each tuple reads all of its values before assigning any, so a short payload leaves the
    // earlier groups updated and the failing group unchanged. It then logs and returns false.
    try {
      (IsNotification, IsTelegramEnabled, NotificationsTelegramIsEnabled, NotificationsTelegramUseCustomBot) = (reader.ReadBoolean(), reader.ReadBoolean(), reader.ReadBoolean(), reader.ReadBoolean());
      (NotificationsEmulationEnabled, NotificationsSendOrderFilled, NotificationsSendUserNotification, NotificationsSendAlgorithmNotification) = (reader.ReadBoolean(), reader.ReadBoolean(), reader.ReadBoolean(), reader.ReadBoolean());
      (NotificationsSendPerformanceAlerts, NotificationsSendReportNotification, NotificationsSendReportHourNotification, NotificationsSendBanNotification) = (reader.ReadBoolean(), reader.ReadBoolean(), reader.ReadBoolean(), reader.ReadBoolean());
      (NotificationsSendLicenseNotification, NotificationsSendUpdateNotification, NotificationsSendListingNotification, NotificationsSendLeverageNotification) = (reader.ReadBoolean(), reader.ReadBoolean(), reader.ReadBoolean(), reader.ReadBoolean());
      (NotificationsTelegramChatId, NotificationsTelegramCustomBotToken) = (reader.ReadString(), reader.ReadString());
      return true;
    } catch(Exception ex) {
      LandeRoUtils.MTLog(MTLogLevel.ERROR, ex.Message);
      return false;
    }
  }
}
