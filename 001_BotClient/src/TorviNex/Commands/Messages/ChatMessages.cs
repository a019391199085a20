/*
 * Builds the MessageData objects a chat bot sends at each step of its command dialogs. Each public
 * member pairs a BaseText prompt with a button layout, and many also set an ErrorText. Init must
 * run once before use: it prepares the chat configuration that Language, Messanger and
 * CountButtonColumns read, and it fills the monospace tree glyphs. Every message is an
 * expression-bodied property or method that builds a new instance on each access. Callers can
 * therefore change a returned object without affecting later ones, and its texts and buttons are
 * read at the moment of the call.
 */
using TorviNex.Commands.Managers;
using TorviNex.Types;
using TorviNex.Types.Enums;
using LandeRo.Types;
using LandeRo.Utils;
using Telegram.Bot.Types;
using Telegram.Bot.Types.ReplyMarkups;

namespace TorviNex.Commands.Messages
{
    public static partial class ChatMessages
    {
        const string URL_TELEGRAM_CHAT_RU = @"https://t.me/sample_trading_chat_ru";
        const string URL_TELEGRAM_CHAT_EN = @"https://t.me/sample_trading_chat_en";

        /// <summary>
        /// Separator between a label and its value, used by DisconnectMessage to join the profile
        /// name to the disconnect text.
        /// </summary>
        const string COLON = ": ";
        const string PERCENTAGE = "%";
        const string SPACE = " ";

        /// <summary>
        /// Box-drawing pieces for drawing a tree: a vertical bar for levels that continue, a branch
        /// for a middle item and a corner for the last item. Init wraps each one in Monospace and
        /// stores it in TreeT, TreeItem and TreeLast, so code that draws the tree reads those
        /// results rather than these raw constants.
        /// </summary>
        const string TREE_T = "│";
        const string TREE_ITEM = "├─";
        const string TREE_LAST = "└─";

        /// <summary>
        /// A fixed dash string kept as a constant so every use shares one literal.
        /// </summary>
        const string EMPTY_CORE_STATUS_DATA = "-----";


        /// <summary>
        /// Short unit labels kept as constants so every use spells them the same way.
        /// </summary>
        const string MEGABYTE = "MB";
        const string MILLISECONDS = "MS";

        /// <summary>
        /// These three properties forward to ChatConfig on every read and keep no copy of their
        /// own. A value changed in ChatConfig after Init is therefore seen at once, and reading
        /// them before Init returns whatever ChatConfig holds before it is initialised.
        /// </summary>
        static LanguageType Language => ChatMessages.ChatConfig.Language;
        static MessangerType Messanger => ChatMessages.ChatConfig.Messanger;
        static int CountButtonColumns => ChatMessages.ChatConfig.CountButtonColumns;

        /// <summary>
        /// Call once at startup, before any message is built. ChatConfig.Init runs first so the
        /// configuration behind Language, Messanger and CountButtonColumns exists before anything
        /// else is set up. The four Monospace calls then store formatted copies of the tree glyphs
        /// and the space in shared static members. Until this method runs, those members are not
        /// assigned by this method, so tree output built earlier would lack the glyphs.
        /// </summary>
        public static void Init(FileConfigManager fileConfigManager)
        {
            ChatMessages.ChatConfig.Init(fileConfigManager);
            // Each glyph is formatted here once and stored, so tree drawing reuses the stored
            // strings and does not call Monospace for every line.
            TreeItem = Monospace(TREE_ITEM);
            TreeLast = Monospace(TREE_LAST);
            TreeT = Monospace(TREE_T);
            TreeSpace = Monospace(SPACE);
        }

        #region Const messages

        /// <summary>
        /// DescriptionCommands() runs on every read of HelpMessage, so the help text is rebuilt
        /// each time and is never cached.
        /// </summary>
        public static MessageData HelpMessage => new()
        {
            BaseText = DescriptionCommands(),
            Buttons = ButtonsHelp
        };

        /// <summary>
        /// Shown for a request that cannot be handled. Its only buttons are the cancel set, and it
        /// sets no ErrorText.
        /// </summary>
        public static MessageData MessageBadRequest => new()
        {
            Buttons = ButtonsCancel,
            BaseText = TextBadRequest,
        };

        /// <summary>
        /// First step of exchange selection. Unlike the market prompts, its buttons take no
        /// exchange argument.
        /// </summary>
        public static MessageData MessageExchange => new()
        {
            Buttons = ButtonsExchange,
            BaseText = TextExchange,
            ErrorText = ErrorExchange
        };

