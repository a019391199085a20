/*
 * Holds the bot's settings and keeps them in a key-value file named bot.conf under Directory. The
 * constructor loads that file. When the required bot_token or chat_id entry is missing, it asks
 * for them on the console until a save succeeds. Every property setter writes the whole file
 * through TrySaveConfig, which then reads it back through TryLoadConfig. Loading writes straight
 * to the backing fields, so values read from the file skip the range limits the setters apply.
 */
using TorviNex.Commands.Parsers;
using TorviNex.Messangers;
using TorviNex.Types;
using TorviNex.Types.Enums;
using TorviNex.Utils;
using LandeRo;
using LandeRo.Managers;
using Newtonsoft.Json;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;

namespace TorviNex.Commands.Managers;

public sealed class FileConfigManager : Manager
{
    /// <summary>
    /// Used as a plain string prefix, so it needs its own trailing separator: "conf/" gives
    /// "conf/bot.conf".
    /// </summary>
    public readonly string Directory;
    public readonly MessangerType Messanger;
    public readonly int ApiId = 0;
    public readonly string ApiHash = "YOUR_API_HASH";

    /// <summary>
    /// Filled from the default_profiles entry and saved back as its ProfileNames.
    /// </summary>
    public SelectedProfiles ProfileDefaultManager { get; private set; } = new();
    /// <summary>
    /// Keyed by chat id. Each value pairs a string with the word lists of a DefaultTelegramParser,
    /// and the dictionary is stored as JSON under chat_parsers.
    /// </summary>
    public ConcurrentDictionary<long, KeyValuePair<string, DefaultTelegramParser>> ChatParsers { get; private set; } = new();

    private string _telegramToken = string.Empty;
    private string _botApiUrl = string.Empty;
    private long _chatID = 0;
    private LanguageType _language = LanguageType.EN;
    private int _maxActiveComands = 5;
    private int _countButtonColumns = 3;
    private bool _useCoreConnectNotification = true;
    private int _timeNotificationDelay = 30;
    private int _countAttemptsConnect = 3;

    public int MaxActiveCommands
    {
        get => _maxActiveComands;
        set
        {
            // LimitRange(1, 10) is applied before the comparison, and an unchanged value skips the
            // file write.
            var verify = value.LimitRange(1, 10);
            if (_maxActiveComands == verify) return;

            _maxActiveComands = verify;
            TrySaveConfig();
        }
    }
    public int CountButtonColumns
    {
        get => _countButtonColumns;
        set
        {
            // Same pattern as MaxActiveCommands, with the range 1 to 3.
            var count = value.LimitRange(1, 3);
            if (_countButtonColumns != count)
            {
                _countButtonColumns = count;
                TrySaveConfig();
            }
        }
    }
    public LanguageType Language
    {
        get => _language;
        set
        {
            if (_language != value)
            {
                _language = value;
                TrySaveConfig();
            }
        }
    }
    public int TimeNotificationDelay
    {
        get => _timeNotificationDelay;
        set
        {
            // The range is 0 to 86400, that is 3600 * 24.
            var verify = value.LimitRange(0, 3600 * 24);
            if (_timeNotificationDelay != verify)
            {
                _timeNotificationDelay = verify;
                TrySaveConfig();
            }
        }
    }
    public bool UseCoreConnectionNotification
    {
        get => _useCoreConnectNotification;
        set
        {
            // Unlike the setters above, this one and CountAttemptsConnect save even when the value
            // does not change. CountAttemptsConnect applies no range.
            _useCoreConnectNotification = value;
            TrySaveConfig();
        }
    }
    public int CountAttemptsConnect
    {
        get => _countAttemptsConnect;
        set
        {
            _countAttemptsConnect = value;
            TrySaveConfig();
        }
    }

    public string TelegramToken => _telegramToken;
    public string BotApiUrl => _botApiUrl;
    public long ChatID => _chatID;

    public FileConfigManager(string directory, MessangerType messanger, BotController manager) : base(manager)
    {
        Directory = directory;
        Messanger = messanger;

        // CreateConfig waits on console input, so building this manager without a loadable
        // bot.conf needs an interactive console.
        if (!TryLoadConfig())
            CreateConfig();
    }

