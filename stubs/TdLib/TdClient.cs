// Stand-in for the TDLib .NET binding: a TDLib client. Its requests go over HTTP to the user-account side of
// stubs/TelegramServer (/tdlib/<session>/...); a request the server refuses throws a TdException with the
// server's message. Updates (authorization states, and once logged in the server's long-polled updates) are
// raised one at a time, in order, once UpdateReceived has a handler; an authorization state is raised before
// the request that caused it completes, as TDLib sends it. The session token is kept in the database
// directory, so a client given the same directory again is still logged in.
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Channels;
using TdLib.Bindings;

namespace TdLib;

public sealed class TdClient
{
    private const string SessionFile = "session";
    private const int PollSeconds = 25;

    private static readonly HttpClient Http = new();

    private readonly Uri _address;
    private readonly Channel<(TdApi.Update Update, TaskCompletionSource Delivered)> _updates =
        Channel.CreateUnbounded<(TdApi.Update Update, TaskCompletionSource Delivered)>();
    private readonly TaskCompletionSource _subscribed = new(TaskCreationOptions.RunContinuationsAsynchronously);
    private readonly CancellationTokenSource _polling = new();
    private EventHandler<TdApi.Update> _updateReceived;
    private TdApi.AuthorizationState _state;
    private string _session;

    public TdClient(ITdLibBindings bindings)
    {
        _address = ((ServerBindings)bindings).Address;
        _ = SetState(new TdApi.AuthorizationState.AuthorizationStateWaitTdlibParameters());
        _ = Task.Run(DeliverUpdates);
    }

    public event EventHandler<TdApi.Update> UpdateReceived
    {
        add
        {
            _updateReceived += value;
            _subscribed.TrySetResult();
        }
        remove
        {
            _updateReceived -= value;
        }
    }

    public async Task SetTdlibParametersAsync(bool useTestDc, string databaseDirectory, string filesDirectory, byte[] databaseEncryptionKey,
        bool useFileDatabase, bool useChatInfoDatabase, bool useMessageDatabase, bool useSecretChats, int apiId, string apiHash,
        string systemLanguageCode, string deviceModel, string systemVersion, string applicationVersion,
        bool enableStorageOptimizer, bool ignoreFileNames)
    {
        Directory.CreateDirectory(databaseDirectory);
        string path = Path.Combine(databaseDirectory, SessionFile);
        if (!File.Exists(path))
            await File.WriteAllTextAsync(path, Guid.NewGuid().ToString("N"));
        _session = (await File.ReadAllTextAsync(path)).Trim();

        await SetState(State(await Request(HttpMethod.Get, "state")));
    }

    public async Task SetAuthenticationPhoneNumberAsync(string phoneNumber)
    {
        await SetState(State(await Request(HttpMethod.Post, "phone", new JsonObject { ["phone_number"] = phoneNumber })));
    }

    public async Task CheckAuthenticationCodeAsync(string code)
    {
        await SetState(State(await Request(HttpMethod.Post, "code", new JsonObject { ["code"] = code })));
    }

    public async Task CheckAuthenticationPasswordAsync(string password)
    {
        await SetState(State(await Request(HttpMethod.Post, "password", new JsonObject { ["password"] = password })));
    }

    public Task<TdApi.AuthorizationState> GetAuthorizationStateAsync()
    {
        return Task.FromResult(_state);
    }

    public async Task<TdApi.User> GetMeAsync()
    {
        var me = await Request(HttpMethod.Get, "me");
        return new TdApi.User
        {
            FirstName = me.GetProperty("first_name").GetString(),
            Usernames = me.GetProperty("username").GetString(),
            PhoneNumber = me.GetProperty("phone_number").GetString()
        };
    }

    public async Task<TdApi.Chats> GetChatsAsync(TdApi.ChatList chatList, int limit)
    {
        string list = chatList switch
        {
            TdApi.ChatList.ChatListArchive => "archive",
            TdApi.ChatList.ChatListFilter => "filter",
            _ => "main"
        };
        var chats = await Request(HttpMethod.Get, $"chats?list={list}&limit={limit}");
        return new TdApi.Chats { ChatIds = chats.GetProperty("chat_ids").EnumerateArray().Select(id => id.GetInt64()).ToArray() };
    }

