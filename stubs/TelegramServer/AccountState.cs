// Stand-in for Telegram's user-account side: the accounts, the TdLib clients' sessions keyed by the token each
// client keeps in its database directory, and the channel posts that reach the logged-in sessions.
using System.Text.Json.Nodes;

namespace TelegramServer;

public sealed class AccountState
{
    private readonly object sync = new();
    private readonly Dictionary<string, Account> accounts = new();
    private readonly Dictionary<string, AccountSession> sessions = new();

    /// <summary>Adds the account or replaces the one with its phone number; logged-in sessions of the account are
    /// told to reload their chats.</summary>
    public void SetAccount(Account account)
    {
        lock (sync)
        {
            accounts[account.PhoneNumber] = account;
            foreach (var session in sessions.Values.Where(s => s.Account?.PhoneNumber == account.PhoneNumber))
            {
                session.Account = account;
                if (session.State == AccountSession.Ready)
                    session.AddUpdate(new JsonObject { ["type"] = "supergroupFullInfo" });
            }
        }
    }

    /// <returns>How many logged-in sessions got the post, or -1 if no account has the channel.</returns>
    public int Post(long chatId, string text)
    {
        lock (sync)
        {
            if (!accounts.Values.Any(a => a.Channels.ContainsKey(chatId)))
                return -1;
            int date = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var reached = sessions.Values.Where(s => s.State == AccountSession.Ready && s.Account.Channels.ContainsKey(chatId)).ToList();
            foreach (var session in reached)
                session.AddUpdate(new JsonObject { ["type"] = "newMessage", ["chat_id"] = chatId, ["date"] = date, ["text"] = text });
            return reached.Count;
        }
    }

    public string GetState(string token)
    {
        lock (sync)
            return Session(token).State;
    }

    public string SetPhoneNumber(string token, string phoneNumber)
    {
        lock (sync)
        {
            var session = Session(token);
            if (session.State == AccountSession.Ready)
                throw AccountException.Unexpected("setAuthenticationPhoneNumber");
            session.Account = accounts.GetValueOrDefault(Account.Digits(phoneNumber ?? "")) ?? throw new AccountException(400, "PHONE_NUMBER_INVALID");
            return session.State = AccountSession.WaitCode;
        }
    }

    public string CheckCode(string token, string code)
    {
        lock (sync)
        {
            var session = Session(token);
            if (session.State != AccountSession.WaitCode)
                throw AccountException.Unexpected("checkAuthenticationCode");
            if (code != session.Account.Code)
                throw new AccountException(400, "PHONE_CODE_INVALID");
            return session.State = string.IsNullOrEmpty(session.Account.Password) ? AccountSession.Ready : AccountSession.WaitPassword;
        }
    }

    public string CheckPassword(string token, string password)
    {
        lock (sync)
        {
            var session = Session(token);
            if (session.State != AccountSession.WaitPassword)
                throw AccountException.Unexpected("checkAuthenticationPassword");
            if (password != session.Account.Password)
                throw new AccountException(400, "PASSWORD_HASH_INVALID");
            return session.State = AccountSession.Ready;
        }
    }

    public Account Me(string token)
    {
        lock (sync)
            return ReadySession(token).Account;
    }

    /// <summary>All the account's channels are in the main chat list; the archive and the filters are empty.</summary>
    public long[] ChatIds(string token, string list, int limit)
    {
        lock (sync)
        {
            var channels = ReadySession(token).Account.Channels;
            return list == "main" ? channels.Keys.Take(limit).ToArray() : [];
        }
    }

    public string ChatTitle(string token, long chatId)
    {
        lock (sync)
            return ReadySession(token).Account.Channels.GetValueOrDefault(chatId) ?? throw new AccountException(400, "Chat not found");
    }

    public void LogOut(string token)
    {
        lock (sync)
        {
            if (sessions.Remove(token, out var session))
                session.WakePoll();
        }
    }

    public async Task<JsonObject[]> GetUpdates(string token, int timeout, CancellationToken cancellationToken)
    {
        var deadline = DateTime.UtcNow.AddSeconds(timeout);
        while (true)
        {
            Task added;
            lock (sync)
            {
                var session = ReadySession(token);
                if (session.Updates.Count > 0)
                {
                    var updates = session.Updates.ToArray();
                    session.Updates.Clear();
                    return updates;
                }
                added = session.UpdateAdded.Task;
            }
            var left = deadline - DateTime.UtcNow;
            if (left <= TimeSpan.Zero)
                return [];
            try
            {
                await added.WaitAsync(left, cancellationToken);
            }
            catch (TimeoutException)
            {
                return [];
            }
        }
    }

    private AccountSession Session(string token)
    {
        if (!sessions.TryGetValue(token, out var session))
            sessions[token] = session = new AccountSession();
        return session;
    }

    private AccountSession ReadySession(string token) =>
        sessions.TryGetValue(token, out var session) && session.State == AccountSession.Ready ? session : throw new AccountException(401, "Unauthorized");
}
