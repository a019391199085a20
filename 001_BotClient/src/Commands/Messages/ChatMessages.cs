/*
 * Builds the content of the bot's outgoing chat messages: inline button layouts, checkbox lists of
 * orders and TP/SL entries, the catalogue of slash commands for help, and short localized texts.
 * The two list builders turn trading data into a label-to-id dictionary, pass it with the current
 * selection to AdvancedButtons.ListButtonsCheckBox, and wrap the result in a MessageData with the
 * shared order texts. Every member is a method or a getter that builds fresh objects on each call,
 * so nothing is cached here and no call order is needed. Texts and headings read Language each
 * time and give Russian only for RU, English otherwise.
 */
using TorviNex.Types;
using TorviNex.Types.Enums;
using LandeRo.Network;
using LandeRo.Types;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorviNex.Commands.Messages
{
    public static partial class   ChatMessages
    {
        /// <summary>
        /// Turns an order collection into a checkbox list of working orders. Each entry of
        /// orders.orders is a key/value pair: the key becomes the stored value for a button, and
        /// OrderInfo renders the visible label for the given exchangeType. selectedButtons goes
        /// through unchanged to ListButtonsCheckBox, so the list can reflect which order keys are
        /// already selected. The returned message uses the shared order texts and the
        /// BackNext_MenuExecute base row.
        /// </summary>
        public static MessageData Orders(OrderListData orders, IEnumerable<string> selectedButtons, ExchangeType exchangeType)
        {
            // Maps label text to order key. Add rejects a repeated key, so two qualifying orders
            // whose OrderInfo text is identical make this method throw ArgumentException. If no
            // order qualifies, an empty dictionary is passed on.
            Dictionary<string, string> keyValuePairs = new Dictionary<string, string>();

            foreach (var order in orders.orders)
            {
                // Only plain resting orders pass. Emulated, take-profit and stop-loss orders are
                // dropped, as are orders whose qty is zero or negative. The status must be NEW or
                // PARTIALLY_FILLED, and any other status is excluded. Example: a PARTIALLY_FILLED
                // order with qty 0.5 and all three flags false is listed, while the same order
                // with isStopLoss true is not.
                if(order.Value.isEmulated == false && order.Value.isTakeProfit == false && order.Value.isStopLoss == false && order.Value.qty > 0 && (order.Value.status == OrderStatus.NEW || order.Value.status == OrderStatus.PARTIALLY_FILLED))
                {
                    // The label is the key and order.Key is the value, which reverses the layout
                    // of orders.orders: the text is what the user sees, and the order key is what
                    // the selection stores.
                    keyValuePairs.Add(OrderInfo(order.Value, exchangeType), order.Key);
                }
            }

            // Pairs the checkbox list with the BackNext_MenuExecute base buttons, the same base
            // row that TPSL uses. The trailing 1 is passed as given.
            ButtonsData buttons = new ButtonsData()
            {
                ButtonsType = ButtonsType.INLINE,
                AdvancedButtons = AdvancedButtons.ListButtonsCheckBox(keyValuePairs, selectedButtons, 1),
                BaseButtons = BaseButtons.BackNext_MenuExecute
            };

            // BaseText and ErrorText both come from the order texts, which TPSL returns as well,
            // so callers get the same wording for either list.
            return new MessageData()
            {
                BaseText = TextOrders,
                ErrorText = ErrorOrders,
                Buttons = buttons,
            };
        }

        /// <summary>
        /// Builds the same kind of checkbox list for TP/SL entries, but with no filtering: every
        /// element of infoData becomes one entry. When infoData is null, the ?. skips ForEach, and
        /// the message comes back with an empty list instead of throwing.
        /// </summary>
        public static MessageData TPSL(TPSLInfoListData tpslInfoListData, IEnumerable<string> selectedValues)
        {
            // Maps label to id string. A repeated id makes Add throw ArgumentException.
            Dictionary<string, string> values = new Dictionary<string, string>();

            tpslInfoListData.infoData?.ForEach(info =>
            {
                // The label is the TPSLInfo text plus " id:[id]", and the value is the id as a
                // string. Example: an entry with id 42 gets the value "42" and a label ending in "
                // id:[42]". Appending the id keeps the labels of distinct ids apart even when
                // their TPSLInfo text is identical.
                values.Add($"{TPSLInfo(info)} id:[{info.id}]", info.id.ToString());
            });

            // Same layout as in Orders: inline checkboxes for the current selection over the
            // BackNext_MenuExecute base row.
            ButtonsData buttons = new ButtonsData()
            {
                ButtonsType = ButtonsType.INLINE,
                AdvancedButtons = AdvancedButtons.ListButtonsCheckBox(values, selectedValues, 1),
                BaseButtons = BaseButtons.BackNext_MenuExecute
            };

            // Reuses TextOrders and ErrorOrders, the same texts Orders returns.
            return new MessageData()
            {
                BaseText = TextOrders,
                ErrorText = ErrorOrders,
                Buttons = buttons,
            };
        }

        /// <summary>
        /// Every layout from here on is expression-bodied, so each read creates a new ButtonsData,
        /// and a caller may change the returned object without affecting later reads. Each layout
        /// pairs one AdvancedButtons set with one BaseButtons row. The main menu uses RemoveHelp,
        /// while the submenus below it use Menu.
        /// </summary>
        public static ButtonsData ButtonsMainMenu => new ButtonsData() { ButtonsType = ButtonsType.INLINE, AdvancedButtons = AdvancedButtons.MainMenu, BaseButtons = BaseButtons.RemoveHelp };
        public static ButtonsData ButtonsCoreMenu => new ButtonsData() { ButtonsType = ButtonsType.INLINE, AdvancedButtons = AdvancedButtons.CoreMenu, BaseButtons = BaseButtons.Menu };
        public static ButtonsData ButtonsOrderMenu => new ButtonsData() { ButtonsType = ButtonsType.INLINE, AdvancedButtons = AdvancedButtons.OrderMenu, BaseButtons = BaseButtons.Menu };
        public static ButtonsData ButtonsBalanceMenu => new ButtonsData() { ButtonsType = ButtonsType.INLINE, AdvancedButtons = AdvancedButtons.BalanceMenu, BaseButtons = BaseButtons.Menu };
        public static ButtonsData ButtonsAutostopsMenu => new ButtonsData() { ButtonsType = ButtonsType.INLINE, AdvancedButtons = AdvancedButtons.AutostopsMenu, BaseButtons = BaseButtons.Menu };
        /// <summary>
        /// Of these menu layouts, the signal menu alone uses BaseButtons.None, so it carries no
        /// base row under its own buttons.
        /// </summary>
        public static ButtonsData ButtonsSignalMenu => new ButtonsData() { ButtonsType = ButtonsType.INLINE, AdvancedButtons = AdvancedButtons.SignalMenu, BaseButtons = BaseButtons.None };
        public static ButtonsData ButtonsProfileMenu => new ButtonsData() { ButtonsType = ButtonsType.INLINE, AdvancedButtons = AdvancedButtons.ProfileMenu, BaseButtons = BaseButtons.Menu };
        public static ButtonsData ButtonsPositionMenu => new ButtonsData() { ButtonsType = ButtonsType.INLINE, AdvancedButtons = AdvancedButtons.PositionMenu, BaseButtons = BaseButtons.Menu };
        public static ButtonsData ButtonsAlgorithmMenu => new ButtonsData() { ButtonsType = ButtonsType.INLINE, AdvancedButtons = AdvancedButtons.AlgorithmMenu, BaseButtons = BaseButtons.Menu };
        public static ButtonsData ButtonsTelegramSettingsMenu => new ButtonsData() { ButtonsType = ButtonsType.INLINE, AdvancedButtons = AdvancedButtons.TelegramSettingsMenu, BaseButtons = BaseButtons.Menu };
        public static ButtonsData ButtonsManagementMenu => new ButtonsData() { ButtonsType = ButtonsType.INLINE, AdvancedButtons = AdvancedButtons.ManagementMenu, BaseButtons = BaseButtons.Menu };

        /// <summary>
        /// Default-constructed, so ButtonsType, AdvancedButtons and BaseButtons keep whatever
        /// defaults ButtonsData gives them. Every other layout in this class sets ButtonsType to
        /// INLINE.
        /// </summary>
        public static ButtonsData ButtonNone => new ButtonsData(); 
        public static ButtonsData ButtonsHelp => new ButtonsData() { ButtonsType = ButtonsType.INLINE, AdvancedButtons = AdvancedButtons.Help , BaseButtons = BaseButtons.Menu };
        /// <summary>
        /// Layouts with AdvancedButtons.None consist of a base row alone and differ only in which
        /// BaseButtons set they pick, for example RemoveMenu here and RemoveMenuRepeat for a repeat
        /// request.
        /// </summary>
        public static ButtonsData ButtonsCancel => new ButtonsData() { ButtonsType = ButtonsType.INLINE, AdvancedButtons = AdvancedButtons.None, BaseButtons = BaseButtons.RemoveMenu };
        public static ButtonsData ButtonsStopNotification => new ButtonsData() { ButtonsType = ButtonsType.INLINE, AdvancedButtons = AdvancedButtons.StopNotification, BaseButtons = BaseButtons.None };
        public static ButtonsData ButtonsLogIn => new ButtonsData() { ButtonsType = ButtonsType.INLINE, AdvancedButtons = AdvancedButtons.LogIn, BaseButtons = BaseButtons.BackMenu };
        public static ButtonsData ButtonsLogOut => new ButtonsData() { ButtonsType = ButtonsType.INLINE, AdvancedButtons = AdvancedButtons.LogOut, BaseButtons = BaseButtons.BackMenu };
        public static ButtonsData ButtonsRepeatRequest => new ButtonsData() { ButtonsType = ButtonsType.INLINE, AdvancedButtons = AdvancedButtons.None, BaseButtons = BaseButtons.RemoveMenuRepeat };
        public static ButtonsData ButtonsExecute => new ButtonsData() { ButtonsType = ButtonsType.INLINE, AdvancedButtons = AdvancedButtons.None, BaseButtons = BaseButtons.Execute_BackMenu };
        public static ButtonsData ButtonsExecuteEdit => new ButtonsData() { ButtonsType = ButtonsType.INLINE, AdvancedButtons = AdvancedButtons.None, BaseButtons = BaseButtons.Execute_BackEditMenu };
        public static ButtonsData ButtonsBackMenu => new ButtonsData() { ButtonsType = ButtonsType.INLINE, AdvancedButtons = AdvancedButtons.None, BaseButtons = BaseButtons.BackMenu };
        public static ButtonsData ButtonsBackNextMenuExecute => new ButtonsData() { ButtonsType = ButtonsType.INLINE, AdvancedButtons = AdvancedButtons.None, BaseButtons = BaseButtons.BackNext_MenuExecute }; 
        public static ButtonsData ButtonsClearBackNextMenuExecute => new ButtonsData() { ButtonsType = ButtonsType.INLINE, AdvancedButtons = AdvancedButtons.None, BaseButtons = BaseButtons.Clear_BackNext_MenuExecute };  
        /// <summary>
        /// Adds the TimeFrameAutoStop set to the step row. Unlike ButtonsTimeFrame below, it takes
        /// no list from the caller.
        /// </summary>
        public static ButtonsData ButtonsBackNextMenuTimaframeExecute => new ButtonsData() { ButtonsType = ButtonsType.INLINE, AdvancedButtons = AdvancedButtons.TimeFrameAutoStop, BaseButtons = BaseButtons.BackNext_MenuExecute };
        public static ButtonsData ButtonsAllBackNextMenuExecute => new ButtonsData() { ButtonsType = ButtonsType.INLINE, AdvancedButtons = AdvancedButtons.None, BaseButtons = BaseButtons.All_BackEditNext_MenuExecute };
        public static ButtonsData ButtonsBackEditNextMenuExecute => new ButtonsData() { ButtonsType = ButtonsType.INLINE, AdvancedButtons = AdvancedButtons.None, BaseButtons = BaseButtons.BackEditNext_MenuExecute };
        public static ButtonsData ButtonsAllBackEditNextMenuExecute => new ButtonsData() { ButtonsType = ButtonsType.INLINE, AdvancedButtons = AdvancedButtons.None, BaseButtons = BaseButtons.All_BackEditNext_MenuExecute };
        public static ButtonsData ButtonsTimeNotificationDelay => new ButtonsData() { ButtonsType = ButtonsType.INLINE, AdvancedButtons = AdvancedButtons.TimeNotificationDelay, BaseButtons = BaseButtons.BackNext_MenuExecute };
        public static ButtonsData ButtonsOnOff => new ButtonsData() { ButtonsType = ButtonsType.INLINE, AdvancedButtons = AdvancedButtons.OnOff, BaseButtons = BaseButtons.BackNext_MenuExecute };
        public static ButtonsData ButtonsYesNo => new ButtonsData() { ButtonsType = ButtonsType.INLINE, AdvancedButtons = AdvancedButtons.YesNo, BaseButtons = BaseButtons.BackNext_MenuExecute };
        /// <summary>
        /// Same YesNo set as ButtonsYesNo, but with the BackEditNext_MenuExecute base row instead
        /// of BackNext_MenuExecute.
        /// </summary>
        public static ButtonsData ButtonsYesNoWithEdit => new ButtonsData() { ButtonsType = ButtonsType.INLINE, AdvancedButtons = AdvancedButtons.YesNo, BaseButtons = BaseButtons.BackEditNext_MenuExecute };
        public static ButtonsData ButtonStop => new ButtonsData() { ButtonsType = ButtonsType.INLINE, AdvancedButtons = AdvancedButtons.None, BaseButtons = BaseButtons.Stop };
        public static ButtonsData ButtonsLanguage => new ButtonsData() { ButtonsType = ButtonsType.INLINE, AdvancedButtons = AdvancedButtons.Language, BaseButtons = BaseButtons.BackNext_MenuExecute }; 
        public static ButtonsData ButtonsLeverage => new ButtonsData() { ButtonsType = ButtonsType.INLINE, AdvancedButtons = AdvancedButtons.Leverage, BaseButtons = BaseButtons.BackNext_MenuExecute }; 
        public static ButtonsData ButtonsMargin  => new ButtonsData() { ButtonsType = ButtonsType.INLINE, AdvancedButtons = AdvancedButtons.Margin, BaseButtons = BaseButtons.BackNext_MenuExecute };
        /// <summary>
        /// OrdersAction and TPSLAction are separate action sets. Both sit on the
        /// BackNext_MenuExecute base row used by the list messages built by Orders and TPSL.
        /// </summary>
        public static ButtonsData ButtonsOrdersAction => new ButtonsData() { ButtonsType = ButtonsType.INLINE, AdvancedButtons = AdvancedButtons.OrdersAction, BaseButtons = BaseButtons.BackNext_MenuExecute };
        public static ButtonsData ButtonsTPSLAction => new ButtonsData() { ButtonsType = ButtonsType.INLINE, AdvancedButtons = AdvancedButtons.TPSLAction, BaseButtons = BaseButtons.BackNext_MenuExecute };
        public static ButtonsData ButtonsDateRange => new ButtonsData() { ButtonsType = ButtonsType.INLINE, AdvancedButtons = AdvancedButtons.DateRange, BaseButtons = BaseButtons.BackNext_MenuExecute };
        public static ButtonsData ButtonsExchange => new ButtonsData() { ButtonsType = ButtonsType.INLINE, AdvancedButtons = AdvancedButtons.Exchange, BaseButtons = BaseButtons.BackNext_MenuExecute };    
        public static ButtonsData ButtonsAlgorithmAction => new ButtonsData() { ButtonsType = ButtonsType.INLINE, AdvancedButtons =  AdvancedButtons.AlgorithmActions, BaseButtons = BaseButtons.BackNext_MenuExecute };
        /// <summary>
        /// The order-entry layouts for Order, OrderTP, OrderSL and Side all use
        /// BackEditNext_MenuExecute, the same base row as ButtonsYesNoWithEdit.
        /// </summary>
        public static ButtonsData ButtonsOrder => new ButtonsData() { ButtonsType = ButtonsType.INLINE, AdvancedButtons = AdvancedButtons.Order, BaseButtons = BaseButtons.BackEditNext_MenuExecute };
        public static ButtonsData ButtonOrderTP => new ButtonsData() { ButtonsType = ButtonsType.INLINE, AdvancedButtons = AdvancedButtons.OrderTP, BaseButtons = BaseButtons.BackEditNext_MenuExecute };
        public static ButtonsData ButtonsOrderSL => new ButtonsData() { ButtonsType = ButtonsType.INLINE, AdvancedButtons = AdvancedButtons.OrderSL, BaseButtons = BaseButtons.BackEditNext_MenuExecute };
        public static ButtonsData ButtonsSide => new ButtonsData() { ButtonsType = ButtonsType.INLINE, AdvancedButtons = AdvancedButtons.Side, BaseButtons = BaseButtons.BackEditNext_MenuExecute };
        /// <summary>
        /// Order details use BackMenu rather than a step row, so this layout offers no next or
        /// execute buttons.
        /// </summary>
        public static ButtonsData ButtonsOrderDetails => new ButtonsData() { ButtonsType = ButtonsType.INLINE, AdvancedButtons = AdvancedButtons.OrderDetails, BaseButtons = BaseButtons.BackMenu };
        /// <summary>
        /// The market-choice layouts call AdvancedButtons.Markets with the exchange and a list of
        /// MarketType values. The first two offer SPOT, FUTURES and DELIVERY and differ only in
        /// their base row. ButtonsMarketsWithoutSpot passes only FUTURES and DELIVERY. These are
        /// methods rather than properties because the exchange must be supplied.
        /// </summary>
        public static ButtonsData ButtonsMarkets(ExchangeType exchangeType) => new ButtonsData() { ButtonsType = ButtonsType.INLINE, AdvancedButtons = AdvancedButtons.Markets(exchangeType, MarketType.SPOT, MarketType.FUTURES, MarketType.DELIVERY), BaseButtons = BaseButtons.BackNext_MenuExecute }; 
        public static ButtonsData ButtonsMarketsWithEdit(ExchangeType exchangeType) => new ButtonsData() { ButtonsType = ButtonsType.INLINE, AdvancedButtons = AdvancedButtons.Markets(exchangeType, MarketType.SPOT, MarketType.FUTURES, MarketType.DELIVERY), BaseButtons = BaseButtons.BackEditNext_MenuExecute };
        public static ButtonsData ButtonsMarketsWithoutSpot(ExchangeType exchangeType) => new ButtonsData() { ButtonsType = ButtonsType.INLINE, AdvancedButtons = AdvancedButtons.Markets(exchangeType, MarketType.FUTURES, MarketType.DELIVERY), BaseButtons = BaseButtons.BackNext_MenuExecute };

        public static ButtonsData ButtonsAddProfile => new ButtonsData() { ButtonsType = ButtonsType.INLINE, AdvancedButtons = AdvancedButtons.AddProfile, BaseButtons = BaseButtons.Menu };
        public static ButtonsData ButtonsSelectSourceType => new ButtonsData() { ButtonsType = ButtonsType.INLINE, AdvancedButtons = AdvancedButtons.SourceTypeParameters, BaseButtons = BaseButtons.BackNext_MenuExecute };
        /// <summary>
        /// TimeFrameList receives the caller's list as it is, so the caller decides which time
        /// frames are offered and in what list.
        /// </summary>
        public static ButtonsData ButtonsTimeFrame(List<TimeFrame> timeFrames) => new ButtonsData() { ButtonsType = ButtonsType.INLINE, AdvancedButtons = AdvancedButtons.TimeFrameList(timeFrames), BaseButtons = BaseButtons.BackNext_MenuExecute };
       
        /// <summary>
        /// Builds the command catalogue for help. Each outer key is a localized section heading,
        /// and each inner map pairs a slash command with its localized description. The getter
        /// rebuilds everything on every read, so headings and descriptions follow Language at that
        /// moment.
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> GroupCommands
        {
            get
            {
                // Each command is "/" plus the CommandType member name, obtained via nameof and
                // lowercased, so the text follows the member name if it is renamed. Example:
                // CommandType.AddNewOrder gives "/AddNewOrder", then "/addneworder".
                // CommandType.start, already lower case, gives "/start".
                string startCommand = $"/{nameof(CommandType.start)}".ToLower();
                string helpCommand = $"/{nameof(CommandType.Help)}".ToLower();

                // Order commands. They go into the order section in a different sequence from the
                // one declared here: add, cancel, then list.
                string orderCommand = $"/{nameof(CommandType.orders)}".ToLower();
                string addNewOrderCommand = $"/{nameof(CommandType.AddNewOrder)}".ToLower();
                string cancelPlacedOrdersCommand = $"/{nameof(CommandType.CancelPlacedOrders)}".ToLower();

                string stopAllAlgorithmCommand = $"/{nameof(CommandType.stopallalgorithm)}".ToLower();
                string startAllAlgorithmCommand = $"/{nameof(CommandType.startallalgorithm)}".ToLower();
                string algorithmManagementCommand = $"/{nameof(CommandType.algorithmmanagement)}".ToLower();

                string panicSellCommand = $"/{nameof(CommandType.panicsell)}".ToLower();

                string changeleverageCommand = $"/{nameof(CommandType.changeleverage)}".ToLower();
                string changeMarginCommand = $"/{nameof(CommandType.changemargin)}".ToLower();
                string getreportsCommand = $"/{nameof(CommandType.getreports)}".ToLower();
                string tradepairReportsCommand = $"/{nameof(CommandType.tradepair)}".ToLower();
                string getpositionsCommand = $"/{nameof(CommandType.getpositions)}".ToLower();

                string getbalanceCommand = $"/{nameof(CommandType.getbalance)}".ToLower();
                string transferbalanceCommand = $"/{nameof(CommandType.transferbalance)}".ToLower();

                string changetelegramenabledCommand = $"/{nameof(CommandType.changetelegramenabled)}".ToLower();
                string changenotificationCommand = $"/{nameof(CommandType.changenotification)}".ToLower();
                string changelanguageCommand = $"/{nameof(CommandType.changelanguage)}".ToLower();

                string addNewProfileCommand = $"/{nameof(CommandType.addnewprofile)}".ToLower();
                string editProfileCommand = $"/{nameof(CommandType.editprofile)}".ToLower();
                string removeprofileCommand = $"/{nameof(CommandType.removeprofile)}".ToLower();

                string statuscoreCommand = $"/{nameof(CommandType.statuscore)}".ToLower();
                string corerestartCommand = $"/{nameof(CommandType.corerestart)}".ToLower();
                string corerestartnoupdateCommand = $"/{nameof(CommandType.corerestartnoupdate)}".ToLower();
                string coreshutdownCommand = $"/{nameof(CommandType.coreshutdown)}".ToLower();

                // Headings are dictionary keys, so two sections whose heading text matches in the
                // current language would make this initializer throw ArgumentException. A command
                // listed twice within one section would do the same. The first heading has "\n"
                // appended, so its key is that text plus a newline rather than the bare text.
                return new Dictionary<string, Dictionary<string, string>>
                {
                    {
                        TextCommandsMessageHelp +"\n",new Dictionary<string, string>()
                        {
                            {startCommand, TextStartUsingBot },
                            {helpCommand, TextGetInformationAboutCommands },
                        }
                    },
                    {
                        TextCommandsOrder,new Dictionary<string, string>()
                        {
                            {addNewOrderCommand, TextAddNewOrder },
                            {cancelPlacedOrdersCommand,TextСancelPlacedOrders },
                            {orderCommand, TextOrderList },
                        }
                    },
                    {
                        TextCommandsAlgorithm,new Dictionary<string, string>()
                        {
                            {stopAllAlgorithmCommand, TextStopAllAlgorithm },
                            {startAllAlgorithmCommand, TextStartAllAlgorithm },
                            {algorithmManagementCommand, TextAlgorithmManagement },
                        }
                    },
                    {
                        TextCommandsPosition,new Dictionary<string, string>()
                        {
                            {panicSellCommand, TextPanicSell },
                        }
                    },
                    {
                        TextCommandsManagement,new Dictionary<string, string>()
                        {
                            {changeleverageCommand,TextСhangeLeverage },
                            {changeMarginCommand,TextChangeMargin },
                            {getreportsCommand, TextGetReports },
                            {tradepairReportsCommand, TextTradePairs },
                            {getpositionsCommand, TextGetPositions },
                        }
                    },
                    {
                        TextCommandsBalance,new Dictionary<string, string>()
                        {
                            {getbalanceCommand, TextGetBalance },
                            {transferbalanceCommand, TextTransferBalance },
                        }
                    },
                    {
                        TextCommandsTelegramSetting,new Dictionary<string, string>()
                        {
                            {changetelegramenabledCommand, TextChangeTelegramEnabled },
                            {changenotificationCommand, TextChangeNotification },
                            {changelanguageCommand, TextChangeLanguage },
                        }
                    },
                    {
                        TextCommandsProfile,new Dictionary<string, string>()
                        {
                            {addNewProfileCommand,TextAddNewProfile },
                            {editProfileCommand, TextEditProfile },
                            {removeprofileCommand,TextRemoveProfile },
                        }
                    },
                    {
                        TextCommandsCore,new Dictionary<string, string>()
                        {
                            {statuscoreCommand,TextInfoCoreStatus },
                            {corerestartCommand,TextCoreRestart },
                            {corerestartnoupdateCommand,TextCoreRestartNoUpdate },
                            {coreshutdownCommand,TextCoreShutDown },
                        }
                    }
                };
            }
        }

        /// <summary>
        /// Short localized texts. Each is evaluated on every read and returns the Russian string
        /// only when Language is RU. Any other Language value gets the English string.
        /// TextProfileRemoved ends with a colon and space, so text appended after it reads as a
        /// label followed by a value.
        /// </summary>
        public static string TextProfileRemoved=> Language == LanguageType.RU ? "Удалён профиль: " : "Profile removed: ";
        /// <summary>
        /// TextIsolated and TextCross follow the same RU-or-English rule. Nothing in this class
        /// picks between them.
        /// </summary>
        public static string TextIsolated => Language == LanguageType.RU ? "Изолированная" : "Isolated"; 
        public static string TextCross => Language == LanguageType.RU ? "Кросс" : "Cross";
        public static string TextOutOfRequest => Language == LanguageType.RU ? "Вышел за рамки запроса" : "Out of Request";
        public static string TextCoreDisconnected => Language == LanguageType.RU ? "Ядро отключилось" : "Core disconnected";
        /// <summary>
        /// TextOff and TextOn are plain labels. The Language check alone decides the wording, not
        /// any setting's state.
        /// </summary>
        public static string TextOff  => Language == LanguageType.RU ? "ВЫКЛ" : "OFF";
        public static string TextOn => Language == LanguageType.RU ? "ВКЛ" : "ON";
        public static string TextModifyToNew => Language == LanguageType.RU ? "Новое значение" : "Modufy to new";
        public static string TextModifyToMax => Language == LanguageType.RU ? "Установить максимальное" : "Modify to max";
        /// <summary>
        /// The Stop and Start pairs each come in a single-item form and an "all" form, with the
        /// same RU-or-English choice as the rest.
        /// </summary>
        public static string TextStopAll => Language == LanguageType.RU ? "Остановить всё" : "Stop all";
        public static string TextStop => Language == LanguageType.RU ? "Остановить" : "Stop";
        public static string TextStartAll => Language == LanguageType.RU ? "Запустить всё" : "Start all";
        public static string TextStart => Language == LanguageType.RU ? "Запустить" : "Start";
        /// <summary>
        /// Exchange names are identical in both branches, so TextBinance, TextBybit and TextOKX
        /// read the same whatever Language is. They still go through the Language check like every
        /// other text.
        /// </summary>
        public static string TextBinance => Language == LanguageType.RU ? "BINANCE" : "BINANCE";
        public static string TextBybit => Language == LanguageType.RU ? "BYBIT" : "BYBIT";
        /// <summary>
        /// TextLong, TextShort and TextBoth are side labels, which switch wording with Language
        /// like the rest.
        /// </summary>
        public static string TextLong => Language == LanguageType.RU ? "Купить" : "Long";
        public static string TextShort => Language == LanguageType.RU ? "Продать" : "Short";
        public static string TextBoth => Language == LanguageType.RU ? "Обе стороны" : "Both";
        public static string TextOKX => Language == LanguageType.RU ? "OKX" : "OKX";


    }
}