        /// <summary>
        /// Same text and ErrorText as MessageMarket, but the buttons come from
        /// ButtonsMarketsWithoutSpot for the given exchange, so the market list is built from a
        /// different source.
        /// </summary>
        public static MessageData MessageMarketWithoutSPOT(ExchangeType exchangeType) => new()
        {
            Buttons = ButtonsMarketsWithoutSpot(exchangeType),
            BaseText = TextSelectMarket,
            ErrorText = ErrorMarket
        };

        /// <summary>
        /// MessageMarket and MessageMarkets share ButtonsMarkets(exchangeType) and ErrorMarket and
        /// differ only in prompt: TextSelectMarket here, TextSelectMarkets below. Both take the
        /// exchange at call time, so each call can give a different button set.
        /// </summary>
        public static MessageData MessageMarket(ExchangeType exchangeType) => new()
        {
            Buttons = ButtonsMarkets(exchangeType),
            BaseText = TextSelectMarket,
            ErrorText = ErrorMarket
        };

        public static MessageData MessageMarkets(ExchangeType exchangeType) => new()
        {
            Buttons = ButtonsMarkets(exchangeType),
            BaseText = TextSelectMarkets,
            ErrorText = ErrorMarket
        };

        /// <summary>
        /// The single-symbol prompt uses the plain back/next/menu/execute layout.
        /// MessageOrderSymbol uses the same text and ErrorText with an extra edit button.
        /// </summary>
        public static MessageData MessageSymbol => new()
        {
            Buttons = ButtonsBackNextMenuExecute,
            BaseText = TextInputSymbol,
            ErrorText = ErrorSymbol,
        };

        /// <summary>
        /// The multi-symbol prompt adds an "all" button to the navigation row. The follow-up
        /// MessageSymbolsExcept asks a yes/no question with its own ErrorText.
        /// </summary>
        public static MessageData MessageSymbols => new()
        {
            Buttons = ButtonsAllBackNextMenuExecute,
            BaseText = TextInputSymbols,
            ErrorText = ErrorIncorrectSymbols,
        };

        public static MessageData MessageSymbolsExcept => new()
        {
            Buttons = ButtonsYesNo,
            BaseText = TextInputSymbolsExcept,
            ErrorText = ErrorIncorrectSymbolsExcept,
        };

        public static MessageData MessageAmount => new()
        {
            Buttons = ButtonsBackNextMenuExecute,
            BaseText = TextInputAmount,
            ErrorText = ErrorAmount
        };

        /// <summary>
        /// Timeframe input uses a layout that adds timeframe choices to the navigation buttons,
        /// unlike the algorithm timeframe prompts further down, which build buttons from a fixed
        /// timeframe list.
        /// </summary>
        public static MessageData MessageTimeframe => new()
        {
            Buttons = ButtonsBackNextMenuTimaframeExecute,
            BaseText = TextInputTimeFrame,
            ErrorText = ErrorTimeframe
        };

        /// <summary>
        /// ErrorText is set to an empty string here rather than left unset, as it is in
        /// MessageInputQuote, MessageIncludeFilter and MessageUseCoreConnecNotification.
        /// </summary>
        public static MessageData MessageInfo => new()
        {
            Buttons = ButtonsBackNextMenuExecute,
            BaseText = TextInputInfo,
            ErrorText = string.Empty,
        };

        public static MessageData MessageInputDate => new()
        {
            Buttons = ButtonsDateRange,
            BaseText = TextDate,
            ErrorText = ErrorDate
        };

        /// <summary>
        /// Action-choice prompts reuse one prompt and one ErrorText: this one, MessageTpslAction,
        /// MessageLeverageActionType and MessageAlgorithmActionType all use TextSelectAction with
        /// ErrorAcion, and only their button sets differ.
        /// </summary>
        public static MessageData MessageOrdersAction => new()
        {
            Buttons = ButtonsOrdersAction,
            BaseText = TextSelectAction,
            ErrorText = ErrorAcion
        };

        public static MessageData MessageTpslAction => new()
        {
            Buttons = ButtonsTPSLAction,
            BaseText = TextSelectAction,
            ErrorText = ErrorAcion
        };

