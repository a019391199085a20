/*
 * Supplies the localized text for setting labels, error wording and button captions as read-only
 * static properties of the partial ChatMessages class. Each getter reads the shared static
 * Language value at the moment it is called. It returns the Russian literal when that value is
 * LanguageType.RU and the English literal for every other value. Nothing is cached, so a change to
 * Language takes effect on the next read of any property. The on and off captions are the
 * exception: they pass a boolean to Translate and return whatever it produces.
 */
using TorviNex.Types.Enums;

namespace TorviNex.Commands.Messages
{
    public static partial class ChatMessages
    {
        #region  variable error

        /// <summary>
        /// Most entries in this region are short names of a setting or item rather than sentences.
        /// For example, with Language set to LanguageType.RU this returns "Цена", and with any
        /// other LanguageType value it returns "Price".
        /// </summary>
        public static string ErrorPrice { get { return Language == LanguageType.RU ? "Цена" : "Price"; } }

        /// <summary>
        /// Every getter here compares against LanguageType.RU only. If another value is added to
        /// the enum, all these properties return English for it until each ternary is extended with
        /// its own branch.
        /// </summary>
        public static string ErrorSide { get { return Language == LanguageType.RU ? "Направление" : "Side"; } }

        /// <summary>
        /// These are properties rather than const fields, so they cannot appear in switch case
        /// labels, attribute arguments or constant initialisers. Code that matches text against
        /// them has to compare at run time with == or Equals.
        /// </summary>
        public static string ErrorStopPricePercentage { get { return Language == LanguageType.RU ? "Процент стоп-цены" : "Stop price percentage"; } }

        /// <summary>
        /// Each branch returns a string literal, and the runtime interns literals. Repeated reads
        /// therefore do not allocate, and two reads in the same language return the same instance.
        /// </summary>
        public static string ErrorTakeIsOn { get { return Language == LanguageType.RU ? "Использование тейка" : "Take is on"; } }

        public static string ErrorTakePercentage { get { return Language == LanguageType.RU ? "Процент TP" : "TP percentage"; } }

        public static string ErrorIsIceberg { get { return Language == LanguageType.RU ? "Использование айсберга" : "Is Iceberg"; } }

        public static string ErrorTPUseAutoPriceDown { get { return Language == LanguageType.RU ? "Использование авто понижение цены" : "Use auto price down"; } }

        public static string ErrorTimer { get { return Language == LanguageType.RU ? "Таймер" : "Timer"; } }

        public static string ErrorStep { get { return Language == LanguageType.RU ? "Шаг цены" : "Step"; } }

        public static string ErrorLimit { get { return Language == LanguageType.RU ? "Лимит" : "Limit"; } }

        /// <summary>
        /// The first stop loss, the second stop loss and its trigger each have their own property,
        /// so any one can be reworded without affecting the other two.
        /// </summary>
        public static string ErrorSLIsOn { get { return Language == LanguageType.RU ? "Использовать фиксирование убытка" : "Stop Loss is On"; } }

        public static string ErrorSecondSLIsOn { get { return Language == LanguageType.RU ? "Использовать второе фиксирование убытка" : "Second Stop Loss is On"; } }

        public static string ErrorTriggerSecondSL { get { return Language == LanguageType.RU ? "Трригер второго СЛ" : "Trigger second Stop Loss"; } }

        public static string ErrorSLPercentage { get { return Language == LanguageType.RU ? "Процент фиксирования убытка" : "StopLoss percentage"; } }

        public static string ErrorPercentage { get { return Language == LanguageType.RU ? "Процент" : "Percentage"; } }

        public static string ErrorSpred { get { return Language == LanguageType.RU ? "Спрэд" : "Spred"; } }

        public static string ErrorDelay { get { return Language == LanguageType.RU ? "Задержка стопа" : "Delay SL"; } }

        public static string ErrorTrailingIsOn { get { return Language == LanguageType.RU ? "Использование трейлинга" : "Trailing is on"; } }

        public static string ErrorTrailingSpread { get { return Language == LanguageType.RU ? "Трейлинг спрэд" : "Trailing spread"; } }

        public static string ErrorCancelAllOrders { get { return Language == LanguageType.RU ? "Закрыть все" : "Cancel all"; } }