    public bool TryLoadConfig()
    {
        // The key-value data is read fresh on every call. Optional entries left out of the file
        // keep the values already in the fields.
        var result = LandeRo.Managers.ProfileManager.LoadKVData(Directory + "bot.conf");

        // Required params
        if (result.TryGetValue("bot_token", out var _telegramToken) && !string.IsNullOrEmpty(_telegramToken))
            this._telegramToken = _telegramToken;
        else
            return false;

        // A chat_id that is present but does not parse is only logged. Loading goes on and returns
        // true with the previous _chatID, which TrySaveConfig rejects while it is 0. The locals
        // here shadow the fields, hence the this. prefixes.
        if (result.TryGetValue("chat_id", out var _chatId) && !string.IsNullOrEmpty(_chatId))
        {
            if (Validator.TryParse(_chatId, out long chatID))
                this._chatID = chatID;
            else
                MTLogger.Error($"Invalide config: chat_id");
        }
        else
            return false;

        // Optoinal params
        if (result.TryGetValue("bot_api_url", out var botApiUrl))
            _botApiUrl = botApiUrl;

        if (result.TryGetValue("language", out var _lang) && !string.IsNullOrEmpty(_lang))
        {
            // Enum.TryParse also accepts numbers such as "1", so the int.TryParse check turns
            // numeric text into EN instead of an enum value. Names match in any case.
            if (Enum.TryParse<LanguageType>(_lang, true, out var language) && !int.TryParse(_lang, out _))
                _language = language;
            else
                _language = LanguageType.EN;
        }

        if (result.TryGetValue("default_profiles", out var _profiles) && !string.IsNullOrEmpty(_profiles))
        {
            // The selection is cleared first so a reload replaces it rather than adding to it.
            // ProfileManager.Profiles is passed along with the saved names.
            ProfileDefaultManager.profiles.Clear();
            ProfileDefaultManager.AddList(_profiles,
                                           ProfileManager.Profiles, out _, out _, false);
        }

        if (result.TryGetValue("max_active_commands", out var _maxComands) && !string.IsNullOrEmpty(_maxComands))
        {
            if (Validator.TryParse(_maxComands, out int maxComands))
                _maxActiveComands = maxComands;
            else
                MTLogger.Error($"Invalide config: max_active_commands");
        }

        if (result.TryGetValue("count_button_columns", out var _countButtonColumns) && !string.IsNullOrEmpty(_countButtonColumns))
        {
            if (Validator.TryParse(_countButtonColumns, out int countButtonColumns))
                this._countButtonColumns = countButtonColumns;
            else
                MTLogger.Error($"Invalide config: count_button_columns");
        }

        if (result.TryGetValue("time_notification_delay", out var _timeNotificationDelay) && !string.IsNullOrEmpty(_timeNotificationDelay))
        {
            if (Validator.TryParse(_timeNotificationDelay, out int timeNotificationDelay))
                this._timeNotificationDelay = timeNotificationDelay;
            else
                MTLogger.Error($"Invalide config: time_notification_delay");
        }

        if (result.TryGetValue("use_core_connect_notification", out var _useCoreConnectNotification) && !string.IsNullOrEmpty(_useCoreConnectNotification))
        {
            if (Validator.TryParse(_useCoreConnectNotification, out bool useCoreConnectNotification))
                this._useCoreConnectNotification = useCoreConnectNotification;
            else
                MTLogger.Error($"Invalide config: use_core_connect_notification");
        }

        if (result.TryGetValue("chat_parsers", out var _chatParsers) && !string.IsNullOrEmpty(_chatParsers))
        {
            // TrySaveConfig lowercases this JSON. Newtonsoft matches property names without regard
            // to case, so the fields still fill, but keys and words come back in lower case.
            var tempParsers = JsonConvert.DeserializeObject<ConcurrentDictionary<long, KeyValuePair<string, DefaultTelegramParser>>>(_chatParsers,
                new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace });

            foreach (var item in tempParsers)
            {
                // Each parser is rebuilt with only these ten word lists. TryAdd leaves an entry
                // already in ChatParsers untouched, so a reload after a save does not replace
                // parsers held in memory.
                ChatParsers.TryAdd(item.Key, new KeyValuePair<string, DefaultTelegramParser>(
                    item.Value.Key,
                    new DefaultTelegramParser()
                    {
                        KeyWords = item.Value.Value.KeyWords,
                        FuturesWords = item.Value.Value.FuturesWords,
                        SpotWords = item.Value.Value.SpotWords,
                        DeliveryWords = item.Value.Value.DeliveryWords,
                        MarginalWords = item.Value.Value.MarginalWords,
                        BuyWords = item.Value.Value.BuyWords,
                        SellWords = item.Value.Value.SellWords,
                        BinanceWords = item.Value.Value.BinanceWords,
                        OkxWords = item.Value.Value.OkxWords,
                        ByBitWords = item.Value.Value.ByBitWords
                        
                    }));
            }
        }

