/*
 * Supplies the bot's user-facing labels, prompts and status texts in two languages, as static
 * read-only properties and a few methods on the shared partial ChatMessages class. Each member
 * compares the class-wide Language value with LanguageType.RU when it is read. A match returns the
 * Russian text, and any other value returns the English text. Nothing is cached, so a change to
 * Language shows up on the very next read of any member. The members are grouped into common
 * labels, command and setting texts, and menu, order and algorithm prompts.
 */
using TorviNex.Types.Enums;

namespace TorviNex.Commands.Messages;

public static partial class ChatMessages
{
    #region Common

    /// <summary>
    /// Any LanguageType other than RU falls through to the English branch, not only an English
    /// value. Adding a third language therefore means editing the condition in every member of this
    /// class, not just adding strings.
    /// </summary>
    public static string TextBuy =>
       Language == LanguageType.RU ? "Купить" : "Buy";

    public static string TextSell =>
        Language == LanguageType.RU ? "Продать" : "Sell";

    /// <summary>
    /// The order type labels from here down to TextLimitOrder are bare names without a verb or
    /// question mark. That sets them apart from the prompts further down, which start with Input or
    /// Select.
    /// </summary>
    public static string TextPostOnlyOrder =>
        Language == LanguageType.RU ? "Только после" : "Post only";

    public static string TextStopMarketOrder =>
        Language == LanguageType.RU ? "Стоп маркетный" : "Stop market";

    public static string TextStopLimitOrder =>
        Language == LanguageType.RU ? "Стоп лимитный" : "Stop limit";

    public static string TextMarketOrder =>
       Language == LanguageType.RU ? "Рыночный" : "Market";

    public static string TextLimitOrder =>
        Language == LanguageType.RU ? "Лимитный" : "Limit";

    public static string TextInfo =>
        Language == LanguageType.RU ? "Информация" : "Info";

    /// <summary>
    /// Cancel, Split, Join and Panic are single-word action labels. Like every member here, each is
    /// an expression-bodied getter, so it builds a new lookup on each read rather than storing text
    /// when the class loads.
    /// </summary>
    public static string TextCancel =>
       Language == LanguageType.RU ? "Отменить" : "Cancel";

    public static string TextSplit =>
        Language == LanguageType.RU ? "Разделить" : "Split";

    public static string TextJoin =>
        Language == LanguageType.RU ? "Объединить" : "Join";

    public static string TextPanic =>
        Language == LanguageType.RU ? "Паника" : "Panic";

    /// <summary>
    /// TextOnBalance and TextOnReport form a pair of alternatives with parallel wording in both
    /// languages, so a change to one usually calls for a matching change to the other.
    /// </summary>
    public static string TextOnBalance =>
        Language == LanguageType.RU ? "По балансу" : "On balance";

    public static string TextOnReport =>
        Language == LanguageType.RU ? "По отчетам" : "On report";

    /// <summary>
    /// The nested conditional parses as Language == RU ? (shortText ? "S" : "Спот") : (shortText ?
    /// "S" : "Spot"). With shortText true the result is "S" in either language. With shortText
    /// false it is "Спот" for RU and "Spot" otherwise. The parameter defaults to false, so a call
    /// without arguments gives the full word.
    /// </summary>
    public static string TextBinanceSpot(bool shortText = false) =>
        Language == LanguageType.RU ? shortText ? "S" : "Спот" : shortText ? "S" : "Spot";

    /// <summary>
    /// Both language branches return the same strings: "C" when shortText is true and "COIN-M"
    /// otherwise. The language test keeps the shape of the other market labels but does not change
    /// the result.
    /// </summary>
    public static string TextBinanceDelivery(bool shortText = false) =>
        Language == LanguageType.RU ? shortText ? "C" : "COIN-M" : shortText ? "C" : "COIN-M";

    /// <summary>
    /// Like the COIN-M label, this returns "U" or "USDT-M" whatever the language, and only
    /// shortText decides which one.
    /// </summary>
    public static string TextBinanceFutures(bool shortText = false) =>
        Language == LanguageType.RU ? shortText ? "U" : "USDT-M" : shortText ? "U" : "USDT-M";

    /// <summary>
    /// For both flag values this gives exactly the same output as TextBinanceSpot and
    /// TextBybitSpot. A returned spot label alone does not show which exchange it came from.
    /// </summary>
    public static string TextOKXSpot(bool shortText = false) =>
        Language == LanguageType.RU ? shortText ? "S" : "Спот" : shortText ? "S" : "Spot";

    /// <summary>
    /// The short letter "P" is also returned by TextBybitFutures(true), while the full RU text is
    /// "Бессрочные" and the full English text is "Perpetual".
    /// </summary>
    public static string TextOKXFutures(bool shortText = false) =>
        Language == LanguageType.RU ? shortText ? "P" : "Бессрочные" : shortText ? "P" : "Perpetual";