        public static string ErrorDetails { get { return Language == LanguageType.RU ? "Общие настройки" : "Details"; } }

        public static string ErrorLeverage { get { return Language == LanguageType.RU ? "Плечо" : "Leverage"; } }

        public static string ErrorAcion { get { return Language == LanguageType.RU ? "Действие" : "Acion"; } }

        public static string ErrorAlgorithm { get { return Language == LanguageType.RU ? "Алгоритм" : "Algorithm"; } }

        public static string ErrorQuote { get { return Language == LanguageType.RU ? "Котировка" : "Quote"; } }

        public static string ErrorMargin { get { return Language == LanguageType.RU ? "Маржа" : "Margin"; } }

        public static string ErrorChangeGroup { get { return Language == LanguageType.RU ? "Изменить группу" : "Change group"; } }

        public static string ErrorInfo { get { return Language == LanguageType.RU ? "Информация" : "Info"; } }

        /// <summary>
        /// This is one of the few entries in the region that reads as a complete message on its own
        /// rather than as a field name.
        /// </summary>
        public static string ErrorUnknownCommand { get { return Language == LanguageType.RU ? "Неизвестная команда" : "Unknown command"; } }

        public static string ErrorAutoStart { get { return Language == LanguageType.RU ? "Авто старт" : "Auto start"; } }

        public static string ErrorAutoRetart { get { return Language == LanguageType.RU ? "Авто рестарт" : "Auto restart"; } }

        public static string ErrorRetartDelay { get { return Language == LanguageType.RU ? "Время рестарта" : "Restart delay"; } }

        /// <summary>
        /// In Russian this returns the same text as ErrorSymbol, while the English texts differ.
        /// When Language is RU, the two cannot be told apart by their text alone.
        /// </summary>
        public static string ErrorQuoteAssets { get { return Language == LanguageType.RU ? "Торговая пара" : "Quote assets"; } }

        public static string ErrorWhiteList { get { return Language == LanguageType.RU ? "Белый список" : "White list"; } }

        public static string ErrorBlackList { get { return Language == LanguageType.RU ? "Черный список" : "Black list"; } }

        public static string ErrorDeltaCheckFrequency { get { return Language == LanguageType.RU ? "Частота проверки дельты" : "Delta check frequency"; } }

        public static string ErrorUseFilter { get { return Language == LanguageType.RU ? "Использовать фильтр" : "Use filter"; } }

        public static string ErrorAddFilter { get { return Language == LanguageType.RU ? "Добавить фильтр" : "Add Filter"; } }

        public static string ErrorDeltaTimeframe { get { return Language == LanguageType.RU ? "Период" : "Delta timeframe"; } }

        public static string ErrorMinValue { get { return Language == LanguageType.RU ? "Минимальноe значение" : "Min value"; } }

        public static string ErrorMaxValue { get { return Language == LanguageType.RU ? "Максимальное значение" : "Max value"; } }

        public static string ErrorIsRelative { get { return Language == LanguageType.RU ? "Относительная дельта" : "Is Relative"; } }

        public static string ErrorOpenGraph { get { return Language == LanguageType.RU ? "Открыть график по триггеру" : "Open graph on trigger"; } }

        public static string ErrorNotTriger { get { return Language == LanguageType.RU ? "Не срабатывать, если активен" : "Do not trigger if active"; } }

        public static string ErrorLimitPositionSize { get { return Language == LanguageType.RU ? "Ограничить размер позиции" : "Limit position size"; } }

        public static string ErrorMaxPositionSize { get { return Language == LanguageType.RU ? "Максимальный размер позиции" : "Max position size"; } }

        public static string ErrorUseCancelDelay { get { return Language == LanguageType.RU ? "Использовать задержку отмены" : "Use cancel delay"; } }

        public static string ErrorCancelFirstFill { get { return Language == LanguageType.RU ? "Отмена при первом заполнении" : "Cancel on first fill"; } }

        public static string ErrorUseMultiOrder { get { return Language == LanguageType.RU ? "Использовать сетку ордеров" : "Use multi order"; } }

        public static string ErrorOrderRelative { get { return Language == LanguageType.RU ? "Порядок относительн" : "Order relative to"; } }

