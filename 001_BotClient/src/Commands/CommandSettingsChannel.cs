using TorviNex.Commands.Messages;
using TorviNex.Commands.Parsers;
using TorviNex.Messangers;
using TorviNex.Types;
using TorviNex.Types.Enums;
using TorviNex.Utils;
using Newtonsoft.Json;
using System.Text;
using TdLib;

namespace TorviNex.Commands
{
    public class CommandSettingsChannel : Command
    {
        private DefaultTelegramParser? _parser;
        private readonly List<long> _selectedChannels = new();

        public CommandSettingsChannel(BotController manager) : base(CommandType.MENU_SIGNAL, manager, false)
        {
            _parser = new();
            _steps = new Step(new StepType[] { StepType.CHANNELS, StepType.KEY_WORDS, StepType.BUY_WORDS, StepType.SELL_WORDS,
                               StepType.SPOT_WORDS, StepType.FUTURES_WORDS, StepType.DELIVERY_WORDS });
        }

        private string Text()
        {
            StringBuilder builder = new(ChatMessages.HeaderItem(ChatMessages.FieldChannelSettings));
            builder.Append(InputItem(ChatMessages.FieldChannel, FileConfig.ChatParsers
                         .Where(x => _selectedChannels.Contains(x.Key)).Select(x => x.Value.Key).Join(), StepType.CHANNELS));
            builder.Append(InputItem(ChatMessages.FieldKeyWords, _parser?.KeyWords.Join(), StepType.KEY_WORDS));
            builder.Append(InputItem(ChatMessages.FieldBuyWords, _parser?.BuyWords.Join(), StepType.BUY_WORDS));
            builder.Append(InputItem(ChatMessages.FieldSellWords, _parser?.SellWords.Join(), StepType.SELL_WORDS));
            builder.Append(InputItem(ChatMessages.FieldSpotWords, _parser?.SpotWords.Join(), StepType.SPOT_WORDS));
            builder.Append(InputItem(ChatMessages.FieldFuturesWords, _parser?.FuturesWords.Join(), StepType.FUTURES_WORDS));
            builder.Append(InputItem(ChatMessages.FieldDeliveryWords, _parser?.DeliveryWords.Join(), StepType.DELIVERY_WORDS));
            builder.Append('\n');
            return builder.ToString();
        }

        public override MessageData Message()
        {
            string text = Text();
            MessageData message = _steps.CurrentStep.Value switch
            {
                StepType.CHANNELS      => ChatMessages.AvailableChannels(TelegramClient.Chats.Where(x => FileConfig.ChatParsers.ContainsKey(x.Key)), _selectedChannels),
                StepType.KEY_WORDS     => ChatMessages.MessageKeyWords,
                StepType.BUY_WORDS     => ChatMessages.MessageBuyWords,
                StepType.SELL_WORDS    => ChatMessages.Message_SellWords,
                StepType.SPOT_WORDS    => ChatMessages.MessageSpotWords,
                StepType.FUTURES_WORDS => ChatMessages.Message_FuturesWords,
                StepType.DELIVERY_WORDS => ChatMessages.Message_DeliveryWords,
                StepType.CONFIRM       => ChatMessages.MessageConfirm,
                StepType.REPEAT        => ChatMessages.MessageRepeatMessage,
                _                      => ChatMessages.MessageBadRequest,
            };
            return ChatMessages.AddDescription(text, message);
        }

        protected override MessageData HandleMessage(string text)
        {
            bool isSuccess = _steps.CurrentStep.Value switch
            {
                StepType.CHANNELS      => ParseChannels(text),
                StepType.KEY_WORDS     => ParseWords(_parser!.KeyWords, text),
                StepType.BUY_WORDS     => ParseWords(_parser!.BuyWords, text),
                StepType.SELL_WORDS    => ParseWords(_parser!.SellWords, text),
                StepType.SPOT_WORDS    => ParseWords(_parser!.SpotWords, text),
                StepType.FUTURES_WORDS => ParseWords(_parser!.FuturesWords, text),
                StepType.DELIVERY_WORDS => ParseWords(_parser!.DeliveryWords, text),
                _                       => false,
            };

            if (!isSuccess)
                return Error();

            return _steps.CurrentStep.Value == StepType.CHANNELS ? Message() : NextMessage();
        }

        private bool ParseChannels(string text)
        {
            if (text.TryParse(out long channelId))
            {
                if (_selectedChannels.Contains(channelId))
                {
                    _ = _selectedChannels.Remove(channelId);
                    return true;
                }

                if (FileConfig.ChatParsers.TryGetValue(channelId, out KeyValuePair<string, DefaultTelegramParser> channelParser))
                {
                    _parser = JsonConvert.DeserializeObject<DefaultTelegramParser>(JsonConvert.SerializeObject(channelParser.Value),
                        new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace });
                    _selectedChannels.Add(channelId);
                    return true;
                }
            }
            return false;
        }

        private static bool ParseWords(HashSet<string>? words, string text)
        {
            if (words is not null)
            {
                words.Clear();
                words.AddRange(text.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries));
                return true;
            }
            return false;
        }

        protected override MessageData NextMessage()
        {
            if (_selectedChannels.Count == 0)
            {
                _steps.Set(StepType.CHANNELS);
                return Error();
            }
            _steps += 1;
            return Message();
        }

        protected override MessageData ExecuteMessage()
        {
            if (_selectedChannels.Count == 0)
            {
                _steps.Set(StepType.CHANNELS);
                return Message();
            }
            
            if (_parser is not null)
            {
                TelegramClient.SetParsers(_selectedChannels, _parser);
                MessangerHandler.SendCallback(CommandsManager.lastCallBackID, ChatMessages.TextSuccess);
            }
            return Message();
        }
    }
}
