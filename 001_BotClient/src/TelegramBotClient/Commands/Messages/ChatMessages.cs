/*
 * Supplies the bot's user-facing text in Russian or English. Each property reads the shared
 * Language setting on every access and returns the Russian text when it equals LanguageType.RU,
 * otherwise the English one. Because nothing is cached, changing Language switches every later
 * lookup at once. Extension methods turn counts into unit words with the correct plural form
 * through CountForm. Other extension methods turn booleans, margin types, market and exchange
 * pairs and source types into labels by delegating to other text members of this class, such as
 * TextOn or TextBinanceSpot; unrecognized enum values come back as an empty string rather than an
 * exception.
 */
using TorviNex.Types.Enums;
using LandeRo.Types;

namespace TorviNex.Commands.Messages;

public static partial class ChatMessages
{
    /// <summary>
    /// Any Language value other than RU selects the English text, not only an explicit English
    /// value; every property in this file follows the same rule, since each one compares only
    /// against LanguageType.RU.
    /// </summary>
    public static string FieldFuturesWords => Language == LanguageType.RU
                ? "Cлова для USDT-M рынка" : "Words to USDT-M market";

    public static string FieldDeliveryWords => Language == LanguageType.RU
                ? "Cлова для COIN-M рынка" : "Words to COIN-M market";

    /// <summary>
    /// Labels from here on are read fresh each time, so a caller that stores the returned string
    /// keeps the old language after Language changes; read the property again to pick up a switch.
    /// </summary>
    public static string FieldClientToken => Language == LanguageType.RU
                ? "Клиент токен" : "Client Token";

    public static string FieldExchange => Language == LanguageType.RU
                ? "Биржа" : "Exchange";

    public static string FieldTradePairs => Language == LanguageType.RU
                ? "Торговые пары" : "Trade pairs";

    public static string FieldAddress => Language == LanguageType.RU
                ? "Адрес сети" : "Address";

    public static string FieldPort => Language == LanguageType.RU
                ? "Порт" : "Port";

    public static string FieldCancelOrder => Language == LanguageType.RU
                ? "Закрыть ордер" : "Cancel Order";

    public static string FieldTransferBalance => Language == LanguageType.RU
                ? "Перевести баланс" : "Transfer balance";

    public static string FieldCancelAll => Language == LanguageType.RU
                ? "Закрыть все" : "Cancel all";

    public static string FieldCurrentPrice => Language == LanguageType.RU
                ? "Текущая цена" : "Current price";

    public static string FieldQuantity => Language == LanguageType.RU
                ? "Объём" : "Qty";

    public static string FieldDistance => Language == LanguageType.RU
                ? "Дистанция" : "Distance";

    public static string FieldOrderPriceDistance => Language == LanguageType.RU
                ? "Расстояние для выставления ордера" : "Order price distance";

    public static string FieldLongPeriod => Language == LanguageType.RU
                ? "Длинный промежуток" : "Long period";

    public static string FieldShortPeriod => Language == LanguageType.RU
                ? "Короткий промежуток" : "Short period";

    /// <summary>
    /// The Russian text calls this the relative delta between the two periods, which ties it to
    /// FieldLongPeriod and FieldShortPeriod just above.
    /// </summary>
    public static string FieldTriggerDistance => Language == LanguageType.RU
                ? "Относительная дельта между промежутками" : "Trigger distance";

    public static string FieldTrailing => Language == LanguageType.RU
                ? "Трейлинг" : "Trailing";

    public static string FieldCoreStatus => Language == LanguageType.RU
                ? "Статус ядра" : "Core status";

    public static string FieldAction => Language == LanguageType.RU
                ? "Действие" : "Action";

    public static string FieldTimeframe => Language == LanguageType.RU
                ? "Временные рамки" : "Timeframe";

    public static string FieldCofiguration => Language == LanguageType.RU
                ? "Изменить настройки" : "Edit cofiguration";