        // This key is spelled the same way in TrySaveConfig. Both must change together or the
        // value stops round-tripping.
        if (result.TryGetValue("coun_attempts-connect", out var _countAttempts) && !string.IsNullOrEmpty(_countAttempts))
        {
            if (Validator.TryParse(_countAttempts, out int countAttempts))
                this._countAttemptsConnect = countAttempts;
            else
                MTLogger.Error($"Invalide config: coun_attempts-connect");
        }

        // Clears the loaded pairs and forces a full garbage collection, so each load, and so each
        // save, costs a collection.
        result.Clear();
        GC.Collect();
        return true;
    }

    public bool TrySaveConfig()
    {
        // Without a token and a nonzero chat id nothing is written, and setters then keep their
        // change only in memory.
        if (string.IsNullOrEmpty(_telegramToken) || ChatID == 0)
            return false;

        // Every setting is written each time, including the whole ChatParsers JSON in lower case.
        var result = LandeRo.Managers.ProfileManager.SaveKVData(Directory + "bot.conf", new Dictionary<string, string>()
        {
            { "language", Language.ToString() },
            { "bot_token", TelegramToken },
            { "bot_api_url", BotApiUrl },
            { "chat_id", ChatID.ToString() },
            { "default_profiles", ProfileDefaultManager.ProfileNames },
            { "max_active_commands", _maxActiveComands.ToString()},
            { "count_button_columns", _countButtonColumns.ToString() },
            { "use_core_connect_notification", _useCoreConnectNotification.ToString() },
            { "time_notification_delay", _timeNotificationDelay.ToString() },
            { "chat_parsers", JsonConvert.SerializeObject(ChatParsers).ToLower() },
            { "coun_attempts-connect", _countAttemptsConnect.ToString() },
        }, false);

        // A successful write is followed by a reload. The result therefore also reports whether
        // the file reads back with both required entries.
        return result ? TryLoadConfig() : result;
    }

    /// <summary>
    /// Loops until TrySaveConfig succeeds. Each round clears the token and chat id and asks for
    /// them again.
    /// </summary>
    public void CreateConfig()
    {
        do
        {
            _telegramToken = string.Empty;
            _chatID = 0;

            // An empty line, or a null from ReadLine at end of input, repeats the prompt.
            while (string.IsNullOrEmpty(_telegramToken))
            {
                Console.Write($"Input BotToken: ");
                _telegramToken = Console.ReadLine();
            }

            while (_chatID == 0)
            {
                Console.Write("Input ChatID: ");
                // Text that does not parse, and the value 0, both leave _chatID at 0 and repeat
                // the prompt.
                if (!Validator.TryParse(Console.ReadLine(), out _chatID))
                    _chatID = 0;
            }

            // Only these three settings are reset to defaults. The other settings keep what the
            // fields already held.
            _language = LanguageType.EN;
            _maxActiveComands = 5;
            _countButtonColumns = 3;
        }
        while (!TrySaveConfig());
    }
}
