using TorviNex.Types;

namespace TorviNex.Messangers;

public interface IMessangerHandler
{
    void SendCommand(MessageData messageData);
    void SendNotification(MessageData messageData);
    void EditMessage(int messageId, MessageData messageData);
    void EditMessage(int messageId, MessageData messageData, CancellationToken cancellationToken);
    void RemoveMessage(int messageId);
    void SendCallback(string callbackId, string text);
    void SetCommand();
}