    /// <summary>
    /// OKX delivery uses the short letter "F", the same as TextBybitDelivery(true). Both full
    /// forms, "Фьючерсы" and "Futures", also match the Bybit delivery label.
    /// </summary>
    public static string TextOKXDelivery(bool shortText = false) =>
        Language == LanguageType.RU ? shortText ? "F" : "Фьючерсы" : shortText ? "F" : "Futures";

    public static string TextBybitSpot(bool shortText = false) =>
        Language == LanguageType.RU ? shortText ? "S" : "Спот" : shortText ? "S" : "Spot";

    /// <summary>
    /// Traced: RU with shortText false gives "USDT Бессрочные", and a non-RU language with
    /// shortText false gives "USDT Perpetual". Either language with shortText true gives "P".
    /// </summary>
    public static string TextBybitFutures(bool shortText = false) =>
        Language == LanguageType.RU ? shortText ? "P" : "USDT Бессрочные" : shortText ? "P" : "USDT Perpetual";

    /// <summary>
    /// Returns the same four possible strings as TextOKXDelivery, so changing one of the two labels
    /// makes them differ unless both are edited.
    /// </summary>
    public static string TextBybitDelivery(bool shortText = false) =>
        Language == LanguageType.RU ? shortText ? "F" : "Фьючерсы" : shortText ? "F" : "Futures";

    public static string TextMarginal =>
        Language == LanguageType.RU ? "Маржинальный" : "Margin";

    public static string TextAll =>
        Language == LanguageType.RU ? "Все" : "All";

    /// <summary>
    /// TextNever, like TextAll just above, is a one-word value label rather than a prompt.
    /// </summary>
    public static string TextNever =>
        Language == LanguageType.RU ? "Никогда" : "Never";

    /// <summary>
    /// Returns non-empty text in both languages, so it can stand in where a value is absent without
    /// leaving an empty field.
    /// </summary>
    public static string TextDataIsNull =>
        Language == LanguageType.RU ? "Нет данных" : "No data";

    #endregion

    #region Commands

    /// <summary>
    /// The command headings up to TextCommandsCore are upper case in both languages. That
    /// distinguishes them from the sentence-case menu names in the Menu region, such as
    /// TextOrderMenu against TextCommandsOrder.
    /// </summary>
    public static string TextCommandsOrder =>
        Language == LanguageType.RU ? "ОРДЕР" : "ORDER";

    public static string TextCommandsAlgorithm =>
        Language == LanguageType.RU ? "АЛГОРИТМ" : "ALGORITHM";

    public static string TextCommandsPosition =>
        Language == LanguageType.RU ? "ПОЗИЦИИ" : "POSITION";

    /// <summary>
    /// The word TELEGRAM stays in Latin capitals in the Russian variant too; only the second word
    /// is translated.
    /// </summary>
    public static string TextCommandsTelegramSetting =>
        Language == LanguageType.RU ? "TELEGRAM НАСТРОЙКИ" : "TELEGRAM SETTINGS";

    public static string TextCommandsManagement =>
        Language == LanguageType.RU ? "МЕНЕДЖМЕНТ" : "MANAGEMENT";

    public static string TextCommandsBalance =>
        Language == LanguageType.RU ? "БАЛАНС" : "BALANCE";

    public static string TextCommandsProfile =>
        Language == LanguageType.RU ? "ПРОФИЛЬ" : "PROFILE";

    public static string TextCommandsCore =>
        Language == LanguageType.RU ? "ЯДРО" : "CORE";


    /// <summary>
    /// A descriptive line rather than a heading: it pairs with the upper-case CORE heading above
    /// and is written in sentence case.
    /// </summary>
    public static string TextInfoCoreStatus =>
        Language == LanguageType.RU ? "Информация о статусе ядра" : "Info core status";


    /// <summary>
    /// TextEmpty is the generic empty marker, and TextEmptyReports is the one worded specifically
    /// for a report list.
    /// </summary>
    public static string TextEmpty =>
    Language == LanguageType.RU ? "Пусто" : "Is empty";

    public static string TextEmptyReports =>
     Language == LanguageType.RU ? " Список отчётов пуст" : "Report list is empty";

    /// <summary>
    /// Three core actions follow: restart, restart without updates, and shut down. Each returns a
    /// full phrase in both languages.
    /// </summary>
    public static string TextCoreRestart =>
        Language == LanguageType.RU ? "Перезагрузить ядро" : "Restart core";

    public static string TextCoreRestartNoUpdate =>
        Language == LanguageType.RU ? "Перезагрузить ядро без обновлений" : "Restart core no update";