    public static string FieldLanguage => Language == LanguageType.RU
                ? "Язык" : "Language";

    public static string FieldMaxActiveCommands => Language == LanguageType.RU
                ? "Максимальное количество активных команд" : "Max active commands";

    public static string FieldCountButtonColumns => Language == LanguageType.RU
                ? "Количество колонок кнопок" : "Count button columns";

    public static string FieldUseCoreConnectNotification => Language == LanguageType.RU
                ? "Присылать уведомления о отключении ядра" : "Use core connect notification";

    public static string FieldTimeNotificationDelayText => Language == LanguageType.RU
                ? "Задержка уведолений" : "Time delay notification";

    public static string FieldCountAttemptsConnect => Language == LanguageType.RU
                ? "Количество попыток для подключения" : "Number of attempts to connect";

    public static string FieldClosePosition => Language == LanguageType.RU
                ? "Закрыть позиции" : "Close Position";

    public static string FieldOrder => Language == LanguageType.RU
                ? "Ордер" : "Order";

    public static string FieldOrderMarket => Language == LanguageType.RU
                ? "Маркетный" : "Market";

    public static string FieldOrders => Language == LanguageType.RU
                ? "Ордера" : "Orders";

    public static string FieldAvgOrder => Language == LanguageType.RU
                ? "Средний ордер" : "Avg Order";

    public static string FieldTotal => Language == LanguageType.RU
                ? "Всего" : "Total";

    public static string FieldEditProfile => Language == LanguageType.RU
                ? "Изменить профиль" : "Edit Profile";

    public static string FieldModifyLeverage => Language == LanguageType.RU
                ? "Изменить плечо" : "Modify leverage";

    public static string FieldLeverage => Language == LanguageType.RU
                ? "Плечо" : "Leverage";

    /// <summary>
    /// These two leverage labels are upper-case in both languages, unlike their neighbours, and are
    /// returned exactly as written.
    /// </summary>
    public static string FieldMaxLeverage => Language == LanguageType.RU
                ? "МАКСИМАЛЬНОЕ ЗНАЧЕНИЕ" : "MAX LEVERAGE";

    public static string FieldNewLeverage => Language == LanguageType.RU
                ? "НОВОЕ ЗНАЧЕНИЕ" : "NEW LEVERAGE";

    public static string FieldModifyMargin => Language == LanguageType.RU
                ? "Изменить маржу" : "Modify Margin";

    public static string FieldStartAll => Language == LanguageType.RU
                ? "Запустить все" : "Start all";

    public static string FieldStopAll => Language == LanguageType.RU
                ? "Остановить все" : "Stop all";

    public static string FieldAlgorithm => Language == LanguageType.RU
                ? "Алгоритм" : "Algorithm";

    public static string FieldAutostop => Language == LanguageType.RU
                ? "Авто-стоп" : "Autostop";

    public static string FieldReports => Language == LanguageType.RU
                ? "Отчёты" : "Reports";

    public static string FieldPanicSell => Language == LanguageType.RU
                ? "Паника" : "Panic Sell";

    public static string FieldPositions => Language == LanguageType.RU
                ? "Позиции" : "Positions";

    public static string FieldNotification => Language == LanguageType.RU
                ? "Уведомления" : "Notification";

    public static string FieldTelegramEnabled => Language == LanguageType.RU
                ? "Телеграм включён" : "Telegram enabled";

    public static string FieldUseCustomBot => Language == LanguageType.RU
                ? "Использовать своего бота" : "Use custom bot";

    public static string FieldTokenBot => Language == LanguageType.RU
                ? "Токен бота" : "Token bot";

    public static string FieldChatID => Language == LanguageType.RU
                ? "Чат ID" : "Chat id";

    public static string FieldEmulationON => Language == LanguageType.RU
                ? "Эмуляция" : "Emulation";

    public static string FieldOrderFill => Language == LanguageType.RU
                ? "Заполнение ордера" : "Order Fill";