        /// <summary>
        /// Both confirmation messages share TextExecute and differ only in buttons: ButtonsExecute
        /// here and ButtonsExecuteEdit in MessageConfirmEdit. Neither sets ErrorText.
        /// </summary>
        public static MessageData MessageConfirm => new()
        {
            Buttons = ButtonsExecute,
            BaseText = TextExecute
        };

        public static MessageData MessageConfirmEdit => new()
        {
            Buttons = ButtonsExecuteEdit,
            BaseText = TextExecute
        };

        /// <summary>
        /// The menu messages below only pair a menu text with its button set and set no ErrorText.
        /// </summary>
        public static MessageData MessageMenuCore => new()
        {
            Buttons = ButtonsCoreMenu,
            BaseText = TextCoreMenu
        };

        public static MessageData MessageMenuMain => new()
        {
            Buttons = ButtonsMainMenu,
            BaseText = TextMainMenu
        };

        public static MessageData MessageMenuOrder => new()
        {
            Buttons = ButtonsOrderMenu,
            BaseText = TextOrderMenu
        };

        public static MessageData MessageMenuPosition => new()
        {
            Buttons = ButtonsPositionMenu,
            BaseText = TextPositionMenu
        };

        public static MessageData MessageMenuAlgorithm => new()
        {
            Buttons = ButtonsAlgorithmMenu,
            BaseText = TextAlgorithmMenu
        };

        public static MessageData MessageMenuMarket => new()
        {
            Buttons = ButtonsManagementMenu,
            BaseText = TextManagementMenu
        };

        public static MessageData MessageMenuSettings => new()
        {
            Buttons = ButtonsTelegramSettingsMenu,
            BaseText = TextSettingMenu
        };

        public static MessageData MessageMenuProfile => new()
        {
            Buttons = ButtonsProfileMenu,
            BaseText = TextProfileMenu
        };

        public static MessageData MessageMenuSignal => new()
        {
            Buttons = ButtonsSignalMenu,
            BaseText = TextSignals
        };

        /// <summary>
        /// Shown when signals are disabled. It offers only a back button, unlike MessageMenuSignal,
        /// which offers the full signal menu.
        /// </summary>
        public static MessageData MessageMenuSignalDisable => new()
        {
            Buttons = ButtonsBackMenu,
            BaseText = TextSignalsDisable
        };

        public static MessageData MessageMenuBalance => new()
        {
            Buttons = ButtonsBalanceMenu,
            BaseText = TextBalanceMenu
        };

        /// <summary>
        /// The auto-stops menu uses TextButtonAutoStops as its prompt, so the menu text is the same
        /// string as the label of the button that opens it.
        /// </summary>
        public static MessageData MessageMenuAutoStops => new()
        {
            Buttons = ButtonsAutostopsMenu,
            BaseText = TextButtonAutoStops
        };

        /// <summary>
        /// Order-flow inputs use the layout with an edit button, while the simpler dialogs use
        /// ButtonsBackNextMenuExecute with the same texts and ErrorTexts.
        /// </summary>
        public static MessageData MessageOrderSymbol => new()
        {
            Buttons = ButtonsBackEditNextMenuExecute,
            BaseText = TextInputSymbol,
            ErrorText = ErrorSymbol
        };

        /// <summary>
        /// Edit-capable version of MessageMarket: same prompt and ErrorText, with buttons from
        /// ButtonsMarketsWithEdit for the given exchange.
        /// </summary>
        public static MessageData MessageMarketEdit(ExchangeType exchangeType) => new()
        {
            Buttons = ButtonsMarketsWithEdit(exchangeType),
            BaseText = TextSelectMarket,
            ErrorText = ErrorMarket
        };

        /// <summary>
        /// MessageOrder, MessageTPOrder and MessageSLOrder share ErrorOrder. Each has its own text
        /// and button set.
        /// </summary>
        public static MessageData MessageOrder => new()
        {
            Buttons = ButtonsOrder,
            BaseText = TextOrder,
            ErrorText = ErrorOrder
        };

        public static MessageData MessageOrderSize => new()
        {
            Buttons = ButtonsBackEditNextMenuExecute,
            BaseText = TextOrderSize,
            ErrorText = ErrorOrderSize
        };

        public static MessageData MessagePrice => new()
        {
            Buttons = ButtonsBackEditNextMenuExecute,
            BaseText = TextPrice,
            ErrorText = ErrorPrice
        };

        public static MessageData MessageSide => new()
        {
            Buttons = ButtonsSide,
            BaseText = TextSide,
            ErrorText = ErrorSide
        };

