/*
 * Starts the Telegram bot by constructing a BotController with a table that maps each CommandType
 * to a factory building its Command from a given controller. Several keys share one command class
 * and differ only by an argument: an action type, a core service command, an autostop type with a
 * flag, or a fixed futures market. Every menu key builds CommandMenu with a function that chooses
 * the ChatMessages text to show.
 */
using TorviNex.Commands;
using TorviNex.Commands.Messages;
using TorviNex.Types.Enums;
using LandeRo.Network;
using static LandeRo.Network.AlgorithmData;
using LandeRo.Types;

namespace TorviNex.Messangers;

/// <summary>
/// Only its constructor is shown, and it has no fields, so the BotController it creates is not
/// stored on the instance.
/// </summary>
public sealed class TrelegramBot
{
    /// <summary>
    /// Takes the working directory and forwards it to BotController together with
    /// MessangerType.TELEGRAM. The table holds factories that take a controller rather than
    /// finished commands, so each Command is built against the controller that receives the table.
    /// The signal subscription, channels and settings factories check
    /// BotClient.telegamClientIsEnable when they run. When the flag is off, they fall back to a
    /// CommandMenu that shows MessageMenuSignalDisable.
    /// </summary>
    public TrelegramBot(string directory)
    {
        // Some keys are aliases: TPSL_EDIT and EDIT_TPSL both build CommandTPSLAction, and
        // START_MESSAGE and MENU_MAIN both show MessageMenuMain. ALGORITHM_SQUARE and
        // ALGORITHM_SQUARE_REMOVE differ only in START_ALL versus STOP_ALL. The four AUTOSTOPS_ADD
        // keys pair ON_BALANCE or ON_REPORT with a boolean that is true for the MARGIN variants,
        // so AUTOSTOPS_ADD_MARGIN_REPORT gives ON_REPORT and true. MENU_SIGNAL_CHANNELS always
        // builds CommandMenu and checks the Telegram flag inside its text function instead. The
        // menu functions ignore their parameter i.
        new BotController(new Dictionary<CommandType, Func<BotController, Command>>
        {
            { CommandType.PROFILE_ADD, manager => new CommandAddProfile(manager) },
            { CommandType.EDIT_TRADE_PAIR, manager => new CommandTradePairManagement(manager) },
            { CommandType.ORDER, manager => new CommandAddOrder(manager) },
            { CommandType.ALGORITHM_SQUARE, manager => new CommandStartStopAllAlgorithm(manager, ActionType.START_ALL) },
            { CommandType.ALGORITHM_SQUARE_REMOVE, manager => new CommandStartStopAllAlgorithm(manager, ActionType.STOP_ALL) },
            { CommandType.PROFILE_REMOVE, manager => new CommandRemoveProfile(manager) },
            { CommandType.PANIC_SELLING, manager => new CommandPanicSell(manager) },
            { CommandType.SET_MARGIN, manager => new CommandModifyMargin(manager) },
            { CommandType.SET_LEVERAGE, manager => new CommandModifyLeverage(manager) },
            { CommandType.EDIT_PROFILE, manager => new CommandEditProfile(manager) },
            { CommandType.EDIT_SETTINGS, manager => new CommandChangeSettings(manager) },
            { CommandType.CHANGE_DEFAULT_PROFILE, manager => new CommandChangeDefaultProfiles(manager) },
            { CommandType.GET_STATUS_SERVICE, manager => new CommandCoreStatus(manager) },
            { CommandType.STOP_CORE, manager => new CommandCoreAction(manager, CoreServiceCommand.SHUTDOWN) },
            {CommandType.START_CORE,manager => new CommandCoreAction(manager, CoreServiceCommand.START)},
            {CommandType.RESTART_CORE,manager => new CommandCoreAction(manager, CoreServiceCommand.RESTART)},
            {CommandType.RELOAD_SEETINGS_CORE,manager => new CommandCoreAction(manager, CoreServiceCommand.RESTART_WITH_CLEAR_ORDERS_CACHE)},
            {CommandType.CORE_RESTART_CLEAR_ARCHIVE_DATA,manager => new CommandCoreAction(manager, CoreServiceCommand.RESTART_WITH_CLEAR_ARCHIVE_DATA)},
            {CommandType.UPDATE_CORE,manager => new CommandCoreAction(manager, CoreServiceCommand.RESTART_WITH_UPDATE)},
            {CommandType.CANCEL_ORDER,manager => new CommandCancelOrder(manager)},
            {CommandType.NOTIFICATION,manager => new CommandNotification(manager)},
            {CommandType.AUTHORIZE_TELEGRAM,manager => new CommandTelegramEnabled(manager)},
            {CommandType.ALGORITHMS_MANAGEMENT,manager => new CommandAlgorithmManagement(manager)},
            {CommandType.REPORTS,manager => new CommandReports(manager)},
            {CommandType.ORDERS_INFO, manager => new CommandGetOrdersInfo(manager)},
            {CommandType.BALANCE_INFO, manager => new CommandGetBalanceInfo(manager, MarketType.FUTURES)},
            {CommandType.WALLET_TRANSFER, manager => new CommandTransferBalance(manager)},
            {CommandType.POSITIONS, manager => new CommandPositions(manager)},
            {CommandType.TPSL_EDIT, _ => new CommandTPSLAction(_)},
            {CommandType.TPSL_EDIT_START, _ => new CommandAutoStopAction(_, CommandAutoStopAction.ActionType.START)},
            {CommandType.TPSL_EDIT_STOP, _ => new CommandAutoStopAction(_, CommandAutoStopAction.ActionType.STOP)},
            {CommandType.TPSL_EDIT_DELETE, _ => new CommandAutoStopAction(_, CommandAutoStopAction.ActionType.REMOVE)},
            {CommandType.AUTOSTOPS_ADD_BALANCE, _ => new CommandAddAutoStop(_, CommandAutoStopAction.AutostopType.ON_BALANCE, false)},
            {CommandType.AUTOSTOPS_ADD_MARGIN_BALANCE, _ => new CommandAddAutoStop(_, CommandAutoStopAction.AutostopType.ON_BALANCE, true)},
            {CommandType.AUTOSTOPS_ADD_REPORT, _ => new CommandAddAutoStop(_,CommandAutoStopAction.AutostopType.ON_REPORT, false)},
            {CommandType.AUTOSTOPS_ADD_MARGIN_REPORT, _ => new CommandAddAutoStop(_,CommandAutoStopAction.AutostopType.ON_REPORT, true)},
            {CommandType.EDIT_TPSL, _ => new CommandTPSLAction(_)},
            {CommandType.SIGNAL_SUBSCRIPTION,manager => BotClient.telegamClientIsEnable ?  new CommandAuthTelegram(manager) : new CommandMenu(manager,i => ChatMessages.MessageMenuSignalDisable)},
            {CommandType.SIGNAL_CHANNELS,manager => BotClient.telegamClientIsEnable ? new CommandSiganlChannels(manager) : new CommandMenu(manager,i => ChatMessages.MessageMenuSignalDisable)},
            {CommandType.SIGNAL_SETTINGS,manager => BotClient.telegamClientIsEnable ? new CommandSettingsChannel(manager) : new CommandMenu(manager,i => ChatMessages.MessageMenuSignalDisable)},
            {CommandType.ALGORITHM_EDIT, _ => new CommandEditAlgorithm(_)},
            
            //Пункты меню
            {CommandType.MENU_MAIN,manager => new CommandMenu(manager, i => ChatMessages.MessageMenuMain)},
            {CommandType.MENU_BALANCE,manager => new CommandMenu(manager, i => ChatMessages.MessageMenuBalance)},
            {CommandType.START_MESSAGE,manager => new CommandMenu(manager, i => ChatMessages.MessageMenuMain)},
            {CommandType.MENU_ORDERS,manager => new CommandMenu(manager, i => ChatMessages.MessageMenuOrder)},
            {CommandType.MENU_POSITION,manager => new CommandMenu(manager, i => ChatMessages.MessageMenuPosition)},
            {CommandType.MENU_ALGORITHMS,manager => new CommandMenu(manager, i => ChatMessages.MessageMenuAlgorithm)},
            {CommandType.MENU_MARKETS,manager => new CommandMenu(manager, i => ChatMessages.MessageMenuMarket)},
            {CommandType.MENU_SETTINGS,manager => new CommandMenu(manager, i => ChatMessages.MessageMenuSettings)},
            {CommandType.MENU_TRADE_PAIR,manager => new CommandMenu(manager, i => ChatMessages.MessageMenuCore)},
            {CommandType.MENU_PROFILES,manager => new CommandMenu(manager, i => ChatMessages.MessageMenuProfile)},
            {CommandType.MENU_AUTOSTOP,manager => new CommandMenu(manager, i => ChatMessages.MessageMenuAutoStops)},
            {CommandType.MENU_SIGNAL_CHANNELS,manager => new CommandMenu(manager, i => BotClient.telegamClientIsEnable ?  ChatMessages.MessageMenuSignal : ChatMessages.MessageMenuSignalDisable)},
            {CommandType.HELP,manager => new CommandMenu(manager, i => ChatMessages.HelpMessage)}

        }, directory, MessangerType.TELEGRAM);
    }
}