        public static string ErrorSizeIncrease { get { return Language == LanguageType.RU ? "Увеличение размера" : "Size increase"; } }

        public static string ErrorAutoJoin { get { return Language == LanguageType.RU ? "Авто объединение" : "Auto join"; } }

        public static string ErrorJoinFirstFill { get { return Language == LanguageType.RU ? "Объеденить при первом заполнении" : "Join on first fill"; } }

        public static string ErrorNotificationEnabled { get { return Language == LanguageType.RU ? "Уведомления включены" : "Notification enabled"; } }

        public static string ErrorUseCustomBot { get { return Language == LanguageType.RU ? "Использовать личного бота" : "Use custom bot"; } }

        /// <summary>
        /// This returns only the label for the field. No configured token value passes through this
        /// getter.
        /// </summary>
        public static string ErrorToken { get { return Language == LanguageType.RU ? "Токен" : "Token"; } }

        public static string ErrorKeyWords { get { return Language == LanguageType.RU ? "Ключевые слова" : "Keywords"; } }

        public static string ErrorOpenBy { get { return Language == LanguageType.RU ? "Ключевые слова по отчетам" : "Keywords open by"; } }

        public static string ErrorOpenByExcept { get { return Language == LanguageType.RU ? "Исключить слова по отчетам" : "Except open by"; } }

        public static string ErrorMaxLoss { get { return Language == LanguageType.RU ? "Максимальный убыток" : "Maximum loss"; } }

        public static string ErrorPanicSellOnTrigger { get { return Language == LanguageType.RU ? "Использовать Паник Селл по тригеру" : "Use panic sell if triggered"; } }

        public static string ErrorBuyWords { get { return Language == LanguageType.RU ? "Слова для покупки" : "Buy words"; } }

        public static string ErrorSellWords { get { return Language == LanguageType.RU ? "Слова для продажи" : "Sell words"; } }

        public static string ErrorSpotWords { get { return Language == LanguageType.RU ? "Слова для спотового рынка" : "Spot words"; } }

        public static string ErrorFuturesWords { get { return Language == LanguageType.RU ? "Слова для USDT-M рынка" : "USDT-M words"; } }

        public static string ErrorDeliveryWords { get { return Language == LanguageType.RU ? "Слова для COIN-M рынка" : "COIN-M words"; } }

        public static string ErrorLoginCode { get { return Language == LanguageType.RU ? "Логин код" : "Login code"; } }

        public static string ErrorNotification { get { return Language == LanguageType.RU ? "Уведомления" : "Notification"; } }

        /// <summary>
        /// Both branches return the same English literal, so this label reads the same whatever
        /// Language holds.
        /// </summary>
        public static string ErrorAddress { get { return Language == LanguageType.RU ? "Address" : "Address"; } }

        public static string ErrorPort { get { return Language == LanguageType.RU ? "Порт" : "Port"; } }

        /// <summary>
        /// The label for the language setting follows Language like every other entry. After a
        /// switch, it appears in the newly chosen language on the next read.
        /// </summary>
        public static string ErrorLanguageText { get { return Language == LanguageType.RU ? "Язык" : "Language"; } }

        public static string ErrorMaxActiveCommands { get { return Language == LanguageType.RU ? "Максимальное количество активных команд" : "Max active commands"; } }

        public static string ErrorCountButtonColumns { get { return Language == LanguageType.RU ? "Количество колонок кнопок" : "Count button сolumns"; } }

        public static string ErrorTimeNotificationDelay { get { return Language == LanguageType.RU ? "Задержка уведолений" : "Time delay notification"; } }

        public static string ErrorCountAttemptsConnect { get { return Language == LanguageType.RU ? "Количество попыток подключения" : "Number of attempts to connect"; } }

        /// <summary>
        /// This returns exactly the same text as ErrorIncorrectSymbols in both languages. Because
        /// they are separate members, changing the wording of one does not change the other.
        /// </summary>
        public static string ErrorIncorrectSymbol { get { return Language == LanguageType.RU ? "Торговые пары" : "Symbols"; } }