        public static MessageData MessageStopPricePercentage => new()
        {
            Buttons = ButtonsBackEditNextMenuExecute,
            BaseText = TextStopPricePercentage,
            ErrorText = ErrorStopPricePercentage
        };

        /// <summary>
        /// Yes/no steps inside the order flow use ButtonsYesNoWithEdit. The algorithm versions
        /// further down use the same TP and SL texts with plain ButtonsYesNo.
        /// </summary>
        public static MessageData MessageTakeIsOn => new()
        {
            Buttons = ButtonsYesNoWithEdit,
            BaseText = TextTPIsOn,
            ErrorText = ErrorTakeIsOn
        };

        /// <summary>
        /// Shares TextKeyWords and ErrorKeyWords with MessageKeyWords but offers yes/no buttons
        /// instead of free-input navigation, so the same prompt text serves both a yes/no question
        /// and text entry.
        /// </summary>
        public static MessageData MessageKeyWordsNotUse => new()
        {
            Buttons = ButtonsYesNo,
            BaseText = TextKeyWords,
            ErrorText = ErrorKeyWords
        };

        public static MessageData MessageTakePercentage => new()
        {
            Buttons = ButtonsBackEditNextMenuExecute,
            BaseText = TextTPPercentage,
            ErrorText = ErrorTakePercentage
        };

        public static MessageData MessageTPOrder => new()
        {
            Buttons = ButtonOrderTP,
            BaseText = TextTPOrder,
            ErrorText = ErrorOrder
        };

        public static MessageData MessageTPIsIceberg => new()
        {
            Buttons = ButtonsYesNoWithEdit,
            BaseText = TextTPIsIceberg,
            ErrorText = ErrorIsIceberg
        };

        /// <summary>
        /// The auto price down settings are asked in this order: whether to use it, then its timer,
        /// then its step, then its limit. Each step has its own text and ErrorText.
        /// </summary>
        public static MessageData MessageTPUseAutoPriceDown => new()
        {
            Buttons = ButtonsYesNoWithEdit,
            BaseText = TextTPAutoPriceDown,
            ErrorText = ErrorTPUseAutoPriceDown
        };

        public static MessageData MessageTPAutoPriceDownTimer => new()
        {
            Buttons = ButtonsBackEditNextMenuExecute,
            BaseText = TextAutoPriceDownTimer,
            ErrorText = ErrorTimer
        };

        public static MessageData MessageTPAutoPriceDownStep => new()
        {
            Buttons = ButtonsBackEditNextMenuExecute,
            BaseText = TextAutoPriceDownStep,
            ErrorText = ErrorStep
        };

        public static MessageData MessageTPAutoPriceDownLimit => new()
        {
            Buttons = ButtonsBackEditNextMenuExecute,
            BaseText = TextAutoPriceDownLimit,
            ErrorText = ErrorLimit
        };

        /// <summary>
        /// Stop-loss settings follow the same pattern as take-profit. The trailing pair at the end
        /// of the group asks first whether trailing is on and then for its spread.
        /// </summary>
        public static MessageData MessageSLIsOn => new()
        {
            Buttons = ButtonsYesNoWithEdit,
            BaseText = TextSLIsOn,
            ErrorText = ErrorSLIsOn
        };

        public static MessageData MessageSLPercentage => new()
        {
            Buttons = ButtonsBackEditNextMenuExecute,
            BaseText = TextSLPercentage,
            ErrorText = ErrorSLPercentage
        };

        public static MessageData MessageSLSpread => new()
        {
            Buttons = ButtonsBackEditNextMenuExecute,
            BaseText = TextStopLossSpread,
            ErrorText = ErrorSpred
        };

        public static MessageData MessageSLDelay => new()
        {
            Buttons = ButtonsBackEditNextMenuExecute,
            BaseText = TextSLDelay,
            ErrorText = ErrorDelay
        };

        public static MessageData MessageSLOrder => new()
        {
            Buttons = ButtonsOrderSL,
            BaseText = TextSLOrder,
            ErrorText = ErrorOrder
        };

        public static MessageData MessageSLTrailingIsOn => new()
        {
            Buttons = ButtonsYesNoWithEdit,
            BaseText = TextSLTrailingIsOn,
            ErrorText = ErrorTrailingIsOn
        };

        public static MessageData MessageSLTrailingSpread => new()
        {
            Buttons = ButtonsBackEditNextMenuExecute,
            BaseText = TextSLTrailingSpread,
            ErrorText = ErrorTrailingSpread
        };

