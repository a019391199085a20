// Stand-in for the trading Core service: the NotificationMessageData answers to one-shot requests.
using LandeRo.Network;
using LandeRo.Types;

namespace Core
{
    public static class Replies
    {
        public static NotificationMessageData Ok(string message)
        {
            return new NotificationMessageData(NotificationCode.OK) { msgString = message };
        }

        public static NotificationMessageData Error(string message)
        {
            return new NotificationMessageData(NotificationCode.ERROR) { msgString = message };
        }
    }
}