        /// <summary>
        /// In English this returns the plural "Profiles", the same as ErrorIncorrectProfiles. In
        /// Russian the two differ: this one returns the singular and that one the plural.
        /// </summary>
        public static string ErrorIncorrectProfile { get { return Language == LanguageType.RU ? "Профиль" : "Profiles"; } }

        public static string ErrorIncorrectSymbols { get { return Language == LanguageType.RU ? "Торговые пары" : "Symbols"; } }

        public static string ErrorIncorrectSymbolsExcept { get { return Language == LanguageType.RU ? "Исключить торговые пары" : "Except symbols"; } }

        public static string ErrorIncorrectProfiles { get { return Language == LanguageType.RU ? "Профили" : "Profiles"; } }

        public static string ErrorOtherExchange { get { return Language == LanguageType.RU ? "Другая биржа" : "Other exchange"; } }

        /// <summary>
        /// Like ErrorSelectMinOneProfile and ErrorFailedConnection below, this is a full sentence
        /// that can stand as a message by itself, unlike the surrounding field names.
        /// </summary>
        public static string ErrorCantSelectDifferentExchange { get { return Language == LanguageType.RU ? "В данной команде нельзя использовать аккаунты с разными биржами" : "You cannot select accounts with different exchanges"; } }

        public static string ErrorNotFound { get { return Language == LanguageType.RU ? "Не найдены" : "Not found"; } }

        public static string ErrorProfile { get { return Language == LanguageType.RU ? "Профиль" : "Profile"; } }

        public static string ErrorSelectMinOneProfile { get { return Language == LanguageType.RU ? "Выберите хотя бы один профиль" : "Select at least one profile"; } }

        /// <summary>
        /// Unlike most entries in this region, the text describes a failed operation rather than
        /// naming a field.
        /// </summary>
        public static string ErrorFailedConnection { get { return Language == LanguageType.RU ? "Не удалось подключиться к ядру" : "Failed to connect to the core"; } }

        public static string ErrorPhoneNumber { get { return Language == LanguageType.RU ? "Номер телефона" : "Phone number"; } }

        public static string ErrorChatId { get { return Language == LanguageType.RU ? "Чат ID" : "Chat id"; } }

        public static string ErrorChannel { get { return Language == LanguageType.RU ? "Канал" : "Channel"; } }

        public static string ErrorExchange { get { return Language == LanguageType.RU ? "Биржа" : "Exchange"; } }

        public static string ErrorMarket { get { return Language == LanguageType.RU ? "Рынок" : "Market"; } }

        public static string ErrorSymbol { get { return Language == LanguageType.RU ? "Торговая пара" : "Symbol"; } }

        public static string ErrorAmount { get { return Language == LanguageType.RU ? "Количество" : "Amount"; } }

        public static string ErrorDate { get { return Language == LanguageType.RU ? "Дата" : "Date"; } }

        public static string ErrorTimeframe { get { return Language == LanguageType.RU ? "Временные рамки" : "Timeframe"; } }

        /// <summary>
        /// The English text here is "Order type", while TextButtonOrder returns just "Order". A
        /// label and a button caption about orders can therefore differ, because each has its own
        /// property.
        /// </summary>
        public static string ErrorOrder { get { return Language == LanguageType.RU ? "Тип ордера" : "Order type"; } }

        public static string ErrorOrders { get { return Language == LanguageType.RU ? "Ордера" : "Orders"; } }

        public static string ErrorOrderSize { get { return Language == LanguageType.RU ? "Размер ордера" : "Order size"; } }

        public static string ErrorParameter { get { return Language == LanguageType.RU ? "Параметр" : "Parameter"; } }

        #endregion

        #region variable textButton

        /// <summary>
        /// Captions in this region are the text shown on buttons. If incoming button text is
        /// matched against these properties, a match succeeds only while Language holds the same
        /// value it had when the button text was read.
        /// </summary>
        public static string TextButtonMTDocs { get { return Language == LanguageType.RU ? "Документация MoonTrader" : "MoonTrader docs"; } }

        public static string TextButtonMTOficialChat { get { return Language == LanguageType.RU ? "Moontrader Официальный чат" : "Moontrader Official Chat"; } }

        public static string TextButtonYes { get { return Language == LanguageType.RU ? "Да" : "Yes"; } }