    public static string TextCoreShutDown =>
        Language == LanguageType.RU ? "Отключить ядро" : "Shut down core";


    /// <summary>
    /// TextRemoveProfile names the object, while TextRemove below is the bare verb for use without
    /// one.
    /// </summary>
    public static string TextRemoveProfile =>
        Language == LanguageType.RU ? "Удалить профиль" : "Remove profile";

    public static string TextRemove =>
        Language == LanguageType.RU ? "Удалить" : "Remove";


    /// <summary>
    /// The profile and setting action labels that follow begin with a verb in both languages, which
    /// sets them apart from the short noun labels.
    /// </summary>
    public static string TextEditProfile =>
        Language == LanguageType.RU ? "Изменить данные профиля" : "Edit profile settings";

    public static string TextAddNewProfile =>
        Language == LanguageType.RU ? "Добавить новый профиль" : "Add new profile";

    public static string TextChangeLanguage =>
        Language == LanguageType.RU ? "Изменить настройки языка" : "Change language settings";

    public static string TextChangeNotification =>
        Language == LanguageType.RU ? "Изменить настройки уведомлений" : "Change notification settings";

    /// <summary>
    /// One label covers both directions of the toggle, joined by a slash in each language, so it
    /// does not reflect the current state.
    /// </summary>
    public static string TextChangeTelegramEnabled =>
        Language == LanguageType.RU ? "Включить/Отключить телеграм уведомления" : "Enable/Disable notifications in telegram";

    public static string TextChangeMargin =>
    Language == LanguageType.RU ? "Изменить тип маржи на активе" : "Change the margin on the asset";


    /// <summary>
    /// Balance actions: reading the current balance and moving a coin to another market.
    /// </summary>
    public static string TextGetBalance =>
        Language == LanguageType.RU ? "Получить текущее состояние баланса" : "Get the current state of the balance";

    public static string TextTransferBalance =>
        Language == LanguageType.RU ? "Перевести монету на другой рынок" : "Transfer a coin to another market";


    /// <summary>
    /// One of the longest labels in the class; it describes two outcomes, a list of trades or only
    /// their total count.
    /// </summary>
    public static string TextGetReports =>
        Language == LanguageType.RU ? "Получить список сделок на аккаунте либо общее количество сделок" : "Get a list of transactions on the account or the total number of transactions";

    public static string TextTradePairs =>
        Language == LanguageType.RU ? "Получить список монет биржи" : "Get a list of exchange coins";

    public static string TextTotal =>
        Language == LanguageType.RU ? "Всего" : "Total";


    /// <summary>
    /// TextGetPositions and TextPanicSell below relate to open positions; the panic text describes
    /// closing all of them at once.
    /// </summary>
    public static string TextGetPositions =>
        Language == LanguageType.RU ? "Получить список открытых позиций" : "Get a list of positions";


    public static string TextСhangeLeverage =>
        Language == LanguageType.RU ? "Изменить плечо на активе" : "Сhange the leverage on the asset";

    public static string TextPanicSell =>
        Language == LanguageType.RU ? "Быстрое закрытие всех открытых позиции" : "Fast close all open positions";


    /// <summary>
    /// Start and stop all algorithms are symmetric labels, with the management label placed between
    /// them.
    /// </summary>
    public static string TextStartAllAlgorithm =>
        Language == LanguageType.RU ? "Запустить все алгоритмы" : "Start all algorithm";

    public static string TextAlgorithmManagement =>
        Language == LanguageType.RU ? "Менеджмент алгоритмов" : "Algorithm management";

    public static string TextStopAllAlgorithm =>
        Language == LanguageType.RU ? "Остановить все алгоритмы" : "Stop all algorithm";


    /// <summary>
    /// Help and start texts: TextCommandsMessageHelp is a full sentence that introduces a list of
    /// commands rather than a button caption.
    /// </summary>
    public static string TextStartUsingBot =>
        Language == LanguageType.RU ? "Начать использование бота" : "Start using the bot";

    public static string TextСancelPlacedOrders =>
        Language == LanguageType.RU ? "Отменить выставленные ордера" : "Сancel placed orders";

    public static string TextAddNewOrder =>
        Language == LanguageType.RU ? "Выставить новый ордер" : "Add a new order";

    public static string TextGetInformationAboutCommands =>
        Language == LanguageType.RU ? "Получить информацию о командах" : "Get information about commands";

    public static string TextCommandsMessageHelp =>
       Language == LanguageType.RU ? "Управление ботом осуществяляется с использованием следующих команд" : "You can control me by sending these commands";

