// Stand-in for the Telegram Bot API server: one private chat between the bot and a user, kept in memory.
using Telegram.Bot.Requests;
using Telegram.Bot.Types;
using Telegram.Bot.Types.Enums;

namespace TelegramServer;

public sealed class BotChat
{
    public readonly User User;
    public readonly Chat Chat;
    public readonly List<Message> Messages = new();
    public int LastMessageId;
    public AnswerCallbackQueryRequest LastAnswer;

    public BotChat(long id)
    {
        User = new User { Id = id, IsBot = false, FirstName = "User", Username = "user" + id };
        Chat = new Chat { Id = id, Type = ChatType.Private, FirstName = User.FirstName, Username = User.Username };
    }

    public Message Find(int messageId) => Messages.Find(m => m.Id == messageId);
}