        /// <summary>
        /// The cancel-all question reuses the edit-capable yes/no buttons of the order flow.
        /// </summary>
        public static MessageData MessageCancelAllOrders => new()
        {
            Buttons = ButtonsYesNoWithEdit,
            BaseText = TextCancelAllOrders,
            ErrorText = ErrorCancelAllOrders
        };

        public static MessageData MessageOrderDetails => new()
        {
            Buttons = ButtonsOrderDetails,
            BaseText = TextOrderDetails,
            ErrorText = ErrorDetails
        };

        /// <summary>
        /// The leverage value prompt uses plain navigation buttons. MessageLeverageActionType asks
        /// for the action through ButtonsLeverage.
        /// </summary>
        public static MessageData MessageLeverage => new()
        {
            Buttons = ButtonsBackNextMenuExecute,
            BaseText = TextLeverage,
            ErrorText = ErrorLeverage
        };

        public static MessageData MessageLeverageActionType => new()
        {
            Buttons = ButtonsLeverage,
            BaseText = TextSelectAction,
            ErrorText = ErrorAcion
        };

        public static MessageData MessageInputQuote => new()
        {
            Buttons = ButtonsBackNextMenuExecute,
            BaseText = TextQuote,
            ErrorText = string.Empty
        };

        public static MessageData MessageIncludeFilter => new()
        {
            Buttons = ButtonsYesNo,
            BaseText = TextIncludeFilter,
            ErrorText = string.Empty
        };

        public static MessageData MessageAlgorithmActionType => new()
        {
            Buttons = ButtonsAlgorithmAction,
            BaseText = TextSelectAction,
            ErrorText = ErrorAcion
        };

        /// <summary>
        /// Margin type is chosen from ButtonsMargin, and invalid input is reported with
        /// ErrorMargin.
        /// </summary>
        public static MessageData MessageMarginType => new()
        {
            Buttons = ButtonsMargin,
            BaseText = TextChangeMarginType,
            ErrorText = ErrorMargin
        };

        /// <summary>
        /// Notification setup steps: enabled yes/no, whether to use a custom bot, then the bot
        /// token and chat ID entries. The token entry shares ErrorToken with
        /// MessageProfileClientToken.
        /// </summary>
        public static MessageData MessageNotificationEnabled => new()
        {
            Buttons = ButtonsYesNo,
            BaseText = TextNotificationEnabled,
            ErrorText = ErrorNotificationEnabled
        };

        public static MessageData MessageNotificationUseCustomBot => new()
        {
            Buttons = ButtonsYesNo,
            BaseText = TextNotificationUseCustomBot,
            ErrorText = ErrorUseCustomBot
        };

        public static MessageData MessageNotificationBotToken => new()
        {
            Buttons = ButtonsBackNextMenuExecute,
            BaseText = TextNotificationBotToken,
            ErrorText = ErrorToken
        };

        public static MessageData MessageNotificationChatId => new()
        {
            Buttons = ButtonsBackNextMenuExecute,
            BaseText = TextNotificationChatId,
            ErrorText = ErrorChatId
        };

        /// <summary>
        /// Profile prompts for name, client token, address and port all use the plain navigation
        /// buttons.
        /// </summary>
        public static MessageData MessageProfileName => new()
        {
            Buttons = ButtonsBackNextMenuExecute,
            BaseText = TextProfileName,
            ErrorText = ErrorProfile
        };

        /// <summary>
        /// MessageTelegramInfo shows instruction text with log-in buttons. MessageTelegramSucces
        /// sets no BaseText, only log-out buttons and ErrorProfile, so its BaseText keeps the
        /// default that MessageData gives it.
        /// </summary>
        public static MessageData MessageTelegramInfo => new()
        {
            Buttons = ButtonsLogIn,
            BaseText = TextInstruction,
            ErrorText = ErrorProfile
        };

        public static MessageData MessageTelegramSucces => new()
        {
            Buttons = ButtonsLogOut,
            ErrorText = ErrorProfile
        };


        public static MessageData MessageProfileClientToken => new()
        {
            Buttons = ButtonsBackNextMenuExecute,
            BaseText = TextProfileClientToken,
            ErrorText = ErrorToken
        };

        public static MessageData MessageKeyWords => new()
        {
            Buttons = ButtonsBackNextMenuExecute,
            BaseText = TextKeyWords,
            ErrorText = ErrorKeyWords
        };

