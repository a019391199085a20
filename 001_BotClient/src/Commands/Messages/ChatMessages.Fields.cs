/*
 * Supplies the bot's user-visible captions as static read-only properties of a partial class:
 * button labels for the main menu, position, signal, auto-stop, algorithm and core screens, plus
 * field labels used in messages. Each property is an expression body that checks the shared
 * Language member when it is read. It returns the Russian variant when Language equals
 * LanguageType.RU and the English variant for any other value. Nothing is cached, so changing
 * Language changes every caption on its next read with no other call needed. A caller that stores
 * a returned string keeps the language that was active when it read it.
 */
using TorviNex.Types.Enums;

namespace TorviNex.Commands.Messages;
/// <summary>
/// Static clas containing constants such as message texts, button captions, field names, etc.
/// </summary>
public static partial class ChatMessages
{
    #region [  BUTTON TEXT  ]

    #region [  MAIN COMMANDS  ]
    /// <summary>
    /// Every property in this class follows this pattern. The ternary compares Language with
    /// LanguageType.RU only, so any other LanguageType value falls through to the English text.
    /// Supporting a third language therefore means editing each property rather than just extending
    /// the enum.
    /// </summary>
    public static string TextButtonExecute => Language == LanguageType.RU ? "Выполнить" : "Execute";
    /// <summary>
    /// Its Russian text is the same as TextButtonPositions further down, while the English texts
    /// differ ("Position" versus "Positions"). With RU active, the two captions cannot be told
    /// apart by their text.
    /// </summary>
    public static string TextButton_Position => Language == LanguageType.RU ? "Позиции" : "Position";
    /// <summary>
    /// Its Russian text matches TextButtonPanic below while the English texts differ, so with RU
    /// active the two buttons show identical labels.
    /// </summary>
    public static string TextButtonPanicSell => Language == LanguageType.RU ? "Паника" : "Panic sell";
    public static string TextButtonAlgorithm => Language == LanguageType.RU ? "Алгоритмы" : "Algorithm";
    public static string TextButtonMarketAndAssets => Language == LanguageType.RU ? "Рынок и Aктивы" : "Market and Assets";
    public static string TextButtonAlgorithmParameters => Language == LanguageType.RU ? "Параметры алгоритма" : "Algorithm parameters";
    public static string TextButtonBalance => Language == LanguageType.RU ? "Баланс" : "Balance";
    public static string TextButtonSignals => Language == LanguageType.RU ? "Сигналы" : "Signals";
    public static string TextButtonTelegramSettings => Language == LanguageType.RU ? "Telegram настройки" : "Telegram settings";
    public static string TextButtonAutoStops => Language == LanguageType.RU ? "Авто-стопы" : "Autostops";
    public static string TextButtonCore => Language == LanguageType.RU ? "Ядро" : "Core";
    public static string TextButtonStatus => Language == LanguageType.RU ? "Статус" : "Status";
    public static string TextButtonRestart => Language == LanguageType.RU ? "Перезагрузить" : "Restart";
    /// <summary>
    /// The restart captions share a leading word. In both languages each longer variant begins with
    /// the plain restart text, so matching a label by prefix rather than by equality would hit the
    /// plain restart first.
    /// </summary>
    public static string TextButtonRestartNoUpdate => Language == LanguageType.RU ? "Перезагрузить не обновляя" : "Restart no Update";
    public static string TextButtonRestartClearDat => Language == LanguageType.RU ? "Перезагрузить и очистить кэш ордеров" : "Restart and clear orders cache";
    public static string TextButtonRestartClearArchiveData => Language == LanguageType.RU ? "Перезагрузить и очистить архив данных" : "Restart and clear archive data";
    /// <summary>
    /// Yields exactly the same strings as FieldShutDuwn in both languages.
    /// </summary>
    public static string TextButtonShutDown => Language == LanguageType.RU ? "Выключить" : "Shut down";
    #endregion

    #region [  POSITION  ]