    public async Task<TdApi.Chat> GetChatAsync(long chatId)
    {
        var chat = await Request(HttpMethod.Get, $"chats/{chatId}");
        return new TdApi.Chat { Title = chat.GetProperty("title").GetString() };
    }

    public async Task LogOutAsync()
    {
        // TDLib answers the requests after logOut in order: the state reads as logging out at once
        _state = new TdApi.AuthorizationState.AuthorizationStateLoggingOut();
        await Request(HttpMethod.Post, "logout");
        await SetState(new TdApi.AuthorizationState.AuthorizationStateLoggingOut());
    }

    private Task SetState(TdApi.AuthorizationState state)
    {
        _state = state;
        var raised = Raise(new TdApi.Update.UpdateAuthorizationState { AuthorizationState = state });
        if (state is TdApi.AuthorizationState.AuthorizationStateReady)
        {
            _ = Task.Run(PollUpdates);
        }
        else if (state is TdApi.AuthorizationState.AuthorizationStateLoggingOut)
        {
            _polling.Cancel();
            _updates.Writer.Complete();
        }
        return raised;
    }

    private Task Raise(TdApi.Update update)
    {
        var delivered = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        return _updates.Writer.TryWrite((update, delivered)) ? delivered.Task : Task.CompletedTask;
    }

    private async Task DeliverUpdates()
    {
        await _subscribed.Task;
        await foreach (var (update, delivered) in _updates.Reader.ReadAllAsync())
        {
            try
            {
                _updateReceived?.Invoke(this, update);
            }
            finally
            {
                delivered.SetResult();
            }
        }
    }

    private async Task PollUpdates()
    {
        while (!_polling.IsCancellationRequested)
        {
            try
            {
                var updates = await Request(HttpMethod.Get, $"updates?timeout={PollSeconds}", null, _polling.Token);
                foreach (var update in updates.EnumerateArray())
                {
                    await Raise(Update(update));
                }
            }
            catch (OperationCanceledException) when (_polling.IsCancellationRequested)
            {
            }
            catch (Exception)
            {
                await Task.Delay(TimeSpan.FromSeconds(1));
            }
        }
    }

    private async Task<JsonElement> Request(HttpMethod method, string path, JsonObject body = null, CancellationToken cancellationToken = default)
    {
        using var request = new HttpRequestMessage(method, new Uri(_address, $"tdlib/{_session}/{path}"));
        if (body != null)
            request.Content = new StringContent(body.ToJsonString(), Encoding.UTF8, "application/json");
        using var response = await Http.SendAsync(request, cancellationToken);
        using var answer = JsonDocument.Parse(await response.Content.ReadAsStringAsync(cancellationToken));
        if (!response.IsSuccessStatusCode)
            throw new TdException(answer.RootElement.GetProperty("message").GetString());
        return answer.RootElement.Clone();
    }

    private static TdApi.AuthorizationState State(JsonElement answer) => answer.GetProperty("state").GetString() switch
    {
        "waitPhoneNumber" => new TdApi.AuthorizationState.AuthorizationStateWaitPhoneNumber(),
        "waitCode" => new TdApi.AuthorizationState.AuthorizationStateWaitCode(),
        "waitPassword" => new TdApi.AuthorizationState.AuthorizationStateWaitPassword(),
        "ready" => new TdApi.AuthorizationState.AuthorizationStateReady(),
        var state => throw new TdException($"unknown authorization state \"{state}\"")
    };

    private static TdApi.Update Update(JsonElement update) => update.GetProperty("type").GetString() switch
    {
        "newMessage" => new TdApi.Update.UpdateNewMessage
        {
            Message = new TdApi.Message
            {
                ChatId = update.GetProperty("chat_id").GetInt64(),
                Date = update.GetProperty("date").GetInt32(),
                Content = new TdApi.MessageContent.MessageText { Text = new TdApi.FormattedText { Text = update.GetProperty("text").GetString() } }
            }
        },
        "supergroupFullInfo" => new TdApi.Update.UpdateSupergroupFullInfo(),
        var type => throw new TdException($"unknown update \"{type}\"")
    };
}
