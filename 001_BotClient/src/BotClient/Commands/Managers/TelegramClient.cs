/*
 * Wraps a TDLib client so that Telegram channel messages can be turned into trading signals. Init
 * builds the client and routes every TDLib update to ProcessUpdates, which sends the library
 * parameters, records whether a password is needed and reloads chats once authorization is ready.
 * LogIn runs the phone, code and password prompts on the console from a background task, and a
 * counter keeps concurrent calls from prompting at the same time. A chat reload merges the main,
 * archive and filter lists into Chats and drops configured parsers whose chat is gone. Text
 * messages from chats that have a parser are parsed on a new thread, and each resulting signal
 * goes to every services controller.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using TdLib;
using TdLib.Bindings;
using System.Threading.Tasks;
using System.Linq;
using System.Threading;
using LandeRo;
using System.Collections.Generic;
using TorviNex.Client;
using LandeRo.Network;
using TorviNex.Utils;
using System.Diagnostics.CodeAnalysis;

using TdApi = TdLib.TdApi;
using TorviNex.Commands.Parsers;

namespace TorviNex.Commands.Managers
{
    public sealed class TelegramClient : Manager
    {
        /// <summary>
        /// Created in Init and replaced on each re-Init after a logout; the other members reach it
        /// with the null-forgiving operator.
        /// </summary>
        private TdClient? _client;
        /// <summary>
        /// Counter that lets only the first concurrent LogIn task run the console prompts; the
        /// prompt sequence resets it to 0 when it finishes.
        /// </summary>
        private int _canAuth;
        /// <summary>
        /// Set by ProcessUpdates when TDLib asks for a password; LogIn reads it to decide whether
        /// to prompt for the password and when to turn console logging back on.
        /// </summary>
        private bool _passwordNeeded;
        /// <summary>
        /// Passed to the LogIn task; cancelling it only stops a login task that has not started
        /// yet.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource = new();
        /// <summary>
        /// Cancelled and replaced before each chat reload, so a reload that is queued but not yet
        /// started is skipped.
        /// </summary>
        private CancellationTokenSource _cancellationLoadChat = new();


        /// <summary>
        /// A successful reload replaces the whole dictionary instead of changing it, so readers
        /// that hold the old reference keep a consistent set.
        /// </summary>
        public ConcurrentDictionary<long, TdApi.Chat> Chats { get; private set; } = new();

        public TelegramClient(Messangers.BotController botController) : base(botController)
        {
            Init();
        }

        private void Init()
        {
            try
            {
                // Cancels login tasks that were queued for the previous client before a new client
                // is created.
                _cancellationTokenSource.Cancel();
                _cancellationTokenSource = new CancellationTokenSource();

                Chats.Clear();

                // If the native library cannot be loaded, control goes to the catch, which turns
                // the signal feature off.
                ITdLibBindings environment = Interop.AutoDetectBindings();
                environment.SetLogVerbosityLevel(TdLogLevel.Fatal);
                _client = new TdClient(environment);
                // The handler is attached to the new client only; the earlier client from before a
                // logout is left as it was.
                _client.UpdateReceived += ProcessUpdates;

                BotClient.telegamClientIsEnable = true;
                MTLogger.CanWriteToConsole = true;
            }
            catch
            {
                BotClient.telegamClientIsEnable = false;
                MTLogger.Error("Current version does not support signals");
                MTLogger.Warn("Functions for parsing signals from telegram channels will not be available");
            }
        }

        /// <summary>
        /// Gets chat ids from three chat lists, loads each chat into a new snapshot, and prunes
        /// parser entries for chats that are no longer present.
        /// </summary>
        private async Task UpdateChatsAsync()
        {
            // An int.MaxValue limit asks TDLib for as many chats as it has in the list.
            var chatsMain = await _client!.GetChatsAsync(new TdApi.ChatList.ChatListMain(), int.MaxValue);
            var chatsArchive = await _client!.GetChatsAsync(new TdApi.ChatList.ChatListArchive(), int.MaxValue);
            // The filter list uses a default filter id and may fail; the continuation turns any
            // fault or cancel into an empty id list, so the main and archive results are still
            // used.
            var chatsFilter = await _client!.GetChatsAsync(new TdApi.ChatList.ChatListFilter(), int.MaxValue)
                .ContinueWith(t => t.Status == TaskStatus.RanToCompletion ? t.Result : new TdApi.Chats { ChatIds = Array.Empty<long>() });

            // The set removes duplicate ids, so a chat that is in both the main list and a filter
            // is loaded once.
            HashSet<long> listChatId = new();
            Dictionary<long, TdApi.Chat> chats = new();
            try
            {
                listChatId.AddRange(chatsMain.ChatIds);
                listChatId.AddRange(chatsFilter.ChatIds);
                listChatId.AddRange(chatsArchive.ChatIds);

                foreach (long id in listChatId)
                {
                    // Each chat is requested one after another, with one GetChatAsync call per id.
                    chats.TryAdd(id, await _client!.GetChatAsync(id));                    
                }

                // When nothing is loaded, the earlier Chats stays in place, so an empty result
                // does not wipe the known chats.
                if (chats != null && chats.Any())
                {
                    Chats = new ConcurrentDictionary<long, TdApi.Chat>(chats);
                }

                bool needsSave = false;
                // The check runs against Chats, which after an empty reload still holds the
                // earlier set; the config is saved once, and only if an entry was removed.
                foreach(long id in FileConfig.ChatParsers.Keys)
                {
                    if(!Chats.ContainsKey(id))
                    {
                        FileConfig.ChatParsers.Remove(id, out _);
                        needsSave = true;
                    }
                }
                if(needsSave)
                {
                    FileConfig.TrySaveConfig();
                }
            }
            finally
            {
                // Drops the local references to the fetched data; callers run GC.Collect after
                // this method returns.
                chatsMain = null;
                chatsArchive = null;
                chatsFilter = null;
                listChatId = null;
                chats = null;
            }
        }

        /// <summary>
        /// An exception from an async void handler would escape to the thread pool, so every
        /// exception is caught and only its message is logged.
        /// </summary>
        private async void ProcessUpdates(object? i, TdApi.Update update)
        {
            try
            {
                switch (update)
                {
                    case TdApi.Update.UpdateAuthorizationState updateAuthorizationState:
                        switch (updateAuthorizationState.AuthorizationState)
                        {
                            case TdApi.AuthorizationState.AuthorizationStateLoggingOut:
                                // Logging out rebuilds the client, and the new instance starts
                                // again at the parameter-setup state.
                                Init();
                                break;

                            case TdApi.AuthorizationState.AuthorizationStateWaitTdlibParameters:
                                // The database and file directories are both the "telegram" folder
                                // under the config directory, and the chat and message databases
                                // are turned off.
                                string dir = Path.Combine(FileConfig.Directory, "telegram");
                                await _client!.SetTdlibParametersAsync(false, dir, dir,
                                    databaseEncryptionKey: null, useFileDatabase: false, useChatInfoDatabase: false, useMessageDatabase: false,
                                    useSecretChats: false, FileConfig.ApiId, FileConfig.ApiHash, FileConfig.Language.ToString().ToLower(), Environment.MachineName, systemVersion: null, "0.5.15009", false, false);
                                break;

                            case TdApi.AuthorizationState.AuthorizationStateWaitPassword:
                                // Read by the prompt loops in LogIn.
                                _passwordNeeded = true;
                                break;

                            case TdApi.AuthorizationState.AuthorizationStateReady:
                                // Once authorization is ready, any reload still queued is
                                // cancelled and a new one is awaited, so the handler stays here
                                // until the chats are loaded.
                                _cancellationLoadChat.Cancel();
                                _cancellationLoadChat = new CancellationTokenSource();
                                await Task.Run(UpdateChatsAsync, _cancellationLoadChat.Token);
                                GC.Collect();
                                break;
                        }
                        break;

                    // Full-info updates for basic groups and supergroups start the same reload as
                    // the ready state.
                    case TdApi.Update.UpdateBasicGroupFullInfo:
                    case TdApi.Update.UpdateSupergroupFullInfo:
                        _cancellationLoadChat.Cancel();
                        _cancellationLoadChat = new CancellationTokenSource();
                        await Task.Run(UpdateChatsAsync, _cancellationLoadChat.Token);
                        GC.Collect();
                        break;

                    case TdApi.Update.UpdateNewMessage updateNewMessage:
                        // Only messages from chats with a configured parser are handled, and only
                        // plain text content gets through.
                        if (FileConfig.ChatParsers.ContainsKey(updateNewMessage.Message.ChatId))
                        {
                            if (updateNewMessage.Message.Content is TdApi.MessageContent.MessageText content)
                            {
                                OnNewMessage(updateNewMessage, content);
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                MTLogger.Error(ex.Message);
            }
        }

        /// <summary>
        /// Parses on a separate thread so the update handler returns at once; the parser is looked
        /// up again on that thread, and a missing entry logs the failure message.
        /// </summary>
        private void OnNewMessage(TdApi.Update.UpdateNewMessage message, TdApi.MessageContent.MessageText content)
        {
            new Thread(() =>
            {
                // One message can give several signals, and each is sent to every services
                // controller.
                if (FileConfig.ChatParsers.TryGetValue(message.Message.ChatId, out var parserPair) && parserPair.Value.TryParse(content.Text.Text, out List<SignalData> signalDatas))
                {
                    foreach (var signalData in signalDatas)
                    {
                        // The channel id takes the string key of the parser entry, not the numeric
                        // chat id.
                        signalData.channelId = parserPair.Key;
                        signalData.date = message.Message.Date;

                        foreach (ServicesController servicesController in ProfileManager.ServicesControllers)
                        {
                            servicesController.SendSignalData(signalData);
                        }
                    }
                }
                else
                {
                    MTLogger.Info("Failed to parse signal");
                }
            }).Start();
        }

        /// <summary>
        /// Does nothing unless the client is ready; the logging-out state update that follows then
        /// calls Init.
        /// </summary>
        public async void LogOut()
        {
            if (IsAuthenticated())
            {
                await _client!.LogOutAsync();
            }
        }

        /// <summary>
        /// Does nothing when already authenticated; otherwise it starts the interactive console
        /// login on a background task.
        /// </summary>
        public void LogIn()
        {
            if (!IsAuthenticated())
            {
                Task.Run(async () =>
                {
                    // Only the caller that raises the counter to 1 prompts. For example, with two
                    // quick calls the first gets 1 and the second gets 2, so the second task ends
                    // without doing anything.
                    if (Interlocked.Increment(ref _canAuth) == 1)
                    {
                        // Turns console logging off so log lines do not mix with the prompts.
                        MTLogger.CanWriteToConsole = false;
                        Console.Clear();

                        bool isValidPhone = false;
                        // Prompts again until TDLib accepts the phone number, printing each error
                        // message in between.
                        while (!isValidPhone)
                        {
                            try
                            {
                                Console.WriteLine("Input phone number: ");

                                await _client!.SetAuthenticationPhoneNumberAsync(Console.ReadLine()!);
                                Console.Clear();

                                isValidPhone = true;
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine(ex.Message);
                            }
                        }

                        isValidPhone = false;
                        while (!isValidPhone)
                        {
                            try
                            {
                                Console.WriteLine("Input login code: ");

                                await _client!.CheckAuthenticationCodeAsync(Console.ReadLine()!);
                                Console.Clear();

                                isValidPhone = true;
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine(ex.Message);
                            }
                            finally
                            {
                                // Runs after every code attempt; when no password is needed,
                                // logging comes back on here.
                                if (!_passwordNeeded)
                                {
                                    MTLogger.CanWriteToConsole = true;
                                }
                            }                            
                        }

                        isValidPhone = false;
                        // The password loop runs only if the handler has already set the flag by
                        // the time the code step ends.
                        while (!isValidPhone && _passwordNeeded)
                        {
                            try
                            {
                                Console.WriteLine("Input password: ");

                                await _client!.CheckAuthenticationPasswordAsync(Console.ReadLine()!);
                                Console.Clear();

                                isValidPhone = true;
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine(ex.Message);
                            }
                            finally
                            {
                                // Logging comes back on after each password attempt, including a
                                // failed one.
                                MTLogger.CanWriteToConsole = true;
                            }                            
                        }

                        // The reset lets a later LogIn call prompt again.
                        _canAuth = 0;
                    }
                }, _cancellationTokenSource.Token);
            }
        }

        public bool IsAuthenticated() 
        {
            // Waits synchronously for the current authorization state.
            TdApi.AuthorizationState test = _client!.GetAuthorizationStateAsync().Result;

            return test is TdApi.AuthorizationState.AuthorizationStateReady; 
        }

        /// <summary>
        /// The user is fetched only when the client is ready, so the method returns false whenever
        /// it is not authenticated.
        /// </summary>
        public bool TryGetProfileInfo([MaybeNullWhen(false)] out TdApi.User? user)
        {
            user = null;
            if (IsAuthenticated())
            {
                user = _client!.GetMeAsync().Result;
            }
            return user != null;
        }

        /// <summary>
        /// Replaces the parser only for chat ids already in the config and keeps their existing
        /// name key; other ids are skipped. The config is saved even if nothing changed.
        /// </summary>
        public void SetParsers(IEnumerable<long> chatIds, DefaultTelegramParser parser)
        {
            foreach (long chatId in chatIds)
            {
                if (FileConfig.ChatParsers.ContainsKey(chatId))
                {
                    FileConfig.ChatParsers[chatId] = new KeyValuePair<string, DefaultTelegramParser>(FileConfig.ChatParsers[chatId].Key, parser);
                }
            }

            FileConfig.TrySaveConfig();
        }
    }
}