    /// <summary>
    /// These period captions carry their duration only inside the text, from 1 hour up to 30 days.
    /// No numeric span is held here, so a handler must map the label to a duration itself.
    /// </summary>
    public static string TextButtonH1 => Language == LanguageType.RU ? "1 час" : "1 hour";
    public static string TextButtonH2 => Language == LanguageType.RU ? "2 часа" : "2 hours";
    public static string TextButtonH3 => Language == LanguageType.RU ? "3 часа" : "3 hours";
    public static string TextButtonH6 => Language == LanguageType.RU ? "6 часа" : "6 hours";
    public static string TextButtonH12 => Language == LanguageType.RU ? "12 часов" : "12 hours";
    public static string TextButtonD1 => Language == LanguageType.RU ? "1 день" : "1 day";
    public static string TextButtonD3 => Language == LanguageType.RU ? "3 дня" : "3 days";
    public static string TextButtonD7 => Language == LanguageType.RU ? "7 дней" : "7 days";
    public static string TextButtonD30 => Language == LanguageType.RU ? "30 дней" : "30 days";

    /// <summary>
    /// Add, Cancel and Panic are generic captions reused across position screens. Panic's Russian
    /// text equals TextButtonPanicSell's.
    /// </summary>
    public static string TextButtonAdd => Language == LanguageType.RU ? "Добавить" : "Add";
    public static string TextButtonCancel => Language == LanguageType.RU ? "Отменить" : "Cancel";
    public static string TextButtonPanic => Language == LanguageType.RU ? "Паника" : "Panic";
    /// <summary>
    /// The three list captions differ in both languages, so each can be matched by text whichever
    /// language is active.
    /// </summary>
    public static string TextbuttonOrderList => Language == LanguageType.RU ? "Список ордеров" : "Order list";
    public static string TextbuttonTPSLList => Language == LanguageType.RU ? "Список ТПСЛ" : "TPSL List";
    public static string TextbuttonList => Language == LanguageType.RU ? "Список" : "List";

    #endregion

    #region [  SIGNALS  ]

    public static string TextButtonChannels => Language == LanguageType.RU ? "Каналы" : "Channels";
    public static string TextButtonChannelsSettings => Language == LanguageType.RU ? "Настройки каналов" : "Channels settings";
    public static string TextButtonSelected => Language == LanguageType.RU ? "Выбранные" : "Selected";
    /// <summary>
    /// Shares the Russian text "Удалить" with TextButton_Delete in the core section, while the
    /// English texts differ ("Remove" versus "Delete").
    /// </summary>
    public static string TextButtonRemove => Language == LanguageType.RU ? "Удалить" : "Remove";

    #endregion

    #region [  TELEGRAM SETTINGS  ]

    /// <summary>
    /// Despite the add in its name, the text contains no verb. It returns the same strings as
    /// FieldTelegramProfile in both languages.
    /// </summary>
    public static string TextButtonAddTelegramProfile => Language == LanguageType.RU ? "Telegram профиль" : "Telegram profile";
    public static string TextButtonClose => Language == LanguageType.RU ? "Закрыть" : "Close";

    #endregion

    #region [  AUTO STOPS  ]

    /// <summary>
    /// Stop all and Start all are a pair whose texts differ in both languages.
    /// </summary>
    public static string TextButtonStopAll => Language == LanguageType.RU ? "Остановить все" : "Stop all";
    public static string TextButtonStartAll => Language == LanguageType.RU ? "Запустить все" : "Start all";

    #endregion

    #region [  ALGORITHM  ]

    public static string TextButtonEditAlgorithm => Language == LanguageType.RU ? "Редактировать алгоритм" : "Edit algorithm";
    public static string TextButtonAlgorithmManagement => Language == LanguageType.RU ? "Менеджмент" : "Management";
    /// <summary>
    /// Its English text "Start" is a prefix of TextButtonStartAll's "Start all", and the same holds
    /// for the Russian pair.
    /// </summary>
    public static string TextButtonRun => Language == LanguageType.RU ? "Запустить" : "Start";