    public static string FieldOpenBy => Language == LanguageType.RU
                ? "Открыто по отчетам" : "Open by reports";

    public static string FieldOpenByExcept => Language == LanguageType.RU
                ? "Исключить открытые по репортам" : "Except open by reports";

    public static string FieldCompleteDeals => Language == LanguageType.RU
                ? "Завершение сделки" : "Complete deals";

    public static string FieldAlgorithmNotification => Language == LanguageType.RU
                ? "Оповещения об алгоритмах" : "Algorithm notification";

    public static string FieldAlgorithmLatencyNotification => Language == LanguageType.RU
                ? "Оповещение о задержки в алгоритмах" : "Algorithm latency notification";

    public static string FieldSystemStatusAlerts => Language == LanguageType.RU
                ? "Сообщения о производительности" : "System status alerts";

    public static string FieldPeriodicTradingReport => Language == LanguageType.RU
                ? "Периодические Отчёты" : "Periodic Trading report";

    public static string FieldCPULoad => Language == LanguageType.RU
                ? "Загрузка ЦП" : "CPU Load";

    public static string FieldHourlyTradingReport => Language == LanguageType.RU
                ? "Часовые торговые Отчёты" : "Hourly Trading report";

    public static string FieldRAMAvailable => Language == LanguageType.RU
                ? "Доступно ОЗУ" : "RAM available";

    /// <summary>
    /// The Russian text is the generic word for result, while the English side keeps the ROE
    /// abbreviation.
    /// </summary>
    public static string FieldROE => Language == LanguageType.RU
                ? "Результат" : "ROE";

    public static string FieldPNL => Language == LanguageType.RU
                ? "ПНЛ" : "PNL";

    public static string FieldTradingBan => Language == LanguageType.RU
                ? "Бан Торговли" : "Trading ban notification";

    public static string FieldFreeDiskSpace => Language == LanguageType.RU
                ? "Свободно на Диске" : "Free Disk Space";

    public static string FieldLicenseAPIKey => Language == LanguageType.RU
                ? "Оповещение о лицензии и API ключах" : "License & API Key notification";

    public static string FieldCoreCPU => Language == LanguageType.RU
                ? "Ядро (ЦП)" : "Core CPU load";

    public static string FieldVersionUpdate => Language == LanguageType.RU
                ? "Уведомления об обновлениях" : "Version Update notification";

    public static string FieldCoreRAM => Language == LanguageType.RU
                ? "Ядро (ОЗУ)" : "Core RAM usage";

    public static string FieldListingNotification => Language == LanguageType.RU
                ? "Уведомления о листингах" : "Listing notification";

    /// <summary>
    /// Declared internal, unlike the public labels around it, so only code in the same assembly can
    /// read it.
    /// </summary>
    internal static string FieldLeverageNotification => Language == LanguageType.RU
                ? "Уведомления о плечах" : "Leverage notification";

    public static string FieldCoreThread => Language == LanguageType.RU
                ? "Ядро (Потоки)" : "Core threads";

    public static string FieldCoreVersion => Language == LanguageType.RU
                ? "Версия ядра" : "Core version";

    public static string FieldCoreNameOS => Language == LanguageType.RU
                ? "Операционная система" : "Operating system";

    public static string FieldCoreLicense => Language == LanguageType.RU
                ? "Тип лицензии" : "License type";

    public static string FieldApiExpiredTime => Language == LanguageType.RU
                ? "API ключ истекает" : "API key is expiring";

    /// <summary>
    /// The arrow gives the direction being measured, from core to exchange, and appears the same in
    /// both languages.
    /// </summary>
    public static string FieldLatency => Language == LanguageType.RU
                ? "Задержка (ядро -> биржа)" : "Latency (core -> exchange)";

    public static string FieldBaseParameters => Language == LanguageType.RU
                ? "Базовые параметры" : "Base parameters";

