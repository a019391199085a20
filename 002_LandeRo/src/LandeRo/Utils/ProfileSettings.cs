using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;

namespace LandeRo.Utils
{
    // A profile's settings: a string -> string map with typed properties over it.
    // Between BeginUpdate() and EndUpdate() assignments are only collected: EndUpdate() hands them out as
    // changed and deleted keys (null deletes a key) and writes them into Settings only when asked to commit.
    // Outside an update an assignment is written into Settings at once.
    public class ProfileSettings
    {
        private const string FORMAT_VERSION = "FormatVersion";

        private const string BLACKLIST_MARKET_TYPES = "BlackList.MarketTypes";
        private const string BLACKLIST_QUOTES = "BlackList.Quotes";
        private const string BLACKLIST_SYMBOLS = "BlackList.Symbols";

        private const string AUTO_STOP_ALGORITHM_BALANCE_FILTERS = "AutoStopAlgorithm.BalanceFilters";
        private const string AUTO_STOP_ALGORITHM_REPORTS_FILTERS = "AutoStopAlgorithm.ReportsFilters";

        private const string NOTIFICATIONS_EMULATION_ENABLED = "Notifications.EmulationEnabled";
        private const string NOTIFICATIONS_SEND_ORDER_FILLED = "Notifications.SendOrderFilled";
        private const string NOTIFICATIONS_SEND_USER_NOTIFICATION = "Notifications.SendUserNotification";
        private const string NOTIFICATIONS_SEND_ALGORITHM_NOTIFICATION = "Notifications.SendAlgorithmNotification";
        private const string NOTIFICATIONS_SEND_PERFORMANCE_ALERTS = "Notifications.SendPerformanceAlerts";
        private const string NOTIFICATIONS_SEND_REPORT_NOTIFICATION = "Notifications.SendReportNotification";
        private const string NOTIFICATIONS_SEND_REPORT_HOUR_NOTIFICATION = "Notifications.SendReportHourNotification";
        private const string NOTIFICATIONS_SEND_BAN_NOTIFICATION = "Notifications.SendBanNotification";
        private const string NOTIFICATIONS_SEND_LICENSE_NOTIFICATION = "Notifications.SendLicenseNotification";
        private const string NOTIFICATIONS_SEND_UPDATE_NOTIFICATION = "Notifications.SendUpdateNotification";
        private const string NOTIFICATIONS_SEND_LISTING_NOTIFICATION = "Notifications.SendListingNotification";
        private const string NOTIFICATIONS_SEND_LEVERAGE_NOTIFICATION = "Notifications.SendLeverageNotification";
        private const string NOTIFICATIONS_TELEGRAM_IS_ENABLED = "Notifications.Telegram.IsEnabled";
        private const string NOTIFICATIONS_TELEGRAM_CHAT_ID = "Notifications.Telegram.ChatId";
        private const string NOTIFICATIONS_TELEGRAM_USE_CUSTOM_BOT = "Notifications.Telegram.UseCustomBot";
        private const string NOTIFICATIONS_TELEGRAM_CUSTOM_BOT_TOKEN = "Notifications.Telegram.CustomBotToken";

        private const string EMPTY_JSON_LIST = "[]";

        private readonly ConcurrentDictionary<string, string> _settings;
        private readonly object _updateLock = new object();

        private bool _isUpdating;
        private Dictionary<string, string> _updated;
        private HashSet<string> _deleted;

        public ProfileSettings(ConcurrentDictionary<string, string> settings)
        {
            _settings = settings ?? new ConcurrentDictionary<string, string>();
        }

        public IReadOnlyDictionary<string, string> Settings => _settings;

        public int FormatVersion => int.TryParse(GetValue(FORMAT_VERSION), NumberStyles.Integer, CultureInfo.InvariantCulture, out var version) ? version : 0;

        #region JSON lists

        public string BlackListMarketTypes
        {
            get => GetValue(BLACKLIST_MARKET_TYPES) ?? EMPTY_JSON_LIST;
            set => SetValue(BLACKLIST_MARKET_TYPES, value);
        }

        public string BlackListQuotes
        {
            get => GetValue(BLACKLIST_QUOTES) ?? EMPTY_JSON_LIST;
            set => SetValue(BLACKLIST_QUOTES, value);
        }

        public string BlackListSymbols
        {
            get => GetValue(BLACKLIST_SYMBOLS) ?? EMPTY_JSON_LIST;
            set => SetValue(BLACKLIST_SYMBOLS, value);
        }

        public string AutoStopAlgorithmBalanceFilters
        {
            get => GetValue(AUTO_STOP_ALGORITHM_BALANCE_FILTERS) ?? EMPTY_JSON_LIST;
            set => SetValue(AUTO_STOP_ALGORITHM_BALANCE_FILTERS, value);
        }

        public string AutoStopAlgorithmReportsFilters
        {
            get => GetValue(AUTO_STOP_ALGORITHM_REPORTS_FILTERS) ?? EMPTY_JSON_LIST;
            set => SetValue(AUTO_STOP_ALGORITHM_REPORTS_FILTERS, value);
        }

        #endregion

        #region Notifications

        public bool NotificationsEmulationEnabled
        {
            get => GetBool(NOTIFICATIONS_EMULATION_ENABLED);
            set => SetBool(NOTIFICATIONS_EMULATION_ENABLED, value);
        }

        public bool NotificationsSendOrderFilled
        {
            get => GetBool(NOTIFICATIONS_SEND_ORDER_FILLED);
            set => SetBool(NOTIFICATIONS_SEND_ORDER_FILLED, value);
        }

        public bool NotificationsSendUserNotification
        {
            get => GetBool(NOTIFICATIONS_SEND_USER_NOTIFICATION);
            set => SetBool(NOTIFICATIONS_SEND_USER_NOTIFICATION, value);
        }