    public static string TextButtonAlgorithmName => Language == LanguageType.RU ? "Название алгоритма" : "Algorithm name";

    /// <summary>
    /// This and the following algorithm captions repeat texts used by the field labels: Market
    /// matches FieldMarket, Symbol matches FieldSymbol, Side matches FieldSide, and the two
    /// order-size captions match FieldOrderSize and FieldMinOrderSize in both languages.
    /// </summary>
    public static string TextButtonMarketType => Language == LanguageType.RU ? "Рынок" : "Market";
    public static string TextButtonSymbol => Language == LanguageType.RU ? "Торговая пара" : "Symbol";
    public static string TextButtonQuoteAssets => Language == LanguageType.RU ? "Квотируемые активы" : "Quote assets";
    public static string TextButtonWhiteList => Language == LanguageType.RU ? "Белый список" : "White list";
    public static string TextButtonBlackList => Language == LanguageType.RU ? "Черный список" : "Black list";

    public static string TextButtonSide => Language == LanguageType.RU ? "Направление" : "Side";
    public static string TextButtonEmulationMode => Language == LanguageType.RU ? "Режим эмуляции" : "Emulation mode";
    public static string TextButtonIcebergOrder => Language == LanguageType.RU ? "Айсберг ордер" : "Iceberg order";
    public static string TextButtonOrderSize => Language == LanguageType.RU ? "Размер ордера" : "Order size";
    public static string TextButtonOrderSizeMinValue => Language == LanguageType.RU ? "Минимальный размер ордера" : "Min order size";

    /// <summary>
    /// The Use TP, Use SL and Use trailing captions each have a percentage companion, except TP,
    /// which has no percentage caption in this section.
    /// </summary>
    public static string TextButtonTpIsOn => Language == LanguageType.RU ? "Использовать ТП" : "Use TP";
    public static string TextButtonSlIsOn => Language == LanguageType.RU ? "Использовать СЛ" : "Use SL";
    public static string TextButtonSlPercentage => Language == LanguageType.RU ? "Процент СЛ" : "SL percentage";
    public static string TextButtonTsIsOn => Language == LanguageType.RU ? "Использовать трейлинг" : "Use trailing";
    public static string TextButtonTsPercentage => Language == LanguageType.RU ? "Процент трейлинга" : "Trailing percentage";

    public static string TextButtonShotDistance => Language == LanguageType.RU ? "Дистанция" : "Distance";
    public static string TextButtonShotBuffer => Language == LanguageType.RU ? "Буфер" : "Buffer";
    public static string TextButtonShotFollowPriceDelay => Language == LanguageType.RU ? "Задержка следования за ценой" : "Follow price delay";
    /// <summary>
    /// Source type is the setting label; Ticker and Trades below are the two choice captions
    /// offered for it.
    /// </summary>
    public static string TextButtonShotTradeSource => Language == LanguageType.RU ? "Тип источника" : "Source type";
    public static string TextButtonTickerSource => Language == LanguageType.RU ? "Тикер" : "Ticker";
    public static string TextButtonTradeSource => Language == LanguageType.RU ? "Сделки" : "Trades";

    /// <summary>
    /// Captions for the averaging algorithm's parameters: two period lengths and two distances.
    /// </summary>
    public static string TextButtonAverageLongPeriod => Language == LanguageType.RU ? "Длинный промежуток" : "Long period";
    public static string TextButtonAverageShortPeriod => Language == LanguageType.RU ? "Короткий промежуток" : "Short period";
    public static string TextButtonAveragePriceDistance => Language == LanguageType.RU ? "Расстояние ордера" : "Order price distance";
    public static string TextButtonAverageTriggerDistance => Language == LanguageType.RU ? "Дельта срабатывания" : "Trigger distance";