    /// <summary>
    /// TextSuccessAdded, TextSuccessChanged and TextSuccess are status results. Only the first two
    /// name the operation that succeeded.
    /// </summary>
    public static string TextSuccessAdded =>
        Language == LanguageType.RU ? "Успешно добавлен" : "Success added";


    public static string TextSuccessChanged =>
        Language == LanguageType.RU ? "Успешно изменён" : "Success changed";

    public static string TextSuccess =>
        Language == LanguageType.RU ? "Успешно" : "Success";

    /// <summary>
    /// TextError and TextFailedConnect are failure results; the second is specific to connecting.
    /// </summary>
    public static string TextError =>
        Language == LanguageType.RU ? "Ошибка" : "Error";

    public static string TextFailedConnect =>
        Language == LanguageType.RU ? "Не удалось подключиться" : "Failed to connect";

    public static string TextAnswer =>
        Language == LanguageType.RU ? "Ответ" : "Answer";

    /// <summary>
    /// TextEnable and TextDisable describe a state. The Russian forms are past participles meaning
    /// switched on and switched off.
    /// </summary>
    public static string TextEnable =>
        Language == LanguageType.RU ? "Включено" : "Enable";

    public static string TextDisable =>
        Language == LanguageType.RU ? "Выключено" : "Disable";

    public static string TextSuccesAuth =>
        Language == LanguageType.RU ? "Авторизован" : "Authorized";

    /// <summary>
    /// Names a button by its caption inside guillemets in both languages. If that button's caption
    /// changes, both quoted names here need the same edit.
    /// </summary>
    public static string TextInstruction =>
        Language == LanguageType.RU ? "Нажмите «Авторизоваться», чтобы войти в Telegram профиль" : "Press «Login» to log in to the Telegram profile";


    public static string TextDefaultProfiles =>
        Language == LanguageType.RU ? "Выбранные по умолчанию" : "Selected profiles";

    /// <summary>
    /// Ends with a colon in both languages, so the text is meant to be followed directly by content
    /// on the same line.
    /// </summary>
    public static string TextProfiles =>
        Language == LanguageType.RU ? "Профили:" : "Profiles:";

    /// <summary>
    /// Same text as TextNotificationChatId in the Menu region; they are separate members, so
    /// editing one leaves the other unchanged.
    /// </summary>
    public static string TextChatID =>
        Language == LanguageType.RU ? "Введите чат id" : "Input chat id";

    /// <summary>
    /// Port, Address and Client token are bare field names. The matching prompts that begin with
    /// "Input" (TextProfileName through TextProfilePort) ask for the same values as full requests.
    /// </summary>
    public static string TextPort =>
       Language == LanguageType.RU ? "Порт" : "Port";

    public static string TextAddress =>
       Language == LanguageType.RU ? "Адрес" : "Address";

    public static string TextClientToken =>
       Language == LanguageType.RU ? "Клиент токен" : "Client token";

    public static string TextProfileName =>
        Language == LanguageType.RU ? "Введите имя профиля" : "Input profile name";

    public static string TextProfileClientToken =>
        Language == LanguageType.RU ? "Введите клиент токен" : "Input client token";

    public static string TextProfileAddress =>
        Language == LanguageType.RU ? "Введите адрес ядра" : "Input core address";

    public static string TextProfilePort =>
        Language == LanguageType.RU ? "Введите порт ядра" : "Input core port";

    /// <summary>
    /// Uses \n line breaks inside the string, so one message shows three numbered steps on separate
    /// lines. Both variants must keep the same step count and order.
    /// </summary>
    public static string TextInstructionAuthTelegram =>
       Language == LanguageType.RU ? "Бот ожидает авторизации в консольном приложении.\n1. Введите свой номер телефона\n2. Дождитесь кода авторизации и введите его\n3. При необходимости введите пароль*" : "The bot waiting for authorization in the console application.\n1. Enter your phone number\n2. Wait for the authorization code and enter it\n3. If necessary, enter the password*";

    public static string TextAdded =>
        Language == LanguageType.RU ? "Добавлен" : "Added";

    /// <summary>
    /// The member name is spelled TexAddProfile, without the t, and callers must use that exact
    /// name.
    /// </summary>
    public static string TexAddProfile =>
        Language == LanguageType.RU ? "Добавить профиль" : "Add profile";

    public static string TextBadRequest =>
        Language == LanguageType.RU ? "Ошибка выполнения" : "Can`t send this request :(";


    /// <summary>
    /// The Select prompts from here on ask the user to pick among offered options, while the Input
    /// prompts ask for typed values.
    /// </summary>
    public static string TextExchange =>
        Language == LanguageType.RU ? "Выберите биржу" : "Select exchange";