        public bool NotificationsSendAlgorithmNotification
        {
            get => GetBool(NOTIFICATIONS_SEND_ALGORITHM_NOTIFICATION);
            set => SetBool(NOTIFICATIONS_SEND_ALGORITHM_NOTIFICATION, value);
        }

        public bool NotificationsSendPerformanceAlerts
        {
            get => GetBool(NOTIFICATIONS_SEND_PERFORMANCE_ALERTS);
            set => SetBool(NOTIFICATIONS_SEND_PERFORMANCE_ALERTS, value);
        }

        public bool NotificationsSendReportNotification
        {
            get => GetBool(NOTIFICATIONS_SEND_REPORT_NOTIFICATION);
            set => SetBool(NOTIFICATIONS_SEND_REPORT_NOTIFICATION, value);
        }

        public bool NotificationsSendReportHourNotification
        {
            get => GetBool(NOTIFICATIONS_SEND_REPORT_HOUR_NOTIFICATION);
            set => SetBool(NOTIFICATIONS_SEND_REPORT_HOUR_NOTIFICATION, value);
        }

        public bool NotificationsSendBanNotification
        {
            get => GetBool(NOTIFICATIONS_SEND_BAN_NOTIFICATION);
            set => SetBool(NOTIFICATIONS_SEND_BAN_NOTIFICATION, value);
        }

        public bool NotificationsSendLicenseNotification
        {
            get => GetBool(NOTIFICATIONS_SEND_LICENSE_NOTIFICATION);
            set => SetBool(NOTIFICATIONS_SEND_LICENSE_NOTIFICATION, value);
        }

        public bool NotificationsSendUpdateNotification
        {
            get => GetBool(NOTIFICATIONS_SEND_UPDATE_NOTIFICATION);
            set => SetBool(NOTIFICATIONS_SEND_UPDATE_NOTIFICATION, value);
        }

        public bool NotificationsSendListingNotification
        {
            get => GetBool(NOTIFICATIONS_SEND_LISTING_NOTIFICATION);
            set => SetBool(NOTIFICATIONS_SEND_LISTING_NOTIFICATION, value);
        }

        public bool NotificationsSendLeverageNotification
        {
            get => GetBool(NOTIFICATIONS_SEND_LEVERAGE_NOTIFICATION);
            set => SetBool(NOTIFICATIONS_SEND_LEVERAGE_NOTIFICATION, value);
        }

        public bool NotificationsTelegramIsEnabled
        {
            get => GetBool(NOTIFICATIONS_TELEGRAM_IS_ENABLED);
            set => SetBool(NOTIFICATIONS_TELEGRAM_IS_ENABLED, value);
        }

        public string NotificationsTelegramChatId
        {
            get => GetValue(NOTIFICATIONS_TELEGRAM_CHAT_ID) ?? string.Empty;
            set => SetValue(NOTIFICATIONS_TELEGRAM_CHAT_ID, value);
        }

        public bool NotificationsTelegramUseCustomBot
        {
            get => GetBool(NOTIFICATIONS_TELEGRAM_USE_CUSTOM_BOT);
            set => SetBool(NOTIFICATIONS_TELEGRAM_USE_CUSTOM_BOT, value);
        }

        public string NotificationsTelegramCustomBotToken
        {
            get => GetValue(NOTIFICATIONS_TELEGRAM_CUSTOM_BOT_TOKEN) ?? string.Empty;
            set => SetValue(NOTIFICATIONS_TELEGRAM_CUSTOM_BOT_TOKEN, value);
        }

        #endregion

        #region Update

        public void BeginUpdate()
        {
            lock (_updateLock)
            {
                _isUpdating = true;
                _updated = new Dictionary<string, string>();
                _deleted = new HashSet<string>();
            }
        }

        public void CancelUpdate()
        {
            lock (_updateLock)
            {
                _isUpdating = false;
                _updated = null;
                _deleted = null;
            }
        }

        // Returns false when no update is running (never begun or cancelled).
        public bool EndUpdate(out Dictionary<string, string> changes, out HashSet<string> deleted, bool commit)
        {
            lock (_updateLock)
            {
                changes = _updated;
                deleted = _deleted;

                if (!_isUpdating)
                    return false;

                _isUpdating = false;
                _updated = null;
                _deleted = null;

                if (commit)
                {
                    foreach (var (key, value) in changes)
                        _settings[key] = value;

                    foreach (var key in deleted)
                        _settings.TryRemove(key, out _);
                }

                return true;
            }
        }

        #endregion

        private string GetValue(string key)
        {
            lock (_updateLock)
            {
                if (_isUpdating)
                {
                    if (_updated.TryGetValue(key, out var updatedValue))
                        return updatedValue;

                    if (_deleted.Contains(key))
                        return null;
                }

                return _settings.TryGetValue(key, out var value) ? value : null;
            }
        }

        private void SetValue(string key, string value)
        {
            lock (_updateLock)
            {
                if (!_isUpdating)
                {
                    if (value == null)
                        _settings.TryRemove(key, out _);
                    else
                        _settings[key] = value;

                    return;
                }

                _updated.Remove(key);
                _deleted.Remove(key);

                var exists = _settings.TryGetValue(key, out var currentValue);
                if (value == null)
                {
                    if (exists)
                        _deleted.Add(key);
                }
                else if (!exists || currentValue != value)
                {
                    _updated[key] = value;
                }
            }
        }

        private bool GetBool(string key)
        {
            return AppSettings.TryParseBool(GetValue(key), out var value) && value;
        }

        private void SetBool(string key, bool value)
        {
            SetValue(key, value ? "true" : "false");
        }
    }
}