        public static MessageData MessageOpenBy => new()
        {
            Buttons = ButtonsBackNextMenuExecute,
            BaseText = TextOpenBy,
            ErrorText = ErrorOpenBy
        };

        /// <summary>
        /// Yes/no follow-up to MessageOpenBy, with its own ErrorText.
        /// </summary>
        public static MessageData MessageOpenByExcept => new()
        {
            Buttons = ButtonsYesNo,
            BaseText = TextOpenByExcept,
            ErrorText = ErrorOpenByExcept
        };

        public static MessageData MessageMaxLoss => new()
        {
            Buttons = ButtonsBackNextMenuExecute,
            BaseText = TextMaxLoss,
            ErrorText = ErrorMaxLoss
        };

        /// <summary>
        /// Yes/no question for TextPanicSellOnTrigger, with ErrorPanicSellOnTrigger as its
        /// ErrorText.
        /// </summary>
        public static MessageData MessagePanic => new()
        {
            Buttons = ButtonsYesNo,
            BaseText = TextPanicSellOnTrigger,
            ErrorText = ErrorPanicSellOnTrigger
        };

        /// <summary>
        /// Keyword-list inputs for buy, sell, spot, futures and delivery. Each has its own text and
        /// ErrorText, and all use the plain navigation buttons.
        /// </summary>
        public static MessageData MessageBuyWords => new()
        {
            Buttons = ButtonsBackNextMenuExecute,
            BaseText = TextBuyWords,
            ErrorText = ErrorBuyWords
        };

        public static MessageData Message_SellWords => new()
        {
            Buttons = ButtonsBackNextMenuExecute,
            BaseText = TextSellWords,
            ErrorText = ErrorSellWords
        };

        public static MessageData MessageSpotWords => new()
        {
            Buttons = ButtonsBackNextMenuExecute,
            BaseText = TextSpotWords,
            ErrorText = ErrorSpotWords
        };

        public static MessageData Message_FuturesWords => new()
        {
            Buttons = ButtonsBackNextMenuExecute,
            BaseText = TextFuturesWords,
            ErrorText = ErrorFuturesWords
        };

        public static MessageData Message_DeliveryWords => new()
        {
            Buttons = ButtonsBackNextMenuExecute,
            BaseText = TextDeliveryWords,
            ErrorText = ErrorDeliveryWords
        };


        public static MessageData MessageProfileAddress => new()
        {
            Buttons = ButtonsBackNextMenuExecute,
            BaseText = TextProfileAddress,
            ErrorText = ErrorAddress
        };

        public static MessageData MessageProfilePort => new()
        {
            Buttons = ButtonsBackNextMenuExecute,
            BaseText = TextProfilePort,
            ErrorText = ErrorPort
        };

        /// <summary>
        /// Language choice uses ButtonsLanguage. The chosen value ends up in the configuration that
        /// the Language property reads.
        /// </summary>
        public static MessageData MessageSelectLanguage => new()
        {
            Buttons = ButtonsLanguage,
            BaseText = TextSelectLanguage,
            ErrorText = ErrorLanguageText
        };

        /// <summary>
        /// Inputs for the number of active commands and the button column count. The column count
        /// is the value the CountButtonColumns property reads back from ChatConfig.
        /// </summary>
        public static MessageData MessageInputMaxActiveCommands => new()
        {
            Buttons = ButtonsBackNextMenuExecute,
            BaseText = TextInputMaxActiveCommands,
            ErrorText = ErrorMaxActiveCommands,
        };

        public static MessageData MessageInputCountButtonColumns => new()
        {
            Buttons = ButtonsBackNextMenuExecute,
            BaseText = TextInputCountButtonColumns,
            ErrorText = ErrorCountButtonColumns,
        };


        public static MessageData MessageUseCoreConnecNotification => new()
        {
            Buttons = ButtonsYesNo,
            BaseText = TextUseCoreConnectNotification,
            ErrorText = string.Empty,
        };

        /// <summary>
        /// The notification delay uses a preset button set, while the number of connect attempts is
        /// entered through navigation buttons.
        /// </summary>
        public static MessageData MessageTimeNotifationDelay => new()
        {
            Buttons = ButtonsTimeNotificationDelay,
            BaseText = TextInputTimeNotificationDelay,
            ErrorText = ErrorTimeNotificationDelay,
        };