    /// <summary>
    /// A bare unit letter, "с" or "s", with no number and no spacing around it.
    /// </summary>
    public static string TextSecond =>
        Language == LanguageType.RU ? "с" : "s";

    public static string TextSelectChannels =>
        Language == LanguageType.RU ? "Выберите каналы" : "Select channels";

    public static string TextSelectMarket =>
        Language == LanguageType.RU ? "Выберите рынок" : "Select market";

    public static string TextSelectMarkets =>
        Language == LanguageType.RU ? "Выберите рынки" : "Select markets";

    public static string TextSelectProfile =>
        Language == LanguageType.RU ? "Выберите профиль" : "Select profile";

    public static string TextSelectAction =>
        Language == LanguageType.RU ? "Выберите действие" : "Select action";

    public static string TextSelectAlgorithmName =>
        Language == LanguageType.RU ? "Выберите алгоритм" : "Select algorithm";

    /// <summary>
    /// TextNoAvailableAlgorithms and TextNoAvailableAutostops are the empty-case replies for the
    /// Select prompts just above each of them.
    /// </summary>
    public static string TextNoAvailableAlgorithms =>
        Language == LanguageType.RU ? "Нет доступных алгоритмов" : "No available algorithms";

    public static string TextSelectAutostop =>
        Language == LanguageType.RU ? "Выберите авто-стоп" : "Select autostop";

    public static string TextNoAvailableAutostops =>
        Language == LanguageType.RU ? "Нет доступных авто-стопов" : "No available autostops";

    public static string TextSelectParameter =>
        Language == LanguageType.RU ? "Выберите параметр" : "Select parameter";

    public static string TextSelectLanguage =>
        Language == LanguageType.RU ? "Выберите язык" : "Select language";

    public static string TextQuotes =>
        Language == LanguageType.RU ? "Выберите котировку" : "Select quote";

    public static string TextUseFilters =>
       Language == LanguageType.RU ? "Использовать фильтра" : "Use filters";

    /// <summary>
    /// TextInputSymbol asks for one trading pair, while TextInputSymbols and TextInputSymbolsExcept
    /// ask for several, to include or to exclude.
    /// </summary>
    public static string TextInputSymbol =>
        Language == LanguageType.RU ? "Введите торговую пару" : "Input symbol";

    public static string TextInputSymbols =>
        Language == LanguageType.RU ? "Введите торговые пары" : "Input symbols";

    public static string TextInputSymbolsExcept =>
        Language == LanguageType.RU ? "Исключить торговые пары" : "Except symbols";


    public static string TextInputInfo =>
        Language == LanguageType.RU ? "Введите информацию" : "Input info";

    public static string TextInputAmount =>
        Language == LanguageType.RU ? "Введите количество" : "Input amount";

    /// <summary>
    /// Same prompt purpose as TextSelectTimeFrame in the Menu region, but with different wording;
    /// the two members are independent.
    /// </summary>
    public static string TextInputTimeFrame =>
        Language == LanguageType.RU ? "Выберите временные рамки" : "Select timeframe";

    public static string TextQuote =>
        Language == LanguageType.RU ? "Введите котировку или торговую пару" : "Input quote or symbol";

    public static string TextIncludeFilter =>
        Language == LanguageType.RU ? "Использовать фильтр?" : "Use filter?";

    /// <summary>
    /// The accepted range 1-10 is written into both language variants. A change to that range must
    /// be made in both strings so the prompt matches the input that is allowed.
    /// </summary>
    public static string TextInputMaxActiveCommands =>
        Language == LanguageType.RU ? "Введите максимальное количество активных команд (1-10)" : "Input max active commands (1-10)";

    /// <summary>
    /// Like the active-commands prompt, the range 1-3 is part of the text in both languages and
    /// must be edited in both places.
    /// </summary>
    public static string TextInputCountButtonColumns =>
        Language == LanguageType.RU ? "Введите количество колонок кнопок (1-3)" : "Input count button columns (1-3)";

    public static string TextInputTimeNotificationDelay =>
        Language == LanguageType.RU ? "Выберите задержку уведомлений" : "Select time delay notification";

    public static string TextUseCoreConnectNotification =>
        Language == LanguageType.RU ? "Присылать уведомления об отключении ядра?" : "Use core connect notification?";

    /// <summary>
    /// Builds its result by appending TextDateFormat, which reads Language again. Traced for RU:
    /// "Введите дату: " + "[ гг/мм/дд ]" gives "Введите дату: [ гг/мм/дд ]". For any other
    /// language: "Input date: [ yy/mm/dd ]".
    /// </summary>
    public static string TextDate =>
        Language == LanguageType.RU ? "Введите дату: " + TextDateFormat : "Input date: " + TextDateFormat;