    /// <summary>
    /// Captions for the volume-based parameters: a quote-asset volume level, a minimum and maximum
    /// distance, and a volume buffer.
    /// </summary>
    public static string TextButtonQuoteAssetsVolumeLevel => Language == LanguageType.RU ? "Объём квотируемых активов" : "Quote assets volume";
    public static string TextButtonMinDistance => Language == LanguageType.RU ? "Минимальное расстояние" : "Min distance";
    public static string TextButtonMaxDistance => Language == LanguageType.RU ? "Максимальное расстояние" : "Max distance";
    public static string TextButtonVolumeBuffer => Language == LanguageType.RU ? "Буфер по объёму" : "Volume buffer";

    public static string TextButtonChannelList => Language == LanguageType.RU ? "Список каналов" : "Channel list";

    /// <summary>
    /// Time frame, the two deltas and signal frequency label the parameters of a delta-based signal
    /// setting.
    /// </summary>
    public static string TextButtonAvgTimeFrame => Language == LanguageType.RU ? "Временной промежуток" : "Time frame";
    public static string TextButtonBidDelta => Language == LanguageType.RU ? "Дельта падения" : "Bid delta";
    public static string TextButtonAskDelta => Language == LanguageType.RU ? "Дельта роста" : "Ask delta";
    public static string TextButtonSignalFrequency => Language == LanguageType.RU ? "Частота сигнала" : "Signal frequency";

    #endregion

    #region [  CORE  ]

    /// <summary>
    /// Login and LogOut differ in both languages. TextButton_Delete shares its Russian text with
    /// TextButtonRemove.
    /// </summary>
    public static string TextButtonLogIn => Language == LanguageType.RU ? "Авторизоваться" : "Login";
    public static string TextButtonLogOut => Language == LanguageType.RU ? "Выйти" : "LogOut";
    public static string TextButton_Delete => Language == LanguageType.RU ? "Удалить" : "Delete";

    public static string TextButtonTelegramEnabled => Language == LanguageType.RU ? "Telegram уведомления" : "Telegram Enabled";
    public static string TextButtonChangeNotifications => Language == LanguageType.RU ? "Настроить уведомления" : "Change notifications";
    /// <summary>
    /// Labels the setting that switches the Telegram interface. The other two captions in this
    /// group cover notifications.
    /// </summary>
    public static string TextButtonTelegramLayoutText => Language == LanguageType.RU ? "Telegram интерфейс" : "Telegram layout";

    /// <summary>
    /// Leverage and margin captions are distinct in both languages.
    /// </summary>
    public static string TextButtonModifyLeverage => Language == LanguageType.RU ? "Изменить плечо" : "Modify leverage";
    public static string TextButtonModifyMargin => Language == LanguageType.RU ? "Изменить маржу" : "Modify margin";

    public static string TextButtonTradePair => Language == LanguageType.RU ? "Торговые пары" : "Trade pairs";
    /// <summary>
    /// Matches TextButton_Position in Russian but reads "Positions" in English.
    /// </summary>
    public static string TextButtonPositions => Language == LanguageType.RU ? "Позиции" : "Positions";
    public static string TextButtonReport => Language == LanguageType.RU ? "Отчёты" : "Reports";

    /// <summary>
    /// Menu, Repeat and Help are navigation captions distinct in both languages.
    /// </summary>
    public static string TextButtonMenu => Language == LanguageType.RU ? "Меню" : "Menu";
    public static string TextButtonRepeat => Language == LanguageType.RU ? "Повторить" : "Repeat";
    public static string TextButtonHelp => Language == LanguageType.RU ? "Справка" : "Help";

    public static string TextButton_AddProfile => Language == LanguageType.RU ? "Добавить профиль" : "Add profile";
    /// <summary>
    /// Both branches of the ternary hold the same exchange name, so these three captions do not
    /// change with Language.
    /// </summary>
    public static string TextButtonBinance => Language == LanguageType.RU ? "Binance" : "Binance";
    public static string TextButtonOKX => Language == LanguageType.RU ? "OKX" : "OKX";
    public static string TextButtonBybit => Language == LanguageType.RU ? "Bybit" : "Bybit";

