/*
 * Base class for the bot's managers. It keeps the BotController and exposes the other managers,
 * plus a few shared CommandsManager and FileConfigManager values, as protected properties. Each
 * property reads through the controller when used, so a manager sees whatever instance the
 * controller holds at that moment. Setting LastMessageId, LastCallBackID, CurrentCommand or
 * Language changes state shared by every manager.
 */
using TorviNex.Messangers;
using TorviNex.Types;
using TorviNex.Types.Enums;
using System.Collections.Concurrent;

namespace TorviNex.Commands.Managers;

public abstract class Manager
{
    protected BotController _botController;
    protected FileConfigManager FileConfig { get => _botController.fileConfigManager; }
    protected CommandsManager CommandsManager { get => _botController.commandsManager; }
    protected CommandParserManager CommandParserManager { get => _botController.commandParserManager; }
    protected ProfileManager ProfileManager { get => _botController.profilesManager; }
    protected IMessangerHandler MessangerHandler { get => _botController.messangerHandler; }
    protected RequestsManager RequestsManager { get => _botController.requestsManager; }
    protected TelegramClient TelegramClient { get => _botController.telegramClient; }
    protected MessageBooksManager MessageBooksManager { get => _botController.messageBooksManager; }

    protected SelectedProfiles ProfileDefaultManager { get => FileConfig.ProfileDefaultManager; }
    protected int LastMessageId { get => CommandsManager.LastMessageId; set => CommandsManager.LastMessageId = value; }
    protected string LastCallBackID { get => CommandsManager.lastCallBackID; set => CommandsManager.lastCallBackID = value; }
    protected Command CurrentCommand { get => CommandsManager.CurrentCommand; set => CommandsManager.CurrentCommand = value; }
    /// <summary>
    /// Setting Language goes through FileConfigManager.Language, which writes bot.conf when the
    /// value changes.
    /// </summary>
    protected LanguageType Language { get => FileConfig.Language; set => FileConfig.Language = value; }
    protected ConcurrentDictionary<int, Command> Commands { get => CommandsManager.Commands; }

    protected Manager(BotController botController)
    {
        _botController = botController;
    }
}