    /// <summary>
    /// The bracketed pattern puts the two-digit year first, then month, then day, in both
    /// languages. Changing it changes the date hint that TextDate shows.
    /// </summary>
    public static string TextDateFormat =>
        Language == LanguageType.RU ? "[ гг/мм/дд ]" : "[ yy/mm/dd ]";


    public static string TextNotValid =>
        Language == LanguageType.RU ? "Неверные данные" : "Is not valid";

    /// <summary>
    /// Ends with a question mark in both languages: it asks for confirmation before a request runs,
    /// while TextNotValid reports rejected input.
    /// </summary>
    public static string TextExecute =>
        Language == LanguageType.RU ? "Выполнить запрос?" : "Execute request?";

    #endregion

    #region Menu  

    /// <summary>
    /// The menu names in this region are sentence case, unlike the upper-case command headings in
    /// the Commands region.
    /// </summary>
    public static string TextCoreMenu =>
        Language == LanguageType.RU ? "Ядро" : "Core";

    public static string TextMainMenu =>
        Language == LanguageType.RU ? "Меню" : "Menu";

    public static string TextOrderMenu =>
        Language == LanguageType.RU ? "Ордер" : "Order";

    public static string TextPositionMenu =>
        Language == LanguageType.RU ? "Позиции" : "Position";

    public static string TextAlgorithmMenu =>
        Language == LanguageType.RU ? "Алгоритм" : "Algorithm";

    public static string TextManagementMenu =>
        Language == LanguageType.RU ? "Менеджмент" : "Management";

    public static string TextSettingMenu =>
        Language == LanguageType.RU ? "Настройки" : "Sttings";

    public static string TextProfileMenu =>
        Language == LanguageType.RU ? "Учётные записи" : "Profiles";

    public static string TextSignals =>
        Language == LanguageType.RU ? "Сигналы" : "Signals";

    /// <summary>
    /// Explains why signals are unavailable, tying it to the operating system version, while
    /// TextSignals just above is only the menu name.
    /// </summary>
    public static string TextSignalsDisable =>
        Language == LanguageType.RU ? "Сигналы не доступны на данной версии ОС" : "Signals are not available on this OS version";

    public static string TextBalanceMenu =>
        Language == LanguageType.RU ? "Баланс" : "Balance";

    /// <summary>
    /// TextOrder asks for an order type, TextOrderList is an action label, and TextOrders asks for
    /// a choice among existing orders.
    /// </summary>
    public static string TextOrder =>
        Language == LanguageType.RU ? "Выберите тип ордера" : "Select order type";

    public static string TextOrderList =>
        Language == LanguageType.RU ? "Получить список ордеров" : "Get orders list";

    public static string TextOrders =>
        Language == LanguageType.RU ? "Выберите ордера" : "Select order";


    /// <summary>
    /// Has the same Russian wording as TextInputOrderSize further down; they are independent
    /// members, so editing one does not change the other.
    /// </summary>
    public static string TextOrderSize =>
        Language == LanguageType.RU ? "Введите размер ордера" : "input order size";


    public static string TextPrice =>
        Language == LanguageType.RU ? "Введите цену" : "Input price";

    public static string TextSide =>
        Language == LanguageType.RU ? "Выберите направление" : "Select side";


    /// <summary>
    /// Order setting prompts follow in the order stop price, take-profit (TP) and stop-loss (SL).
    /// Most of them ask for a percentage, a type or an on/off choice.
    /// </summary>
    public static string TextStopPricePercentage =>
        Language == LanguageType.RU ? "Введите процент стоп-цены" : "Input stop price percentage";

    public static string TextTPIsOn =>
        Language == LanguageType.RU ? "Использовать ТП" : "Use TP";

    /// <summary>
    /// TextTpPercentage and TextTPPercentage differ only in letter case, and both return identical
    /// text. Callers must reference the exact member they use.
    /// </summary>
    public static string TextTpPercentage =>
        Language == LanguageType.RU ? "Введите процент ТП" : "Input TP percentage";

    public static string TextTPOrder =>
        Language == LanguageType.RU ? "Выбеирите тип ордера ТП" : "Select TP order type";

    public static string TextTPIsIceberg =>
        Language == LanguageType.RU ? "ТП айсберг" : "TP is iceberg";


    /// <summary>
    /// Auto price down for TP is one switch followed by three numeric prompts: a timer, a step and
    /// a limit.
    /// </summary>
    public static string TextTPAutoPriceDown =>
        Language == LanguageType.RU ? "Использовать авто понижение ТП" : "TP use auto price down";

    public static string TextAutoPriceDownTimer =>
        Language == LanguageType.RU ? "Введите таймер ТП" : "Input TP timer";