        /// <summary>
        /// Takes its prompt from FieldCountAttemptsConnect, not from a Text member as the other
        /// prompts do.
        /// </summary>
        public static MessageData MessageCountAttemptsConnect => new()
        {
            Buttons = ButtonsBackNextMenuExecute,
            BaseText = FieldCountAttemptsConnect,
            ErrorText = ErrorCountAttemptsConnect,
        };

        /// <summary>
        /// Sets only Buttons. BaseText and ErrorText keep whatever MessageData gives them by
        /// default.
        /// </summary>
        public static MessageData MessageRepeatMessage => new()
        {
            Buttons = ButtonsRepeatRequest
        };

        /// <summary>
        /// The algorithm setup prompts from here on set BaseText and Buttons but, apart from the TP
        /// and SL ones, no ErrorText.
        /// </summary>
        public static MessageData MessageAlgorithmName => new()
        {
            BaseText = TextInputAlgorithmName,
            Buttons = ButtonsBackNextMenuExecute,
        };

        /// <summary>
        /// On/off questions use ButtonsOnOff, while the other algorithm flags use ButtonsYesNo.
        /// </summary>
        public static MessageData MessageAlgorithmEmulationMode => new()
        {
            BaseText = TextIsEmulation,
            Buttons = ButtonsOnOff,
        };

        public static MessageData MessageAlgorithmOrderIsIceberg => new()
        {
            BaseText = TextOrderIceberg,
            Buttons = ButtonsOnOff,
        };

        /// <summary>
        /// List inputs (quote assets, white list, black list) add a clear button to the navigation
        /// row.
        /// </summary>
        public static MessageData MessageAlgorithmQuoteAssets => new()
        {
            BaseText = TextInputQuoteAssets,
            Buttons = ButtonsClearBackNextMenuExecute,
        };

        public static MessageData MessageAlgorithmInputWhiteList => new()
        {
            BaseText = TextInputWhiteList,
            Buttons = ButtonsClearBackNextMenuExecute,
        };

        public static MessageData MessageAlgorithmInputBlackList => new()
        {
            BaseText = TextInputBlackList,
            Buttons = ButtonsClearBackNextMenuExecute,
        };

        public static MessageData MessageAlgorithmInputOrderSize => new()
        {
            BaseText = TextInputOrderSize,
            Buttons = ButtonsBackNextMenuExecute,
        };

        public static MessageData MessageAlgorithmUseMinOrderSize => new()
        {
            BaseText = TextUseMinOrderSize,
            Buttons = ButtonsYesNo,
        };

        public static MessageData MessageAlgorithmTsIsOn => new()
        {
            BaseText = TextTrailingStopIsOn,
            Buttons = ButtonsYesNo,
        };

        public static MessageData MessageAlgorithmTsPercentage => new()
        {
            BaseText = TextTralingStopPercentage,
            Buttons = ButtonsBackNextMenuExecute,
        };

        /// <summary>
        /// Algorithm TP and SL prompts reuse the order flow's texts and ErrorTexts, with plain
        /// yes/no or navigation buttons and no edit button.
        /// </summary>
        public static MessageData MessageAlgorithmTpIsOn => new()
        {
            BaseText = TextTPIsOn,
            ErrorText = ErrorTakeIsOn,
            Buttons = ButtonsYesNo,
        };

        public static MessageData MessageAlgorithmTpPercentage => new()
        {
            Buttons = ButtonsBackNextMenuExecute,
            BaseText = TextTPPercentage,
            ErrorText = ErrorTakePercentage
        };

        public static MessageData MessageAlgorithmSlIsOn => new()
        {
            Buttons = ButtonsYesNo,
            BaseText = TextSLIsOn,
            ErrorText = ErrorSLIsOn
        };

        public static MessageData MessageAlgorithmSlPercentage => new()
        {
            Buttons = ButtonsBackNextMenuExecute,
            BaseText = TextSLPercentage,
            ErrorText = ErrorSLPercentage
        };

        /// <summary>
        /// Inputs for the shot algorithm's distance, buffer and follow-price delay, then a
        /// source-type choice from ButtonsSelectSourceType.
        /// </summary>
        public static MessageData MessagAlgorithmShotDistance => new()
        {
            BaseText = TextInputDistance,
            Buttons = ButtonsBackNextMenuExecute,
        };

        public static MessageData MessageAlgorithmShotBuffer => new()
        {
            BaseText = TextInputBuffer,
            Buttons = ButtonsBackNextMenuExecute,
        };