        /// <summary>
        /// TextButtonStop and TextButtonStopNotification are distinct strings in both languages, so
        /// text comparison can tell the two buttons apart.
        /// </summary>
        public static string TextButtonStop { get { return Language == LanguageType.RU ? "Остановить" : "Stop"; } }

        public static string TextButtonStopNotification { get { return Language == LanguageType.RU ? "Остановить уведомления" : "Stop notification"; } }

        public static string TextButtonAply { get { return Language == LanguageType.RU ? "Применить" : "Aply"; } }

        public static string TextButtonClear { get { return Language == LanguageType.RU ? "Очистить" : "Clear"; } }

        public static string TextButtonSave { get { return Language == LanguageType.RU ? "Сохранить" : "Save"; } }

        public static string TextButtonNo { get { return Language == LanguageType.RU ? "Нет" : "No"; } }

        public static string TextButtonSpot { get { return Language == LanguageType.RU ? "Спот" : "Spot"; } }

        /// <summary>
        /// Both branches return "USDT-M", so this caption does not change with Language. The same
        /// holds for TextButtonDelivery with "COIN-M".
        /// </summary>
        public static string TextButtonFutures { get { return Language == LanguageType.RU ? "USDT-M" : "USDT-M"; } }

        public static string TextButtonMargin { get { return Language == LanguageType.RU ? "Маржинальный" : "Margin"; } }

        public static string TextButtonDelivery { get { return Language == LanguageType.RU ? "COIN-M" : "COIN-M"; } }

        public static string TextButtonLimit { get { return Language == LanguageType.RU ? "Лимитный" : "Limit"; } }

        public static string TextButtonManagement { get { return Language == LanguageType.RU ? "Менеджмент" : "Management"; } }

        /// <summary>
        /// In English this returns "Market", which is the same text as ErrorMarket. In Russian the
        /// two differ.
        /// </summary>
        public static string TextButtonMarketOrder { get { return Language == LanguageType.RU ? "Рыночный" : "Market"; } }

        public static string TextButtonStopMarket { get { return Language == LanguageType.RU ? "Стоп Рыночный" : "Stop Market"; } }

        public static string TextButtonStopLimit { get { return Language == LanguageType.RU ? "Стоп Лимитный" : "Stop Limit"; } }

        /// <summary>
        /// TextButtonAllMin and TextButtonAll further down are separate captions with different
        /// text in both languages, so neither can be used in place of the other when matching.
        /// </summary>
        public static string TextButtonAllMin { get { return Language == LanguageType.RU ? "Все мин." : "All min"; } }

        public static string TextButtonSetMax { get { return Language == LanguageType.RU ? "Установить максимальное" : "Set max"; } }

        public static string TextButtonValue { get { return Language == LanguageType.RU ? "Значение" : "Value"; } }

        public static string TextButtonSell { get { return Language == LanguageType.RU ? "Продать" : "Sell"; } }

        public static string TextButtonBuy { get { return Language == LanguageType.RU ? "Купить" : "Buy"; } }

        public static string TextButtonProfile { get { return Language == LanguageType.RU ? "Профиль" : "Profile"; } }

        public static string TextButtonOrder { get { return Language == LanguageType.RU ? "Ордер" : "Order"; } }

        /// <summary>
        /// The take profit and stop loss captions have no space in English but are hyphenated in
        /// Russian. Any parsing that splits button text on spaces sees a single word in both
        /// languages.
        /// </summary>
        public static string TextButtonTakeProfit { get { return Language == LanguageType.RU ? "Тэйк-Профит" : "TakeProfit"; } }

        public static string TextButtonStopLoss { get { return Language == LanguageType.RU ? "Стоп-Лосс" : "StopLoss"; } }

        public static string TextButtonCross { get { return Language == LanguageType.RU ? "Кросс" : "Cross"; } }

        public static string TextButtonIsolated { get { return Language == LanguageType.RU ? "Изолированная" : "Isolated"; } }

        /// <summary>
        /// The date range captions (today, last two and three days, this and last month) only name
        /// a range. No dates are computed here.
        /// </summary>
        public static string TextButtonToday { get { return Language == LanguageType.RU ? "Сегодня" : "Today"; } }