    public static string FieldAlgorithmParameters => Language == LanguageType.RU
                ? "Параметры алгоритма" : "Algorithm parameters";

    public static string FieldEditAlgorithm => Language == LanguageType.RU
                ? "Редактирование алгоритма" : "Edit algorithm";

    public static string FieldAlgorithmName => Language == LanguageType.RU
                ? "Название" : "Name";

    public static string FieldAlgorithmNamingRule => Language == LanguageType.RU
                ? "Правило названия" : "Naming rule";

    public static string FieldWhiteList => Language == LanguageType.RU
                ? "Белый список" : "White list";

    public static string FieldBlackList => Language == LanguageType.RU
                ? "Черный список" : "Black list";

    public static string FieldBuffer => Language == LanguageType.RU
                ? "Буфер" : "Buffer";

    public static string FieldFollowPriceDelay => Language == LanguageType.RU
                ? "Задержка на следование за ценой" : "Follow price delay";

    public static string FieldSourceType => Language == LanguageType.RU
                ? "Тип источника" : "Source type";

    public static string FieldMarketAndAssets => Language == LanguageType.RU
                ? "Рынок и активы" : "Market and assets";

    public static string FieldQuoteAssetVolumeLevel => Language == LanguageType.RU
                ? "Объём квотируемых активов" : "Quote assets volume";

    /// <summary>
    /// Named without the Field prefix, but built with the same RU-or-English switch as the labels
    /// above.
    /// </summary>
    public static string MinDistance => Language == LanguageType.RU
                ? "Минимальное расстояние" : "Min distance";

    public static string MaxDistance => Language == LanguageType.RU
                ? "Максимальное расстояние" : "Max distance";

    public static string FieldVolumeBuffer => Language == LanguageType.RU
                ? "Буфер по объёму" : "Volume buffer";

    public static string FieldChannelList => Language == LanguageType.RU
                ? "Список каналов" : "Channel list";

    /// <summary>
    /// The English text is just "Time", while the Russian spells out a time span.
    /// </summary>
    public static string FieldAvgTimeFrame => Language == LanguageType.RU
                ? "Временной промежуток" : "Time";

    public static string FieldBidDelta => Language == LanguageType.RU
                ? "Дельта падения" : "Bid Delta";

    public static string FieldAskDelta => Language == LanguageType.RU
                ? "Дельта роста" : "Ask delta";

    public static string FieldSignalFrequency => Language == LanguageType.RU
                ? "Частота повторного сигнала" : "Signal Frequency";

    /// <summary>
    /// Unit words come in triples in the order singular, then the ...RU form, then the plain
    /// plural. CountForm receives them as one, few and many. The ...RU form serves Russian counts
    /// ending in 2 to 4, and in English it reads the same as the plain plural, so English only
    /// tells one from many.
    /// </summary>
    public static string TextInfoSecond => Language == LanguageType.RU
                ? "секунда" : "second";

    public static string TextInfoSeconds => Language == LanguageType.RU
                ? "Секунд" : "seconds";

    public static string TextInfoSecondsRU => Language == LanguageType.RU
                ? "Секунды" : "seconds";

    /// <summary>
    /// Month, week and millisecond words follow the same triple layout and order as the second
    /// words above.
    /// </summary>
    public static string TextInfoMonth => Language == LanguageType.RU
                ? "месяц" : "month";

    public static string TextInfoMonths => Language == LanguageType.RU
                ? "месяцев" : "months";

    public static string TextInfoMonthsRU => Language == LanguageType.RU
                ? "месяца" : "months";

    public static string TextInfoWeek => Language == LanguageType.RU
                ? "неделя" : "week";

    public static string TextInfoWeeks => Language == LanguageType.RU
                ? "недель" : "weeks";

    public static string TextInfoWeeksRU => Language == LanguageType.RU
                ? "недели" : "weeks";

    public static string TextInfoDay => Language == LanguageType.RU
                ? "день" : "day";

