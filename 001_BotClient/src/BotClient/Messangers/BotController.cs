/*
 * Creates and holds the bot's managers and messenger handler as one shared context. Every manager
 * except MessageBooksManager receives the controller itself, so the managers can reach one another
 * through its public readonly fields, which are set only in the constructor.
 */
using TorviNex.Commands;
using TorviNex.Commands.Managers;
using TorviNex.Commands.Messages;
using TorviNex.Types;
using TorviNex.Types.Enums;
using static LandeRo.Network.AlgorithmData;
using Telegram.Bot;
using Telegram.Bot.Args;
using Telegram.Bot.Exceptions;
using Telegram.Bot.Polling;
using Message = Telegram.Bot.Types.Message;
using Update = Telegram.Bot.Types.Update;

namespace TorviNex.Messangers;

public sealed class BotController
{
    public readonly FileConfigManager fileConfigManager = null!;
    public readonly TelegramClient telegramClient = null!;
    public readonly CommandsManager commandsManager = null!;
    public readonly CommandParserManager commandParserManager;
    public readonly ProfileManager profilesManager;
    public readonly RequestsManager requestsManager;
    public readonly MessageBooksManager messageBooksManager;
    public readonly IMessangerHandler messangerHandler;
    
    
    /// <summary>
    /// Managers are built in a fixed order: the commands table goes to CommandsManager, and
    /// directory goes to the profile and file config managers.
    /// </summary>
    public BotController(Dictionary<CommandType, Func<BotController, Command>> commands, string directory,MessangerType messanger)
    {
        profilesManager = new ProfileManager(directory,this);
        fileConfigManager = new FileConfigManager(directory, messanger, this);
        // Runs only once fileConfigManager is assigned, because ChatMessages is initialised from
        // it.
        ChatMessages.Init(fileConfigManager);
        telegramClient = new TelegramClient( this);
        commandsManager = new CommandsManager(this, commands);
        commandParserManager = new CommandParserManager(this);
        requestsManager = new RequestsManager(this);
        messageBooksManager = new MessageBooksManager();
        // Both branches build a TelegramHandler, so every MessangerType value gets the Telegram
        // handler.
        switch (messanger)
        {
            case MessangerType.TELEGRAM:
                messangerHandler = new TelegramHandler(this);
                break;
            default:
                messangerHandler = new TelegramHandler(this);
                break;
        }
    }
}