    /// <summary>
    /// A single-word caption, "Table", for the core status view.
    /// </summary>
    public static string TextButtonCoreStatusTable => Language == LanguageType.RU ? "Таблица" : "Table";

    #endregion

    #region [  Data buttons  ]
    /// <summary>
    /// Unlike the captions, this chooses between the class's URL_TELEGRAM_CHAT_RU and
    /// URL_TELEGRAM_CHAT_EN constants rather than literal text, so the chat link offered follows
    /// the active language.
    /// </summary>
    public static string DataButtonURLMTChat => Language == LanguageType.RU ? URL_TELEGRAM_CHAT_RU : URL_TELEGRAM_CHAT_EN;
    #endregion

    #endregion

    #region [  FIELDS  ]
    /// <summary>
    /// Login code, password and instruction label the fields shown during authorisation.
    /// </summary>
    public static string FieldLoginCode => Language == LanguageType.RU ? "Логин код" : "Login code";
    public static string FieldPassword => Language == LanguageType.RU ? "Пароль" : "Password";
    public static string FieldInstruction => Language == LanguageType.RU ? "Инструкция" : "Instruction";

    /// <summary>
    /// Returns the same strings as FieldProfile in both languages.
    /// </summary>
    public static string FieldProfileTelegrm => Language == LanguageType.RU ? "Профиль" : "Profile";

    public static string FieldRestart => Language == LanguageType.RU ? "Перезагрузить" : "Restart";
    /// <summary>
    /// Matches TextButtonRestartNoUpdate in Russian, but its English text differs in the case of
    /// one letter. An ordinal, case-sensitive comparison therefore treats the two English labels as
    /// different strings.
    /// </summary>
    public static string FieldRestartNoUpdate => Language == LanguageType.RU ? "Перезагрузить не обновляя" : "Restart no update";
    /// <summary>
    /// Identical in both languages to TextButtonRestartClearDat.
    /// </summary>
    public static string FieldRestartClearOrderCache => Language == LanguageType.RU ? "Перезагрузить и очистить кэш ордеров" : "Restart and clear orders cache";
    public static string FieldRestartClearArchiveData => Language == LanguageType.RU ? "Перезагрузить и очистить архив данных" : "Restart and clear archive data";
    public static string FieldShutDuwn => Language == LanguageType.RU ? "Выключить" : "Shut down";

    public static string FieldProfileUserName => Language == LanguageType.RU ? "Имя" : "Name";
    public static string FieldProfile => Language == LanguageType.RU ? "Профиль" : "Profile";
    public static string FieldProfiles => Language == LanguageType.RU ? "Профили" : "Profiles";

    /// <summary>
    /// From and To label the two ends of a range or transfer. The market fields below add the
    /// matching "from market" and "to market" forms.
    /// </summary>
    public static string FieldFrom => Language == LanguageType.RU ? "От" : "From";
    public static string FieldTo => Language == LanguageType.RU ? "До" : "To";

    public static string FieldMarket => Language == LanguageType.RU ? "Рынок" : "Market";
    public static string FieldFromMarket => Language == LanguageType.RU ? "Из рынка" : "From market";
    public static string FieldToMarket => Language == LanguageType.RU ? "В рынок" : "To market";
    public static string FieldMarkets => Language == LanguageType.RU ? "Рынки" : "Markets";

    /// <summary>
    /// In English the label reads "Margin type", while the Russian text is the single word for
    /// margin.
    /// </summary>
    public static string FieldMarginType => Language == LanguageType.RU ? "Маржа" : "Margin type";

    public static string FieldSymbol => Language == LanguageType.RU ? "Торговая пара" : "Symbol";
    public static string FieldSymbols => Language == LanguageType.RU ? "Торговые пары" : "Symbols";
    /// <summary>
    /// Labels the symbols excluded from an operation. Singular, plural and except forms are three
    /// separate strings.
    /// </summary>
    public static string FieldSymbolsExcept => Language == LanguageType.RU ? "Исключить торговые пары" : "Except symbols";