        public static MessageData MessageAlgorithmShotFollowPriceDelay => new()
        {
            BaseText = TextInputFollowPriceDelay,
            Buttons = ButtonsBackNextMenuExecute,
        };

        public static MessageData MessageAlgorithmShotSourceType => new()
        {
            BaseText = TextSelectSourceType,
            Buttons = ButtonsSelectSourceType
        };

        /// <summary>
        /// The long and short period prompts build their buttons from the same
        /// AlgorithmAverageParameters.longShortPeriodTimeFrames list and differ only in text. The
        /// list is read on each access.
        /// </summary>
        public static MessageData MessageAlgorithmAverageLongPeriod => new()
        {
            BaseText = TextSelectLongPeriod,
            Buttons = ButtonsTimeFrame(AlgorithmAverageParameters.longShortPeriodTimeFrames)
        };

        public static MessageData MessageAlgorithmAverageShortPeriod => new()
        {
            BaseText = TextSelectShortPeriod,
            Buttons = ButtonsTimeFrame(AlgorithmAverageParameters.longShortPeriodTimeFrames)
        };

        /// <summary>
        /// Numeric inputs for the order price distance and the trigger distance, both with plain
        /// navigation buttons.
        /// </summary>
        public static MessageData MessagAlgorithmAverageOrderPriceDistance => new()
        {
            BaseText = TextInputPriceDistance,
            Buttons = ButtonsBackNextMenuExecute,
        };

        public static MessageData MessageAlgorithmAverageTriggerDistance => new()
        {
            BaseText = TextInputTriggerDistance,
            Buttons = ButtonsBackNextMenuExecute,
        };

        /// <summary>
        /// Depth-shot inputs: quote-asset volume level, minimum and maximum distance, and volume
        /// buffer, all with plain navigation buttons.
        /// </summary>
        public static MessageData MessageAlgorithmDepthShotQuoteAssetVolumeLevel => new()
        {
            BaseText = TextInputQuoteAssetsVolumeLevel,
            Buttons = ButtonsBackNextMenuExecute,
        };

        public static MessageData MessageAlgorithmDepthShotMinDistance => new()
        {
            BaseText = TextInputMinDistance,
            Buttons = ButtonsBackNextMenuExecute,
        };

        public static MessageData MessageAlgorithmDepthShotMaxDistance => new()
        {
            BaseText = TextInputMaxDistance,
            Buttons = ButtonsBackNextMenuExecute,
        };

        public static MessageData MessageAlgorithmDepthShotVolumeBuffer => new()
        {
            BaseText = TextInputVolumeBuffer,
            Buttons = ButtonsBackNextMenuExecute,
        };

        public static MessageData MessageAlgorithmSignalChannelList => new()
        {
            BaseText = TextInputChannelList,
            Buttons = ButtonsBackNextMenuExecute,
        };

        /// <summary>
        /// The market watcher average timeframe buttons come from
        /// AlgorithmMarketWatcherParameters.avgTimeFrames. The bid delta, ask delta and signal
        /// frequency inputs that follow use plain navigation buttons.
        /// </summary>
        public static MessageData MessageAlgorithmMarketWatcherAvgTimeFrame => new()
        {
            BaseText = TextSelectTimeFrame,
            Buttons = ButtonsTimeFrame(AlgorithmMarketWatcherParameters.avgTimeFrames)
        };

        public static MessageData MessageAlgorithmMarketWathcerBidDelta => new()
        {
            BaseText = TextInputBidDelta,
            Buttons = ButtonsBackNextMenuExecute,
        };

        public static MessageData MessageAlgorithmMarketWathcerAskDelta => new()
        {
            BaseText = TextInputAskDelta,
            Buttons = ButtonsBackNextMenuExecute,
        };

        public static MessageData MessageAlgorithmMarketWathcerSignalFrequency => new()
        {
            BaseText = TextInputSignalFrequency,
            Buttons = ButtonsBackNextMenuExecute,
        };

        /// <summary>
        /// Prefixes the disconnect text with the profile name and COLON, so "Main" gives "Main: "
        /// followed by TextCoreDisconnected. A null name is treated as empty by string
        /// concatenation, giving ": " plus the text.
        /// </summary>
        public static MessageData DisconnectMessage(string profileName) => new()
        {
            BaseText = profileName + COLON + TextCoreDisconnected,
            Buttons = ButtonsStopNotification
        };

        #endregion
    }
}
