/*
 * Builds the button grids the bot shows, as lists of rows where each row is a list of Button. Each
 * button takes its label from the ChatMessages texts and its callback data from an enum value, a
 * constant, a command type or an algorithm field name. Fixed menus are expression-bodied
 * properties that build a new grid on every read. Methods build grids from runtime data: time
 * frames, parameter groups, string lists wrapped into columns, checkbox lists marked against a
 * selection, and markets filtered by what an exchange supports. AlgorithmParameters picks among
 * the parameter layouts using the parameter group, the exchange and the algorithm's group type.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using LandeRo.Network;
using LandeRo.Types;
using TorviNex.Commands;
using TorviNex.Commands.AlgorithmCommands;
using TorviNex.Types.Enums;
using TorviNex.Utils;
using static TorviNex.Commands.Managers.ExchangeManager;
using static TorviNex.Commands.Messages.ChatMessages;

namespace TorviNex.Types
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    [SuppressMessage("ReSharper", "StringLiteralTypo")]
    [SuppressMessage("ReSharper", "CommentTypo")]
    [SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
    public static class AdvancedButtons
    {
        /// <summary>
        /// Link target for the documentation button in Help, which sends it with ActionType.URL so
        /// the button opens it rather than sending a callback.
        /// </summary>
        private const string URL_MT_DOCS = "https://docs.example/";

        // For callbackQuery
        private const string LOG_IN = "LogIn";
        /// <summary>
        /// LOG_IN and LOG_OUT are the callback payloads of the LogIn and LogOut layouts.
        /// </summary>
        private const string LOG_OUT = "LogOut";
        /// <summary>
        /// TRUE and FALSE are shared by YesNo and OnOff, so the handler gets the same
        /// "true"/"false" string whichever pair was shown.
        /// </summary>
        private const string TRUE = "true";
        private const string FALSE = "false";

        /// <summary>
        /// Returns null rather than an empty grid, the same value ListButtons and
        /// ListButtonsCheckBox return when they have nothing to show.
        /// </summary>
        public static List<List<Button>> None => null;

        /// <summary>
        /// Every layout property below uses an expression body with new(), so each read allocates a
        /// fresh grid; a caller can change the rows it received without affecting later reads.
        /// </summary>
        public static List<List<Button>> Help => new()
        {
            new List<Button> { new(TextButtonMTDocs, URL_MT_DOCS, Button.ActionType.URL) },
            new List<Button> { new(TextButtonMTOficialChat, DataButtonURLMTChat, Button.ActionType.URL) }
        };
        /// <summary>
        /// Cancel and StopNotification both send CommandType.REMOVE with the explicit BUTTON
        /// action; only the label differs.
        /// </summary>
        public static List<List<Button>> Cancel => new()
        {
            new List<Button> { new("❌", CommandType.REMOVE, Button.ActionType.BUTTON) } 
        };

        public static List<List<Button>> StopNotification => new()
        {
            new List<Button> { new(TextButtonStopNotification, CommandType.REMOVE, Button.ActionType.BUTTON) }
        };

        /// <summary>
        /// Uses the two-argument Button constructor, with no explicit action type, as most of the
        /// layouts below do.
        /// </summary>
        public static List<List<Button>> LogIn => new()
        {
            new List<Button> { new(TextButtonLogIn, LOG_IN) }
        };
        public static List<List<Button>> LogOut => new()
        {
            new List<Button> { new(TextButtonLogOut, LOG_OUT) }
        };

        public static List<List<Button>> YesNo => new()
        {
            new List<Button> { new(TextButtonYes, TRUE), new(TextButtonNo, FALSE) }
        };

        public static List<List<Button>> OnOff => new()
        {
            new List<Button> { new(TextButtonOn, TRUE), new(TextButtonOff, FALSE) }
        };


        /// <summary>
        /// Splits the auto-stop time frames into two rows: five hour-based buttons, then four
        /// day-based ones.
        /// </summary>
        public static List<List<Button>> TimeFrameAutoStop => new()
        {
            new List<Button>
            {
                new(TextButtonH1, AutoStopsTimeFrame.H1),
                new(TextButtonH2, AutoStopsTimeFrame.H2),
                new(TextButtonH3, AutoStopsTimeFrame.H3),
                new(TextButtonH6, AutoStopsTimeFrame.H6),
                new(TextButtonH12, AutoStopsTimeFrame.H12)
            },

            new List<Button>
            {
                new(TextButtonD1, AutoStopsTimeFrame.D1),
                new(TextButtonD3, AutoStopsTimeFrame.D3),
                new(TextButtonD7, AutoStopsTimeFrame.D7),
                new(TextButtonD30, AutoStopsTimeFrame.D30)
            }
        };

        /// <summary>
        /// A 3×3 grid built through TimeDelayButton, so each callback carries the delay's numeric
        /// enum value as text, not its name.
        /// </summary>
        public static List<List<Button>> TimeNotificationDelay => new()
        {
            new List<Button>
            {
                TimeDelayButton(TimeDelayType.NEVER),
                TimeDelayButton(TimeDelayType.S_30),
                TimeDelayButton(TimeDelayType.S_60)
            },
            new List<Button>
            {
                TimeDelayButton(TimeDelayType.M_5),
                TimeDelayButton(TimeDelayType.M_15),
                TimeDelayButton(TimeDelayType.M_30)
            },
            new List<Button>
            {
                TimeDelayButton(TimeDelayType.H_1),
                TimeDelayButton(TimeDelayType.H_2),
                TimeDelayButton(TimeDelayType.H_24)
            }
        };

        /// <summary>
        /// Built through LanguageButton, so the callback is the enum member name, unlike the
        /// numeric payload of the delay buttons.
        /// </summary>
        public static List<List<Button>> Language => new()
        {
            new List<Button>
            {
                LanguageButton(LanguageType.EN),
                LanguageButton(LanguageType.RU)
            }
        };

        /// <summary>
        /// The payloads here and in the next few layouts are action enums nested in command
        /// classes, so the handling command receives its own enum value back.
        /// </summary>
        public static List<List<Button>> Leverage => new()
        {
            new List<Button> { new(TextButtonSetMax, ModifyLeverageRequestData.ActionType.MODIFY_TO_MAX), new(TextButtonValue, ModifyLeverageRequestData.ActionType.MODIFY_TO_NEW) }
        };

        public static List<List<Button>> Margin => new()
        {
            new List<Button> { new(TextButtonCross, MarginType.CROSS), new(TextButtonIsolated, MarginType.ISOLATED) }
        };

        public static List<List<Button>> OrdersAction => new()
        {
            new List<Button>
                { new(TextButtonInfo, CommandGetOrdersInfo.ActionType.ORDERS_INFO), new(TextButtonCancel, CommandGetOrdersInfo.ActionType.ORDERS_CANCEL) }
        };

        public static List<List<Button>> TPSLAction => new()
        {
            new List<Button> { new(TextButtonCancel, CommandTPSLAction.ActionType.CANCEL), new(TextButtonPanic, CommandTPSLAction.ActionType.PANIC) }
        };

        /// <summary>
        /// Four date-range choices in a single row.
        /// </summary>
        public static List<List<Button>> DateRange => new()
        {
            new List<Button>
            {
                new(TextButtonToday, DateTimeRange.TODAY),
                new(TextButtonLastThreeDays, DateTimeRange.LAST_3_DAYS),
                new(TextButtonThisMonth, DateTimeRange.THIS_MONTH),
                new(TextButtonLastMonth, DateTimeRange.LAST_MONTH)
            }
        };

        /// <summary>
        /// One row offering the three supported exchanges.
        /// </summary>
        public static List<List<Button>> Exchange => new()
        {
            new List<Button>
            {
                new(TextButtonBinance, ExchangeType.BINANCE),
                new(TextButtonOKX, ExchangeType.OKX),
                new(TextButtonBybit, ExchangeType.BYBIT)
            }
        };

        public static List<List<Button>> AlgorithmActions => new()
        {
            new List<Button>
            {
                // Plain string payloads with the explicit BUTTON action type, rather than enum
                // values.
                new(TextButtonRun, "START_ALGORITHM", Button.ActionType.BUTTON),
                new(TextButtonStop, "STOP_ALGORITHM", Button.ActionType.BUTTON),
                new(TextButtonRemove, "DELETE_ALGORITHM", Button.ActionType.BUTTON)
            }
        };

        /// <summary>
        /// Order offers four order types. OrderTP keeps only market and limit. OrderSL adds
        /// stop-limit but not stop-market.
        /// </summary>
        public static List<List<Button>> Order => new()
        {
            new List<Button>
            {
                new(TextButtonMarketOrder, OrderType.MARKET),
                new(TextButtonLimit, OrderType.LIMIT),
                new(TextButtonStopMarket, OrderType.STOP_MARKET),
                new(TextButtonStopLimit, OrderType.STOP_LIMIT)
            }
        };

        public static List<List<Button>> OrderTP => new()
        {
            new List<Button>
            {
                new(TextButtonMarketOrder, OrderType.MARKET),
                new(TextButtonLimit, OrderType.LIMIT)
            }
        };

        public static List<List<Button>> OrderSL => new()
        {
            new List<Button>
            {
                new(TextButtonMarketOrder, OrderType.MARKET),
                new(TextButtonLimit, OrderType.LIMIT),
                new(TextButtonStopLimit, OrderType.STOP_LIMIT)
            }
        };

        public static List<List<Button>> Side => new()
        {
            new List<Button> { new(TextButtonSell, OrderSideType.SELL), new(TextButtonBuy, OrderSideType.BUY) }
        };

        /// <summary>
        /// Each order detail gets its own row, four rows in all.
        /// </summary>
        public static List<List<Button>> OrderDetails => new()
        {
            new List<Button>
            {
                new(TextButtonProfile, CommandAddOrder.DetailsType.PROFILES),
            },
            new List<Button>
            {
                new(TextButtonOrder, CommandAddOrder.DetailsType.ORDER),
            },
            new List<Button>
            {
                new(TextButtonTakeProfit, CommandAddOrder.DetailsType.TP)
            },
            new List<Button>
            {
                new(TextButtonStopLoss, CommandAddOrder.DetailsType.SL)
            }
        };

        public static List<List<Button>> AddProfile => new()
        {
            new List<Button>
            {
                new(TexAddProfile, CommandType.ADD_PROFILE)
            }
        };

        /// <summary>
        /// Callback data is produced with nameof, so each button sends the name of the
        /// AlgorithmShotParameters field it edits; renaming a field changes the string the button
        /// sends.
        /// </summary>
        public static List<List<Button>> ShotQuickParameters => new()
        {
            new List<Button>
            {
                new(TextButtonShotDistance, nameof(AlgorithmShotParameters.distance)),
                new(TextButtonShotBuffer, nameof(AlgorithmShotParameters.buffer))
            },

            new List<Button>
            {
                new(TextButtonShotFollowPriceDelay, nameof(AlgorithmShotParameters.followPriceDelay)),
                new(TextButtonShotTradeSource, nameof(AlgorithmShotParameters.useTickerSource))
            }
        };

        public static List<List<Button>> AverageQuickParameters => new()
        {
            new List<Button>
            {
                new(TextButtonAverageLongPeriod, nameof(AlgorithmAverageParameters.longPeriod)),
                new(TextButtonAverageShortPeriod, nameof(AlgorithmAverageParameters.shortPeriod))
            },

            new List<Button>
            {
                new(TextButtonAveragePriceDistance, nameof(AlgorithmAverageParameters.priceDistance)),
                new(TextButtonAverageTriggerDistance, nameof(AlgorithmAverageParameters.triggerDistance))
            }
        };

        /// <summary>
        /// One parameter per row, four rows, with field names as payloads as in the layouts above.
        /// </summary>
        public static List<List<Button>> DepthShotQuickParameters => new()
        {
            new List<Button>
            {
                new(TextButtonQuoteAssetsVolumeLevel, nameof(AlgorithmDepthShotParameters.quoteAssetVolumeLevel))
            },

            new List<Button>
            {
                new(TextButtonMinDistance, nameof(AlgorithmDepthShotParameters.minDistance))
            },

            new List<Button>
            {
                new(TextButtonMaxDistance, nameof(AlgorithmDepthShotParameters.maxDistance))
            },
            
            new List<Button>
            {
                new(TextButtonVolumeBuffer, nameof(AlgorithmDepthShotParameters.volumeBuffer))
            }
        };

        /// <summary>
        /// Uses a string literal instead of nameof, so it does not follow any field rename.
        /// </summary>
        public static List<List<Button>> SignalQuickParameters => new()
        {
            new List<Button>
            {
                new(TextButtonChannelList, "channelList")
            }
        };

        public static List<List<Button>> MarketWatcherQuickParameters => new()
        {
        new List<Button>
            {
                new(TextButtonAvgTimeFrame, nameof(AlgorithmMarketWatcherParameters.avgTimeframe))
            },
        new List<Button>
            {
                new(TextButtonBidDelta, nameof(AlgorithmMarketWatcherParameters.bidDelta))
            },
        new List<Button>
            {
                new(TextButtonAskDelta, nameof(AlgorithmMarketWatcherParameters.askDelta))
            },
        new List<Button>
            {
                new(TextButtonSignalFrequency, nameof(AlgorithmMarketWatcherParameters.signalFrequency))
            }
        };

        /// <summary>
        /// Source choice for the shot algorithm, one row with ticker and trade.
        /// </summary>
        public static List<List<Button>> SourceTypeParameters => new()
        {
            new List<Button>
            {
                new(TextButtonTickerSource, AlgorithmShotParameters.SourceType.TICK),
                new(TextButtonTradeSource, AlgorithmShotParameters.SourceType.TRADE)
            }
        };

        /// <summary>
        /// One row per time frame, in input order. Each button's label is the time frame's
        /// Translate() text and its payload is the time frame itself. An empty list gives an empty
        /// grid.
        /// </summary>
        public static List<List<Button>> TimeFrameList(List<TimeFrame> buttons)
        {
            var timeframeButtons = new List<List<Button>>();
            foreach (var item in buttons)
            {
                timeframeButtons.Add(new List<Button>
                {
                    new(item.Translate(), item)
                });
            }

            return timeframeButtons;
        }

        /// <summary>
        /// Same shape as TimeFrameList: one row per parameter group, labelled by Translate().
        /// </summary>
        public static List<List<Button>> AlgorithmMenuParameters(List<GroupParametersType> parameters)
        {
            var buttons = new List<List<Button>>();
            foreach (var item in parameters)
            {
                buttons.Add(new List<Button> { new(item.Translate(), item) });
            }

            return buttons;
        }

        /// <summary>
        /// For MARKET_AND_ASSETS, group algorithms get the assets layout (quote assets, white and
        /// black lists) and others the single-symbol layout. ORDER depends on the exchange.
        /// ALGORITHM_PARAMETERS picks a quick-parameter layout by algorithm group type. Any
        /// unmatched group or group type yields an empty grid rather than null.
        /// </summary>
        public static List<List<Button>> AlgorithmParameters(GroupParametersType groupParameterType, AlgorithmItemData algorithmItemData)
        {
            return groupParameterType switch
            {
                GroupParametersType.MARKET_AND_ASSETS =>
                    algorithmItemData.IsGroupAlgorithm ? AlgorithmMarketAndAssetsParameters : AlgorithmMarketAndSymbolParameters,
                GroupParametersType.ORDER => AlgorithmOrderParameters(algorithmItemData.exchangeType),
                GroupParametersType.TAKE_PROFIT => AlgorithmTakeProfitParameters,
                GroupParametersType.STOP_LOSS => AlgorithmStopLossParameters,
                GroupParametersType.ALGORITHM_PARAMETERS =>
                    algorithmItemData.algorithmData.groupType switch
                    {
                        AlgorithmGroupType.SHOT => ShotQuickParameters,
                        AlgorithmGroupType.AVERAGES => AverageQuickParameters,
                        AlgorithmGroupType.DEPTH_SHOT => DepthShotQuickParameters,
                        AlgorithmGroupType.SIGNALS => SignalQuickParameters,
                        AlgorithmGroupType.MARKET_WATCHER => MarketWatcherQuickParameters,
                        _ => new List<List<Button>>()
                    },
                _ => new List<List<Button>>()
            };
        }

        /// <summary>
        /// Two rows, market type and symbol, used for algorithms that are not group algorithms.
        /// </summary>
        public static List<List<Button>> AlgorithmMarketAndSymbolParameters => new()
        {
            new List<Button>
            {
                new(TextButtonMarketType, nameof(AlgorithmMarketAndSymbol.marketType)),
            },
            new List<Button>
            {
                new(TextButtonSymbol, nameof(AlgorithmMarketAndSymbol.symbol))
            }
        };

        /// <summary>
        /// Four single-button rows for group algorithms: market type, quote assets, white list and
        /// black list.
        /// </summary>
        public static List<List<Button>> AlgorithmMarketAndAssetsParameters => new()
        {
            new List<Button>
            {
                new(TextButtonMarketType, nameof(AlgorithmMarketAndAssets.marketType))
            },

            new List<Button>
            {
                new(TextButtonQuoteAssets, nameof(AlgorithmMarketAndAssets.quoteAssets))
            },
            new List<Button>
            {
                new(TextButtonWhiteList, nameof(AlgorithmMarketAndAssets.whiteList))
            },
            new List<Button>
            {
                new(TextButtonBlackList, nameof(AlgorithmMarketAndAssets.blackList))
            }
        };


        /// <summary>
        /// Rows come out in a fixed order: side, emulation mode, optional iceberg, order size,
        /// minimum order size. That gives five rows for BINANCE and four for any other exchange.
        /// </summary>
        public static List<List<Button>> AlgorithmOrderParameters(ExchangeType exchangeType)
        {
            List<List<Button>> buttons = new();

            // sides
            buttons.Add(new List<Button>
                {
                    new(TextButtonSide, nameof(AlgorithmOrder.side))
                }
            );

            // emulation mode
            buttons.Add(new List<Button>
                {
                    new(TextButtonEmulationMode, nameof(AlgorithmOrder.isEmulated))
                }
            );

            // The iceberg row is only added for BINANCE; for every other exchange the grid skips
            // straight to order size.
            if (exchangeType == ExchangeType.BINANCE)
            {
                // Iceberg order type. Only BINANCE support this type
                buttons.Add(new List<Button>
                    {
                        new(TextButtonIcebergOrder, nameof(AlgorithmOrder.orderIsIceberg))
                    }
                );
            }


            // order size
            buttons.Add(new List<Button>
                {
                    new(TextButtonOrderSize, nameof(AlgorithmOrder.orderSizeUSDT))
                }
            );

            // order size min value
            buttons.Add(new List<Button>
                {
                    new(TextButtonOrderSizeMinValue, nameof(AlgorithmOrder.orderSizeMinUSDT))
                }
            );

            return buttons;
        }

        public static List<List<Button>> AlgorithmTakeProfitParameters => new()
        {
            // take profit is on
            new List<Button>
            {
                new(TextButtonTpIsOn, nameof(AlgorithmTakeProfit.takeProfitIsOn))
            },
            // take profit percentage
            new List<Button>
            {
                new(TextTpPercentage, nameof(AlgorithmTakeProfit.takeProfitPercentage))
            }
        };

        /// <summary>
        /// Two rows, each pairing an on/off toggle with its value field: plain stop loss first,
        /// trailing stop second.
        /// </summary>
        public static List<List<Button>> AlgorithmStopLossParameters => new()
        {
            // stop loss is on
            new List<Button>
            {
                new(TextButtonSlIsOn, nameof(AlgorithmStopLoss.stopLossIsOn)),
                new(TextButtonSlPercentage, nameof(AlgorithmStopLoss.stopLossPercentage))
            },

            // trailing stop is on
            new List<Button>
            {
                new(TextButtonTsIsOn, nameof(AlgorithmStopLoss.stopLossTrailingIsOn)),
                new(TextButtonTsPercentage, nameof(AlgorithmStopLoss.stopLossTrailingSpread))
            }
        };

        /// <summary>
        /// Root menu of six rows, two buttons per row except the last, which holds only the core
        /// menu.
        /// </summary>
        public static List<List<Button>> MainMenu => new()
        {
            new List<Button>
            {
                new(TextButtonProfile, CommandType.MENU_PROFILE),
                new(TextButtonOrder, CommandType.MENU_ORDER)
            },
            new List<Button>
            {
                new(TextButtonManagement, CommandType.MENU_MANAGEMENT),
                new(TextButtonPanicSell, CommandType.PANIC_SELL)
            },
            new List<Button>
            {
                new(TextButtonAlgorithm, CommandType.MENU_ALGORITHM),
                new(TextButtonBalance, CommandType.MENU_BALANCE)
            },
            new List<Button>
            {
                new(TextButtonReport, CommandType.GET_REPORTS),
                new(TextButtonPositions, CommandType.GET_POSITIONS)
            },
            new List<Button>
            {
                new(TextButtonAutoStops, CommandType.MENU_AUTO_STOPS),
                new(TextButtonTelegramSettings, CommandType.MENU_TG_SETTINGS)
            },
            new List<Button>
            {
                new(TextButtonCore, CommandType.MENU_CORE)
            }
        };

        /// <summary>
        /// Restart variants one per row, then shutdown and status sharing the last row.
        /// </summary>
        public static List<List<Button>> CoreMenu => new()
        {
            new List<Button>
            {
                new(TextButtonRestart, CommandType.CORE_RESTART)
            },
            new List<Button>
            {
                new(TextButtonRestartNoUpdate, CommandType.CORE_RESTART_NO_UPDATE)
            },
            new List<Button>
            {
                new(TextButtonRestartClearArchiveData, CommandType.CORE_RESTART_CLEAR_ARCHIVE_DATA)
            },
            new List<Button>
            {
                new(TextButtonRestartClearDat, CommandType.CORE_RESTART_CLEAR_ORDERS_CACHE)
            },
            new List<Button>
            {
                new(TextButtonShutDown, CommandType.CORE_SHUTDOWN),
                new(TextButtonStatus, CommandType.CORE_STATUS)
            }
        };

        public static List<List<Button>> OrderMenu => new()
        {
            new List<Button>
            {
                new(TextButtonAdd, CommandType.ADD_ORDER),
                new(TextButtonCancel, CommandType.CANCEL_ORDER)
            },

            new List<Button>
            {
                new(TextbuttonOrderList, CommandType.GET_ORDERS_LIST),
                new(TextbuttonTPSLList, CommandType.GET_TPSL_LIST)
            }
        };

        public static List<List<Button>> BalanceMenu => new()
        {
            new List<Button>
            {
                new(TextButtonBalanceInfo, CommandType.GET_BALANCE)
            },

            new List<Button>
            {
                new(TextButtonBalanceTransfer, CommandType.TRANSFER_BALANCE)
            }
        };

        public static List<List<Button>> AutostopsMenu => new()
        {
            new List<Button>
            {
                new(TextButtonAutostopsAddOnBalance, CommandType.ADD_AUTOSTOP_ON_BALANCE),
                new(TextButtonAutostopsAddOnReport, CommandType.ADD_AUTOSTOP_ON_REPORT)
            },

            new List<Button>
            {
                new(TextButtonAutostopsAddOnBalanceEdit, CommandType.ADD_AUTOSTOP_ON_BALANCE_EDIT),
                new(TextButtonAutostopsAddOnReportEdit, CommandType.ADD_AUTOSTOP_ON_REPORT_EDIT)
            },

            new List<Button>
            {
                new(TextButtonAutostopsStart, CommandType.START_AUTOSTOP),
                new(TextButtonAutostopsStop, CommandType.STOP_AUTOSTOP)
            },

            new List<Button>
            {
                new(TextButtonAutostopsRemove, CommandType.REMOVE_AUTOSTOP)
            }
        };

        /// <summary>
        /// The last row's Back button sends MENU_ALGORITHM, returning to the algorithm menu rather
        /// than to the root, which Menu opens.
        /// </summary>
        public static List<List<Button>> SignalMenu => new()
        {
            new List<Button>
            {
                new(TextButtonChannels, CommandType.SIGNAL_CHANNELS)
            },

            new List<Button>
            {
                new(TextButtonChannelsSettings, CommandType.SIGNAL_CHANNELS_SETTINGS)
            },

            // Back and Menu in one string
            new List<Button>
            {
                new(TextButtonBack, CommandType.MENU_ALGORITHM),
                new(TextButtonMenu, CommandType.MENU)
            }
        };

        public static List<List<Button>> ProfileMenu => new()
        {
            new List<Button>
            {
                new(TextButtonSelected, CommandType.CHANGE_DEFAULT_PROFILES),
                new(TextButtonEdit, CommandType.EDIT_PROFILE)
            },

            new List<Button>
            {
                new(TextButtonAdd, CommandType.ADD_PROFILE),
                new(TextButtonRemove, CommandType.REMOVE_PROFILE)
            },
            new List<Button>
            {
                new(TextButtonAddTelegramProfile, CommandType.AUTH_TELEGRAM)
            }
        };

        public static List<List<Button>> PositionMenu => new()
        {
            new List<Button>
            {
                new(TextButtonClose, CommandType.CLOSE_POSITIONS)
            }
        };

        /// <summary>
        /// Algorithm menu with three rows; Signals here opens SignalMenu via MENU_SIGNAL.
        /// </summary>
        public static List<List<Button>> AlgorithmMenu => new()
        {
            new List<Button>
            {
                new(TextButtonAlgorithmManagement, CommandType.ALGORITHM_MANAGEMENT),
                new(TextButtonSignals, CommandType.MENU_SIGNAL)
            },
            new List<Button>
            {
                new(TextButtonStopAll, CommandType.STOP_ALL_ALGORITHM),
                new(TextButtonStartAll, CommandType.START_ALL_ALGORITHM)
            },
            new List<Button>
            {
                new(TextButtonEditAlgorithm, CommandType.EDIT_ALGORITHMS_PARAMETERS)
            }
        };

        public static List<List<Button>> TelegramSettingsMenu => new()
        {
            new List<Button>
            {
                new(TextButtonTelegramEnabled, CommandType.CHANGE_TELEGRAM_ENABLED)
            },
            new List<Button>
            {
                new(TextButtonChangeNotifications, CommandType.CHANGE_NOTIFICATION)
            },
            new List<Button>
            {
                new(TextButtonTelegramLayoutText, CommandType.SETTINGS)
            }
        };

        public static List<List<Button>> ManagementMenu => new()
        {
            new List<Button>
            {
                new(TextButtonModifyLeverage, CommandType.MODIFY_LEVERAGE)
            },
            new List<Button>
            {
                new(TextButtonModifyMargin, CommandType.MODIFY_MARGIN)
            },
            new List<Button>
            {
                new(TextButtonTradePair, CommandType.TRADE_PAIRS)
            }
        };

        /// <summary>
        /// Wraps key/value pairs into rows of at most column buttons, with the key as label and the
        /// value as payload. column must be positive, because zero makes k % column throw
        /// DivideByZeroException.
        /// </summary>
        public static List<List<Button>> ListButtons(Dictionary<string, string> values, int column)
        {
            // Null or empty input returns null, not an empty grid.
            if (values == null || !values.Any())
            {
                return null;
            }

            var buttons = new List<List<Button>>();
            var list = new List<Button>();
            var k = 0;
            foreach (var item in values)
            {
                // Entries with a null or empty key are skipped and do not advance k, so they leave
                // no gap in the rows.
                if (!string.IsNullOrEmpty(item.Key))
                {
                    // The row is pushed before the next button is added, whenever k is a multiple
                    // of column. Since k starts at 0, the first kept entry pushes the still-empty
                    // starting list. Tracing column = 2 with A, B, C: k=0 pushes [], then adds A;
                    // k=1 adds B; k=2 pushes [A,B], then adds C; the final push adds [C], giving
                    // [], [A,B], [C].
                    if (k % column == 0)
                    {
                        buttons.Add(list);
                        list = new List<Button>();
                    }

                    var button = new Button(item.Key, item.Value);
                    list.Add(button);
                    k++;
                }
            }

            // Pushes the last, partly filled row, which the loop itself never adds.
            buttons.Add(list);

            return buttons;
        }

        /// <summary>
        /// Uses each string as both label and payload. A null input yields null through the other
        /// overload. ToDictionary throws on duplicate strings and on a null string.
        /// </summary>
        public static List<List<Button>> ListButtons(IEnumerable<string> values, int column)
        {
            return ListButtons(values?.ToDictionary(x => x), column);
        }

        /// <summary>
        /// Same wrapping as ListButtons, but each label is prefixed with a checked or unchecked
        /// mark depending on whether the entry's value appears in selectedValues.
        /// </summary>
        public static List<List<Button>> ListButtonsCheckBox(Dictionary<string, string> values, IEnumerable<string> selectedValues, int column)
        {
            if (values == null || !values.Any())
            {
                return null;
            }

            // A null selection is treated as empty, so every button shows the unchecked mark.
            selectedValues ??= new List<string>();

            var buttons = new List<List<Button>>();
            var list = new List<Button>();
            var k = 0;
            foreach (var item in values)
            {
                // This filter tests the Value, not the Key as ListButtons does, so an entry with a
                // label but an empty payload is dropped.
                if (!string.IsNullOrEmpty(item.Value))
                {
                    if (k % column == 0)
                    {
                        buttons.Add(list);
                        list = new List<Button>();
                    }

                    // Selection is matched against the payload (Value) while the label shows the
                    // Key. For example, key "BTC" with value "btc" is checked only if "btc" is
                    // among selectedValues.
                    var button = new Button(IsSelected(item.Value, selectedValues) + " " + item.Key, item.Value);
                    list.Add(button);
                    k++;
                }
            }

            buttons.Add(list);

            return buttons;
        }

        /// <summary>
        /// Same key-equals-value conversion as the string ListButtons overload, with the same
        /// exceptions on duplicate or null strings.
        /// </summary>
        public static List<List<Button>> ListButtonsCheckBox(IEnumerable<string> values, IEnumerable<string> selectedValues, int column)
        {
            return ListButtonsCheckBox(values?.ToDictionary(x => x), selectedValues, column);
        }

        /// <summary>
        /// Returns one row per requested market that the exchange supports, keeping the order of
        /// the markets argument and dropping the rest. If none match, the grid is empty rather than
        /// null.
        /// </summary>
        public static List<List<Button>> Markets(ExchangeType exchangeType, params MarketType[] markets)
        {
            var buttons = new List<List<Button>>();
            // Market support comes from the exchange object that ExchangeManager.GetExchange
            // returns for this exchange type.
            var exchangeMarkets = GetExchange(exchangeType).Markets;
            foreach (var market in  markets)
            {
                // Label text comes from market.Translate(exchangeType), so the same market can
                // read differently per exchange.
                if (exchangeMarkets.Contains(market))
                {
                    buttons.Add(new List<Button>
                    {
                        new(market.Translate(exchangeType), market)
                    });
                }
            }

            return buttons;
        }

        /// <summary>
        /// The payload is the enum's integer value as a string.
        /// </summary>
        private static Button TimeDelayButton(TimeDelayType delay)
        {
            // An enum member whose numeric value is 0 gets the TextNever label; every other member
            // uses its Description().
            return new Button((int) delay == 0 ? TextNever : delay.Description(), ((int) delay).ToString());
        }

        /// <summary>
        /// Label from the enum's Description(), payload from its member name via ToString().
        /// </summary>
        private static Button LanguageButton(LanguageType language)
        {
            return new Button(language.Description(), language.ToString());
        }

        /// <summary>
        /// Returns the check mark when item is among the selected values and the empty-box mark
        /// otherwise; both are used as label prefixes.
        /// </summary>
        private static string IsSelected(string item, IEnumerable<string> selecredValues)
        {
            // Comparison is ordinal and case-sensitive string equality; null entries in the
            // selection are ignored, and a null selection counts as no selection.
            if (selecredValues != null && selecredValues.Any(x => x != null && x == item))
            {
                return "✅";
            }

            return "☑️";
        }
    }
}