    public static string TextInfoDays => Language == LanguageType.RU
                ? "дней" : "days";

    public static string TextInfoDaysRU => Language == LanguageType.RU
                ? "дня" : "days";

    public static string TextInfoHour => Language == LanguageType.RU
                ? "час" : "hour";

    public static string TextInfoHours => Language == LanguageType.RU
                ? "часов" : "hours";

    public static string TextInfoHoursRU => Language == LanguageType.RU
                ? "часа" : "hours";

    public static string TextInfoMinute => Language == LanguageType.RU
                ? "минута" : "minute";

    public static string TextInfoMinutes => Language == LanguageType.RU
                ? "минут" : "minutes";

    public static string TextInfoMinutesRU => Language == LanguageType.RU
                ? "минуты" : "minutes";

    public static string TextInfoMillisecond => Language == LanguageType.RU
                ? "миллисекунда" : "millisecond";

    public static string TextInfoMilliseconds => Language == LanguageType.RU
                ? "миллисекунд" : "milliseconds";

    public static string TextInfoMillisecondsRU => Language == LanguageType.RU
                ? "миллисекунды" : "milliseconds";

    /// <summary>
    /// Extension on int, so a caller writes 5.SecondsToString(). It returns only the unit word, not
    /// the number, which the caller places itself. For example, with Russian selected, 5 gives the
    /// form for five seconds and 3 gives the ...RU form.
    /// </summary>
    public static string SecondsToString(this int value) =>
        CountForm(value, TextInfoSecond, TextInfoSecondsRU, TextInfoSeconds);

    /// <summary>
    /// Same pattern for minutes. With Russian selected, 21 gives TextInfoMinute, 22 gives
    /// TextInfoMinutesRU and 25 gives TextInfoMinutes.
    /// </summary>
    public static string MinutesToString(this int value) =>
        CountForm(value, TextInfoMinute, TextInfoMinutesRU, TextInfoMinutes);

    /// <summary>
    /// Same pattern for hours. With Russian selected, 1 gives TextInfoHour, 4 gives TextInfoHoursRU
    /// and 11 gives TextInfoHours.
    /// </summary>
    public static string HoursToString(this int value) =>
        CountForm(value, TextInfoHour, TextInfoHoursRU, TextInfoHours);

    /// <summary>
    /// Same pattern for days. With English selected, only 1 gives TextInfoDay; 0, 2 and 21 all give
    /// TextInfoDays.
    /// </summary>
    public static string DaysToString(this int value) =>
        CountForm(value, TextInfoDay, TextInfoDaysRU, TextInfoDays);

    // RU: 1, 21 секунда; 2-4, 22-24 секунды; 5-20, 25 секунд. EN: 1 second; seconds.
    private static string CountForm(int value, string one, string few, string many)
    {
        // Outside Russian, only exactly 1 takes the singular. 21 gives the English plural even
        // though Russian would use the singular, and 0 and negative values take the plural too.
        if (Language != LanguageType.RU)
            return value == 1 ? one : many;

        // C# % keeps the sign of the dividend, so -21 gives lastDigit -1 and lastTwoDigits -21.
        // Negative counts therefore never match the one or few branches and come out as the many
        // form.
        int lastDigit = value % 10;
        int lastTwoDigits = value % 100;
        // The check against 11 sends 11, 111 and 211 to the many form. For example, 111 gives
        // lastDigit 1 and lastTwoDigits 11, so it fails here and falls through, while 101 gives 1
        // and 1 and returns one.
        if (lastDigit == 1 && lastTwoDigits != 11)
            return one;

        // The pattern binds as lastTwoDigits is (< 12 or > 14), which excludes 12 to 14. So 23
        // gives digits 3 and 23 and returns few, while 113 gives 3 and 13 and falls through to
        // many.
        if (lastDigit is >= 2 and <= 4 && lastTwoDigits is < 12 or > 14)
            return few;

        // Reached for 0, for last digits 5 to 9 and 0, for the teens 11 to 14 and for all negative
        // values. For example, 0, 57 and 112 all end here.
        return many;
    }