    public static string TextAutoPriceDownStep =>
        Language == LanguageType.RU ? "Введите шаг ТП" : "Input TP step";


    public static string TextAutoPriceDownLimit =>
        Language == LanguageType.RU ? "Введите лимит ТП" : "Input TP limit";


    /// <summary>
    /// The stop-loss group runs from an on/off switch through percentage, spread, delay, order type
    /// and trailing settings.
    /// </summary>
    public static string TextSLIsOn =>
        Language == LanguageType.RU ? "СЛ включен" : "SL is on";

    public static string TextSLPercentage =>
        Language == LanguageType.RU ? "Введите процент СЛ" : "Input SL percentage";

    public static string TextTPPercentage =>
        Language == LanguageType.RU ? "Введите процент ТП" : "Input TP percentage";


    public static string TextStopLossSpread =>
        Language == LanguageType.RU ? "Введите спрeд СЛ" : "Input SL spread";

    public static string TextSLDelay =>
        Language == LanguageType.RU ? "Введите задержку СЛ" : "Input SL delay";

    public static string TextSLOrder =>
        Language == LanguageType.RU ? "Выберите тип ордера СЛ" : "Select SL order type";

    public static string TextSLTrailingIsOn =>
        Language == LanguageType.RU ? "Использовать трейлинг СЛ" : "SL trailing is on";

    public static string TextSLTrailingSpread =>
        Language == LanguageType.RU ? "Введите трейлинг спред СЛ" : "Input SL trailing spread";

    /// <summary>
    /// TextCancelAllOrders is a short action caption, and TextOrderDetails is a section title;
    /// neither one is a prompt.
    /// </summary>
    public static string TextCancelAllOrders =>
        Language == LanguageType.RU ? "Закрыть всё" : "Cancel all";

    public static string TextOrderDetails =>
        Language == LanguageType.RU ? "Общие настройки" : "Details";

    /// <summary>
    /// TextLeverage asks for a typed number, while TextChangeMarginType asks for a choice.
    /// </summary>
    public static string TextLeverage =>
        Language == LanguageType.RU ? "Введите плечо" : "Input leverage";

    public static string TextChangeMarginType =>
        Language == LanguageType.RU ? "Выберите тип маржи" : "Select margin type";


    /// <summary>
    /// The notification setup prompts are a selection, an on/off question, a custom bot question,
    /// and then a token and a chat ID.
    /// </summary>
    public static string TextNotification =>
        Language == LanguageType.RU ? "Выберите уведомления" : "Select notifications";

    public static string TextNotificationEnabled =>
        Language == LanguageType.RU ? "Включить уведомления?" : "Enable notifications?";

    public static string TextNotificationUseCustomBot =>
        Language == LanguageType.RU ? "Использовать своего бота?" : "Use custom bot?";

    public static string TextNotificationBotToken =>
        Language == LanguageType.RU ? "Введите токен бота" : "Input bot token";

    public static string TextNotificationChatId =>
        Language == LanguageType.RU ? "Введите чат ID" : "Input chat id";


    /// <summary>
    /// Keyword prompts for report filtering: TextOpenBy asks for words, and TextOpenByExcept asks
    /// whether matches should be excluded.
    /// </summary>
    public static string TextKeyWords =>
        Language == LanguageType.RU ? "Введите ключевые слова" : "Input keywords";

    public static string TextOpenBy =>
        Language == LanguageType.RU ? "Введите ключевые слова по отчетам" : "Input keywords open by reports";

    public static string TextOpenByExcept =>
        Language == LanguageType.RU ? "Исключить открытые по отчетам?" : "Except open by reports?";

    /// <summary>
    /// TextMaxLoss asks for a value, and TextPanicSellOnTrigger asks whether panic sell should run
    /// when that trigger fires.
    /// </summary>
    public static string TextMaxLoss =>
        Language == LanguageType.RU ? "Введите максимальный убыток" : "Input maximum loss";

    public static string TextPanicSellOnTrigger =>
        Language == LanguageType.RU ? "Использовать Паник Селл по триггеру?" : "Use panic sell if triggered?";


    /// <summary>
    /// The words-to-buy and words-to-sell prompts set direction, and the spot, USDT-M and COIN-M
    /// prompts set the market. The last two reuse the Binance market names from the Common region.
    /// </summary>
    public static string TextBuyWords =>
        Language == LanguageType.RU ? "Введите слова для покупки" : "Input words to buy";

    public static string TextSellWords =>
        Language == LanguageType.RU ? "Введите слова для продажи" : "Input words to sell";

    public static string TextSpotWords =>
        Language == LanguageType.RU ? "Введите слова для спотового рынка" : "Input words to spot market";

    public static string TextFuturesWords =>
        Language == LanguageType.RU ? "Введите слова для USDT-M рынка" : "Input words to USDT-M market";

