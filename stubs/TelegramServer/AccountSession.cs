// Stand-in for Telegram's user-account side: one TdLib client's session, from its first request to its log-out.
using System.Text.Json.Nodes;

namespace TelegramServer;

public sealed class AccountSession
{
    public const string WaitPhoneNumber = "waitPhoneNumber";
    public const string WaitCode = "waitCode";
    public const string WaitPassword = "waitPassword";
    public const string Ready = "ready";

    public Account Account;
    public string State = WaitPhoneNumber;
    public readonly List<JsonObject> Updates = new();
    public TaskCompletionSource UpdateAdded = new(TaskCreationOptions.RunContinuationsAsynchronously);

    public void AddUpdate(JsonObject update)
    {
        Updates.Add(update);
        WakePoll();
    }

    public void WakePoll()
    {
        var added = UpdateAdded;
        UpdateAdded = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        added.SetResult();
    }
}
