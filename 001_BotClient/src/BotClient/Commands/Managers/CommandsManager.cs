/*
 * Tracks the bot's live commands by the id of the message each one drives. LastMessageId and
 * CurrentCommand share a single id/command pair, and changing either stores the pair in Commands.
 * Each change also trims Commands to FileConfig.MaxActiveCommands by evicting the lowest ids. New
 * commands come from the factory dictionary passed in, whose GET_HELP entry supplies the fallback
 * command. Notification message ids are stacked for bulk deletion, and a background thread plus
 * process-exit handlers delete all tracked messages.
 */
using TorviNex.Commands.Messages;
using TorviNex.Messangers;
using TorviNex.Types.Enums;
using TorviNex.Utils;
using LandeRo;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;

namespace TorviNex.Commands.Managers
{
    public sealed class CommandsManager : Manager
    {
        private readonly ConcurrentDictionary<int, Command> _commands = new ConcurrentDictionary<int, Command>();
        private readonly ConcurrentStack<int> _notificationMessagesID = new ConcurrentStack<int>();
        /// <summary>
        /// Factories keyed by command type; the parser also reads them for its fallback
        /// construction.
        /// </summary>
        private readonly Dictionary<CommandType, Func<BotController, Command>> _commandsContainer;
        private KeyValuePair<int, Command> _messageIdCommand;

        public readonly Command defaultCommand;

        public ConcurrentDictionary<int, Command> Commands => _commands;

        public Dictionary<CommandType, Func<BotController, Command>> CommandsContainer => _commandsContainer;

        /// <summary>
        /// Switching to another id reuses the command already stored for it, or the help command
        /// when none is stored.
        /// </summary>
        public int LastMessageId
        {
            get => _messageIdCommand.Key;
            set
            {
                if (_messageIdCommand.Key != value)
                {
                    _ = _commands.TryGetValue(value, out Command command);
                    UpdateCommand(value, command ?? defaultCommand);
                }
            }
        }

        public Command CurrentCommand
        {
            get => _messageIdCommand.Value;
            set
            {
                if (_messageIdCommand.Value != value)
                    UpdateCommand(_messageIdCommand.Key, value);
            }
        }

        public string lastCallBackID = string.Empty;

        /// <summary>
        /// The container must hold a GET_HELP factory, or the dictionary indexer throws. The
        /// starting state is id 0 paired with the help command, and each instance starts its own
        /// cleanup thread.
        /// </summary>
        public CommandsManager(BotController manager, Dictionary<CommandType, Func<BotController, Command>> commands) : base(manager)
        {
            _commandsContainer = commands;
            defaultCommand = _commandsContainer[CommandType.GET_HELP].Invoke(_botController);
            _messageIdCommand = new KeyValuePair<int, Command>(0, defaultCommand);

            AppDomain.CurrentDomain.ProcessExit += ProcessExitHandler;
            Console.CancelKeyPress += ProcessExitHandler;

            new Thread(ClearMessages24h).Start();
        }

        /// <summary>
        /// Once a day it logs the notification ids, deletes every tracked message and then posts
        /// the help command's message again.
        /// </summary>
        private void ClearMessages24h()
        {
            while (true)
            {
                Thread.Sleep(TimeSpan.FromDays(1));
                MTLogger.Info($"Messages: {_notificationMessagesID.Join()}");
                Dispose();

                MessangerHandler.SendCommand(defaultCommand.Message());
            }
        }

        public static bool TryHandleCommand(string text, Command command, [MaybeNullWhen(false)] out Types.MessageData messageData)
        {
            messageData = null;

            if (command != null)
                messageData = command.Handle(text);

            return messageData != null;
        }

        /// <summary>
        /// Evicts the lowest message ids first: with a limit of 3 and keys 5, 7, 9 and 11, id 5
        /// goes. Each evicted command's message is deleted and the command disposed, and the
        /// minimum is recomputed after every attempt.
        /// </summary>
        public void Update()
        {
            if (_commands.Count > FileConfig.MaxActiveCommands)
            {
                int cmdKey = _commands.Keys.Min();

                while (_commands.Count > FileConfig.MaxActiveCommands)
                {
                    if (_commands.TryRemove(cmdKey, out Command command))
                    {
                        MessangerHandler?.RemoveMessage(cmdKey);
                        command.Dispose();
                    }

                    cmdKey = _commands.Keys.Min();
                }
            }
        }

        /// <summary>
        /// The pair is replaced before storage, so the getters see the new state even if trimming
        /// then evicts that id.
        /// </summary>
        private void UpdateCommand(int messageId, Command command)
        {
            _messageIdCommand = new KeyValuePair<int, Command>(messageId, command);
            _commands.AddOrUpdate(messageId, command, (key, oldValue) => command);

            Update();
        }

        public void SetCurrentCommand(CommandType commandType)
        {
            if (_commandsContainer.ContainsKey(commandType))
                CurrentCommand = _commandsContainer[commandType].Invoke(_botController);
        }

        public bool TryGetCommand(string text, [MaybeNullWhen(false)] out Command command)
        {
            command = null;

            // Text containing any digit is rejected before parsing, so numeric input never maps to
            // an enum value by number. Leading and trailing '/' are stripped and case is ignored,
            // so "/Get_Help" gives GET_HELP.
            if (!text.Any(char.IsDigit) && Enum.TryParse(text.Trim('/'), true, out CommandType commandType))
            {
                if (_commandsContainer.ContainsKey(commandType))
                    command = _commandsContainer[commandType].Invoke(_botController);
            }

            return command != null;
        }

        public void RemoveCommand(int messageId)
        {
            if (_commands.TryRemove(messageId, out Command command))
                command.Dispose();
        }

        public void ClearNotifications()
        {
            foreach (int id in _notificationMessagesID)
                MessangerHandler.RemoveMessage(id);

            _notificationMessagesID.Clear();
        }

        public void AddNotification(int messageId)
        {
            _notificationMessagesID.Push(messageId);
        }

        /// <summary>
        /// Ctrl+C arrives with ConsoleCancelEventArgs and needs an explicit exit, whereas
        /// ProcessExit fires when the exit is already under way.
        /// </summary>
        private void ProcessExitHandler(object obj, EventArgs args)
        {
            Dispose();

            if (args is ConsoleCancelEventArgs)
                Environment.Exit(0);
        }

        public void Dispose()
        {
            ClearNotifications();

            // ConcurrentDictionary allows removal during enumeration, so each entry's message is
            // deleted and the entry removed; the commands are not disposed here.
            foreach (KeyValuePair<int, Command> cmd in _commands)
            {
                MessangerHandler.RemoveMessage(cmd.Key);
                _ = _commands.TryRemove(cmd);
            }
        }
    }
}