    /// <summary>
    /// Returns TextOn for true and TextOff for false. The two arms cover both bool values, so no
    /// default arm is needed and the result is never empty.
    /// </summary>
    public static string Translate(this bool flag) => flag switch
    {
        true => TextOn,
        false => TextOff
    };

    /// <summary>
    /// Any value other than CROSS or ISOLATED, including an integer cast to MarginType outside its
    /// named members, yields an empty string instead of throwing, so a caller prints nothing for
    /// it.
    /// </summary>
    public static string Translate(this MarginType marginType) => marginType switch
    {
        MarginType.CROSS => TextCross,
        MarginType.ISOLATED => TextIsolated,
        _ => string.Empty,
    };

    /// <summary>
    /// Chooses by exchange first and then by market inside the per-exchange helper, so the label
    /// depends on both. The same MarketType.FUTURES yields TextBinanceFutures for BINANCE but
    /// TextBybitFutures for BYBIT. An exchange other than BINANCE, OKX or BYBIT returns empty
    /// without looking at the market. shortText passes unchanged to the Text method that picks the
    /// wording.
    /// </summary>
    public static string Translate(this MarketType marketType,
        ExchangeType exchange, bool shortText = false) => exchange switch
    {
        ExchangeType.BINANCE => TranslateBinance(marketType, shortText),
        ExchangeType.OKX => TranslateOKX(marketType, shortText),
        ExchangeType.BYBIT => TranslateBybit(marketType, shortText),
        _ => string.Empty
    };

    /// <summary>
    /// Binance mapping: SPOT, FUTURES and DELIVERY each have their own text method, and any other
    /// market yields an empty string. Although declared with this, it is called with plain method
    /// syntax from Translate.
    /// </summary>
    private static string TranslateBinance(this MarketType market, bool shortText)
        => market switch
        {
            MarketType.SPOT => TextBinanceSpot(shortText),
            MarketType.FUTURES => TextBinanceFutures(shortText),
            MarketType.DELIVERY => TextBinanceDelivery(shortText),
            _ => string.Empty
        };

    /// <summary>
    /// OKX mapping, with the same three markets and the same empty-string fallback as the Binance
    /// helper. Adding a market means adding an arm to each of the three helpers, or it prints empty
    /// for that exchange.
    /// </summary>
    private static string TranslateOKX(this MarketType market, bool shortText)
        => market switch
        {
            MarketType.SPOT => TextOKXSpot(shortText),
            MarketType.FUTURES => TextOKXFutures(shortText),
            MarketType.DELIVERY => TextOKXDelivery(shortText),
            _ => string.Empty
        };

    /// <summary>
    /// Bybit mapping, following the same layout, so all three helpers stay in step on which markets
    /// produce text.
    /// </summary>
    private static string TranslateBybit(this MarketType market, bool shortText)
        => market switch
        {
            MarketType.SPOT => TextBybitSpot(shortText),
            MarketType.FUTURES => TextBybitFutures(shortText),
            MarketType.DELIVERY => TextBybitDelivery(shortText),
            _ => string.Empty
        };

    /// <summary>
    /// The enum is named by a path resolved from the enclosing TorviNex namespace rather than
    /// through the using directive at the top. TRADE maps to TextButtonTradeSource, TICK maps to
    /// TextButtonTickerSource, and any other value gives an empty string.
    /// </summary>
    public static string Translate(this Types.Enums.AlgorithmShotParameters.SourceType type)
        => type switch
        {
            Types.Enums.AlgorithmShotParameters.SourceType.TRADE => TextButtonTradeSource,
            Types.Enums.AlgorithmShotParameters.SourceType.TICK => TextButtonTickerSource,
            _ => string.Empty
        };

}