    public static string FieldAmount => Language == LanguageType.RU ? "Количество" : "Amount";
    public static string FieldQuote => Language == LanguageType.RU ? "Котировка" : "Quote";
    /// <summary>
    /// In English this equals TextButtonQuoteAssets ("Quote assets"), but the Russian texts differ,
    /// so the two match only when English is active.
    /// </summary>
    public static string FieldQuoteAssets => Language == LanguageType.RU ? "Квотируемые пары" : "Quote assets";

    public static string FieldInfo => Language == LanguageType.RU ? "Информация" : "Info";
    public static string FieldComment => Language == LanguageType.RU ? "Коментарий" : "Comment";

    // ORDER FIELDS
    public static string FieldSide => Language == LanguageType.RU ? "Направление" : "Side";
    public static string FieldOrderType => Language == LanguageType.RU ? "Тип ордера" : "Order type";
    /// <summary>
    /// Labels a percentage added to a stop-limit order. The Russian wording differs from a literal
    /// translation of the English.
    /// </summary>
    public static string FieldStopPricePercentage => Language == LanguageType.RU ? "Прибавление к cтоп-лимитному ордеру" : "Stop price percentage";
    public static string FieldOrderSize => Language == LanguageType.RU ? "Размер ордера" : "Order size";
    public static string FieldMinOrderSize => Language == LanguageType.RU ? "Минимальный размер ордера" : "Min order size";
    /// <summary>
    /// The asset name USDT is fixed in both variants. Only the surrounding word is translated.
    /// </summary>
    public static string FieldSizeUSDT => Language == LanguageType.RU ? "Размер USDT" : "Size USDT";
    public static string FieldPrice => Language == LanguageType.RU ? "Цена" : "Price";

    #region // РАЗДЕЛ СОЗДАНИЯ И РЕДАКТИРОВАНИЯ (ТП, СЛ, ТС, Айсберг, Спред) ОРДЕРА

    /// <summary>
    /// Labels for the order creation and editing section that covers take profit, stop loss,
    /// trailing stop, iceberg and spread.
    /// </summary>
    public static string FieldOrderDetails => Language == LanguageType.RU ? "Общие настройки" : "Order details";
    public static string FieldTP => Language == LanguageType.RU ? "Тейк профит" : "Take Profit";
    public static string FieldUse => Language == LanguageType.RU ? "Использовать" : "Use";
    public static string FieldPercentage => Language == LanguageType.RU ? "Процент" : "Percentage";
    public static string FieldUseIceberg => Language == LanguageType.RU ? "Использовать айсберг" : "Use iceberg";
    public static string FieldTPAutoPriceDown => Language == LanguageType.RU ? "Автопонижение тейк профита" : "Take profit auto price down";
    /// <summary>
    /// Shares the Russian text "Задержка" with FieldDelay below, while the English texts differ
    /// ("Timer" versus "Delay").
    /// </summary>
    public static string FieldTimer => Language == LanguageType.RU ? "Задержка" : "Timer";
    public static string FieldStep => Language == LanguageType.RU ? "Шаг" : "Step";
    public static string FieldLimit => Language == LanguageType.RU ? "Лимит" : "Limit";
    public static string FieldSL => Language == LanguageType.RU ? "Стоп-лосс" : "Stop Loss";
    public static string FieldTS => Language == LanguageType.RU ? "Трейлинг cтоп-лосс" : "Trailing stop";
    public static string FieldSpread => Language == LanguageType.RU ? "Спред" : "Spread";
    public static string FieldDelay => Language == LanguageType.RU ? "Задержка" : "Delay";
    #endregion

    #region // РАЗДЕЛ СОЗДАНИЯ И РЕДАКТИРОВАНИЯ АВТО-СТОПА

