using TorviNex.Commands.Messages;
using TorviNex.Commands.Parsers;
using TorviNex.Messangers;
using TorviNex.Types;
using TorviNex.Types.Enums;
using TorviNex.Utils;
using System.Collections.Concurrent;
using System.Text.RegularExpressions;
using TdLib;

namespace TorviNex.Commands
{
    public class CommandSiganlChannels : Command
    {
        private readonly ConcurrentDictionary<long, KeyValuePair<string, DefaultTelegramParser>> _parsers;

        public CommandSiganlChannels(BotController manager) : base(CommandType.MENU_SIGNAL, manager, false)
        {
            _steps = new Step(new StepType[] { StepType.CHANNELS });
            _parsers = new ConcurrentDictionary<long, KeyValuePair<string, DefaultTelegramParser>>(FileConfig.ChatParsers);
        }

        protected override MessageData HandleMessage(string text)
        {
            if (text.TryParse(out long chatId) && TelegramClient.Chats.TryGetValue(chatId, out TdApi.Chat chat) && chat is not null)
            {
                if (_parsers.ContainsKey(chatId))
                {
                    _ = _parsers.Remove(chatId, out _);
                    return Message();
                }

                if (TelegramClient.Chats.TryGetValue(chatId, out TdApi.Chat chatChannel) && "[^_\\W]+".TryRegexParse(chatChannel.Title, out MatchCollection collection) && collection.Count > 0)
                {
                    _ = _parsers.TryAdd(chatId, new(string.Join('_', collection), new()));
                    return Message();
                }
            }
            return Error();
        }

        public override MessageData Message()
        {
            if (!TelegramClient.IsAuthenticated())
            {
                CommandsManager.SetCurrentCommand(CommandType.AUTH_TELEGRAM);
                _ = CurrentCommand.Handle("Init");
                return CurrentCommand.Message();
            }

            string header = ChatMessages.HeaderItem(ChatMessages.FieldSignalsChannel);
            MessageData message = _steps.CurrentStep.Value switch
            {
                StepType.CONFIRM => ChatMessages.MessageConfirm,
                StepType.REPEAT  => ChatMessages.MessageRepeatMessage,
                StepType.CHANNELS => ChatMessages.AvailableChannelsSettings(TelegramClient.Chats, _parsers.Select(x => x.Key)),
                _                 => ChatMessages.MessageBadRequest,
            };
            return ChatMessages.AddDescription(header, message);
        }

        protected override MessageData ExecuteMessage()
        {
            if (_parsers.Any())
            {
                FileConfig.ChatParsers.Clear();
                foreach (var parser in _parsers)
                {
                    _ = FileConfig.ChatParsers.TryAdd(parser.Key, parser.Value);
                }
                _ = FileConfig.TrySaveConfig();

                CommandsManager.SetCurrentCommand(CommandType.MENU_SIGNAL);
                return CurrentCommand.Message();
            }

            return Error();
        }
    }
}