        public static string TextButtonInfo { get { return Language == LanguageType.RU ? "Информация" : "Info"; } }

        /// <summary>
        /// The underscore in this name is part of the identifier as written, so references to it
        /// must use it exactly.
        /// </summary>
        public static string TextButton_LastTwoDays { get { return Language == LanguageType.RU ? "Последние 2 дня" : "Last 2 days"; } }

        public static string TextButtonLastThreeDays { get { return Language == LanguageType.RU ? "Последние 3 дня" : "Last 3 days"; } }

        /// <summary>
        /// The arrow is part of the literal in both languages. Back keeps "&lt; " before the word
        /// and Next keeps " &gt;" after it, whatever Language holds.
        /// </summary>
        public static string TextButtonBack { get { return Language == LanguageType.RU ? "< Назад" : "< Back"; } }

        /// <summary>
        /// The text comes from Translate(true) instead of a local ternary. The on caption therefore
        /// shares its wording with anything else that Translate renders for true, and rewording it
        /// means changing Translate.
        /// </summary>
        public static string TextButtonOn { get { return Translate(true); } }

        /// <summary>
        /// This mirrors TextButtonOn and passes false. The off caption follows whatever Translate
        /// returns for false in the current language.
        /// </summary>
        public static string TextButtonOff { get { return Translate(false); } }

        public static string TextButtonThisMonth { get { return Language == LanguageType.RU ? "Текущий месяц" : "This month"; } }

        public static string TextButtonLastMonth { get { return Language == LanguageType.RU ? "Прошлый месяц" : "Last month"; } }

        public static string TextButtonNext { get { return Language == LanguageType.RU ? "Вперёд >" : "Next >"; } }

        public static string TextButtonEdit { get { return Language == LanguageType.RU ? "Изменить" : "Edit"; } }

        /// <summary>
        /// This returns the same text as TextButtonInfo and ErrorInfo in both languages. Because
        /// the three are separate members, each can be changed without touching the others.
        /// </summary>
        public static string TextButtonBalanceInfo { get { return Language == LanguageType.RU ? "Информация" : "Info"; } }

        /// <summary>
        /// The autostop captions come in add and edit pairs, one pair for balances and one for
        /// reports. Each of the four has distinct text, so a handler comparing text can tell which
        /// action was chosen.
        /// </summary>
        public static string TextButtonAutostopsAddOnBalance { get { return Language == LanguageType.RU ? "Добавить авто-стоп по балансам" : "Add autostop on balance"; } }

        public static string TextButtonAutostopsAddOnBalanceEdit { get { return Language == LanguageType.RU ? "Редактировать авто-стоп по балансам" : "Edit autostop on balance"; } }

        public static string TextButtonAutostopsAddOnReport { get { return Language == LanguageType.RU ? "Добавить авто-стоп по отчетам" : "Add autostop on reports"; } }

        public static string TextButtonAutostopsAddOnReportEdit { get { return Language == LanguageType.RU ? "Редактировать авто-стоп по отчетам" : "Edit autostop on reports"; } }

        public static string TextButtonAutostopsRemove { get { return Language == LanguageType.RU ? "Удалить авто-стоп" : "Remove autostop"; } }

        /// <summary>
        /// Enable and disable are separate captions rather than one property driven by a flag like
        /// TextButtonOn and TextButtonOff. Their wording does not pass through Translate.
        /// </summary>
        public static string TextButtonAutostopsStart { get { return Language == LanguageType.RU ? "Включить авто-стоп" : "Enable autostop"; } }

        public static string TextButtonAutostopsStop { get { return Language == LanguageType.RU ? "Выключить авто-стоп" : "Disable autostop"; } }

        public static string TextButtonBalanceTransfer { get { return Language == LanguageType.RU ? "Перевести" : "Transfer "; } }

        /// <summary>
        /// Every property in this file has the same shape: one Language check and two non-empty
        /// literals. None of them returns null or an empty string, and a new caption is added by
        /// copying one getter and setting both literals.
        /// </summary>
        public static string TextButtonAll { get { return Language == LanguageType.RU ? "Все" : "All"; } }


        #endregion
    }
}