    /// <summary>
    /// Action labels for the auto-stop editing section. Each of the six texts differs from the
    /// others in both languages.
    /// </summary>
    public static string FieldAddOrder => Language == LanguageType.RU ? "Добавить ордер" : "Add order";
    public static string FieldAddAutostop => Language == LanguageType.RU ? "Добавить авто-стоп" : "Add autostop";
    public static string FieldEditAutostop => Language == LanguageType.RU ? "Редактировать авто-стоп" : "Edit autostop";
    public static string FieldRemoveAutostop => Language == LanguageType.RU ? "Удалить авто-стоп" : "Remove autostop";
    public static string FieldStartAutostop => Language == LanguageType.RU ? "Включить авто-стоп" : "Enable autostop";
    public static string FieldStopAutostop => Language == LanguageType.RU ? "Выключить авто-стоп" : "Disable autostop";
    #endregion

    /// <summary>
    /// Returns the same strings as TextButton_AddProfile in both languages.
    /// </summary>
    public static string FieldAddProfile => Language == LanguageType.RU ? "Добавить профиль" : "Add profile";
    public static string FieldChannelSettings => Language == LanguageType.RU ? "Настройки канала" : "Channel settings";
    /// <summary>
    /// Identical in both languages to TextButtonChannels.
    /// </summary>
    public static string FieldSignalsChannel => Language == LanguageType.RU ? "Каналы" : "Channels";
    public static string FieldTelegramProfile => Language == LanguageType.RU ? "Telegram профиль" : "Telegram profile";

    public static string FieldGetBalance => Language == LanguageType.RU ? "Баланс" : "Balance";
    public static string FieldGetOrders => Language == LanguageType.RU ? "Ордера" : "Orders";
    /// <summary>
    /// Its Russian text equals TextbuttonTPSLList's, but the English reads "TPSL Info List" rather
    /// than "TPSL List".
    /// </summary>
    public static string FieldGetTPSL => Language == LanguageType.RU ? "Список ТПСЛ" : "TPSL Info List";

    public static string FieldAlgorithmManagement => Language == LanguageType.RU ? "Менеджмент алгоритмов" : "Algorithm management";
    public static string FieldProfileName => Language == LanguageType.RU ? "Имя профиля" : "Profile Name";
    /// <summary>
    /// Labels the key of a channel, which differs from the channel settings and channels labels
    /// above.
    /// </summary>
    public static string FieldChannel => Language == LanguageType.RU ? "Ключ канала" : "Channel key";

    /// <summary>
    /// Labels words whose presence makes a message be ignored. The auto-stop keyword labels that
    /// follow are separate strings.
    /// </summary>
    public static string FieldKeyWords => Language == LanguageType.RU ? "Слова для игнорирования сообщения" : "Words to ignore a message";
    public static string FieldKeyWordsAutoStop => Language == LanguageType.RU ? "Ключевые слова" : "Keywords";
    public static string FieldKeyWordsExcept => Language == LanguageType.RU ? "Исключить ключевые слова" : "Except keywords";
    /// <summary>
    /// The text is phrased negatively ("Don't use keywords"), so it reads as the label of an
    /// opt-out setting rather than an opt-in one.
    /// </summary>
    public static string FieldKeyWordsAutoStopUse => Language == LanguageType.RU ? "Не использовать ключевые слова" : "Don't use keywords";
    public static string FieldMaxLoss => Language == LanguageType.RU ? "Максимальный убыток" : "Maximum loss";
    /// <summary>
    /// Buy, sell and spot word labels each name a word list that marks a message for that purpose.
    /// </summary>
    public static string FieldBuyWords => Language == LanguageType.RU ? "Cлова для покупки" : "Words to buy";
    public static string FieldSellWords => Language == LanguageType.RU ? "Cлова для продажи" : "Words to sell";
    public static string FieldSpotWords => Language == LanguageType.RU ? "Cлова для спотового рынка" : "Words to spot market";

    #endregion

}