    public static string TextDeliveryWords =>
        Language == LanguageType.RU ? "Введите слова для COIN-M рынка" : "Input words to COIN-M market";


    /// <summary>
    /// Algorithm setup prompts follow: name, emulation mode, iceberg order, quote assets, and the
    /// white and black lists.
    /// </summary>
    public static string TextInputAlgorithmName =>
        Language == LanguageType.RU ? "Введите название алгоритма" : "Input algorithm name";

    public static string TextIsEmulation =>
        Language == LanguageType.RU ? "Режим эмуляции" : "Emulation mode";

    public static string TextOrderIceberg =>
        Language == LanguageType.RU ? "Айсберг ордер" : "Iceberg order";

    public static string TextInputQuoteAssets =>
        Language == LanguageType.RU ? "Введите квотируемые активы" : "Input quote assets";

    public static string TextInputWhiteList =>
        Language == LanguageType.RU ? "Введите белый список" : "Input white list";

    public static string TextInputBlackList =>
        Language == LanguageType.RU ? "Введите черный список" : "Input black list";

    public static string TextInputOrderSize =>
        Language == LanguageType.RU ? "Введите размер ордера" : "Input order size";

    /// <summary>
    /// TextUseMinOrderSize is a yes/no question, while TextInputOrderSize just above asks for an
    /// explicit size.
    /// </summary>
    public static string TextUseMinOrderSize =>
        Language == LanguageType.RU ? "Использовать минимальный размер ордера?" : "Use min order size?";

    public static string TextTrailingStopIsOn =>
        Language == LanguageType.RU ? "Использовать трейлинг стоп?" : "Use trailing stop?";

    public static string TextTralingStopPercentage =>
        Language == LanguageType.RU ? "Введите процент трейлинг стопа" : "Input trailing stop percentage";

    public static string TextInputDistance =>
        Language == LanguageType.RU ? "Введите дистанцию" : "Input distance";

    public static string TextInputBuffer =>
        Language == LanguageType.RU ? "Введите буфер" : "Input buffer";

    public static string TextInputFollowPriceDelay =>
        Language == LanguageType.RU ? "Введите задержку на следование за ценой" : "Input follow price delay";

    /// <summary>
    /// Indicator-style settings: a source type, then long and short periods, then the distances
    /// used to place the order and to trigger it.
    /// </summary>
    public static string TextSelectSourceType =>
        Language == LanguageType.RU ? "Выберите тип источника" : "Select source type";

    public static string TextSelectLongPeriod =>
        Language == LanguageType.RU ? "Выберите длинный промежуток" : "Select long period";

    public static string TextSelectShortPeriod =>
        Language == LanguageType.RU ? "Выберите короткий промежуток" : "Select short period";

    public static string TextInputPriceDistance =>
        Language == LanguageType.RU ? "Введите расстояние для выставления ордера" : "Input order price distance";

    public static string TextInputTriggerDistance =>
        Language == LanguageType.RU ? "Введите относительную дельту между промежутками" : "Input trigger distance";

    /// <summary>
    /// Volume and distance bounds: one volume level, a min and max distance, and a volume buffer.
    /// </summary>
    public static string TextInputQuoteAssetsVolumeLevel =>
        Language == LanguageType.RU ? "Введите объём квотируемых активов" : "Input quote assets volume level";

    public static string TextInputMinDistance =>
        Language == LanguageType.RU ? "Введите минимальное расстояние" : "Input min distance";

    public static string TextInputMaxDistance =>
        Language == LanguageType.RU ? "Введите максимальное расстояние" : "Input max distance";

    public static string TextInputVolumeBuffer =>
        Language == LanguageType.RU ? "Введите буфер по объёму" : "Input volume buffer";

    public static string TextInputChannelList =>
        Language == LanguageType.RU ? "Введите список каналов" : "Input channel list";

    public static string TextSelectTimeFrame =>
        Language == LanguageType.RU ? "Выберите временной промежуток" : "Select time frame";

    /// <summary>
    /// Bid delta is worded as a fall and ask delta as a rise in the Russian variant, while the
    /// English variant keeps the bid and ask terms.
    /// </summary>
    public static string TextInputBidDelta =>
        Language == LanguageType.RU ? "Введите дельту падения" : "Input bid delta";

    public static string TextInputAskDelta =>
        Language == LanguageType.RU ? "Введите дельту роста" : "Input ask delta";

    /// <summary>
    /// The last prompt asks how often a repeated signal may be sent.
    /// </summary>
    public static string TextInputSignalFrequency =>
        Language == LanguageType.RU ? "Введите частоту повторного сигнала" : "Input signal frequency";

    #endregion

}
