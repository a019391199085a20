/*
 * Sends a bot command to each listed profile's services controller on a new thread, and reports
 * progress by repeatedly editing one chat message. SendToCore chooses a handler from the command
 * type and the runtime type of the payload. Each handler runs Parallel.ForEach over the profiles
 * and connects through ProfileManager. It collects answers and failed profile names in thread-safe
 * collections and advances the shared ProgressBar. Under a lock on messageData it then rebuilds
 * AdvancedText and edits the message with a clone. One CancellationTokenSource is checked between
 * steps and passed to every controller and edit call.
 */
using System.Collections.Concurrent;
using System.Threading;
using LandeRo;
using LandeRo.Algorithms;
using LandeRo.Network;
using LandeRo.Types;
using TorviNex.Client;
using TorviNex.Commands.Messages;
using TorviNex.Messangers;
using TorviNex.Types;
using TorviNex.Types.Enums;
using TorviNex.Utils;

namespace TorviNex.Commands.Managers
{
    /// <summary>
    /// Turns command payloads into per-profile controller calls and keeps one status message up to
    /// date while they run.
    /// </summary>
    public sealed class RequestsManager : Manager
    {
        public RequestsManager(BotController manager) : base(manager) { }

        /// <summary>
        /// Returns as soon as the worker thread starts. What coreData must be depends on
        /// commandType. The profiles sequence is enumerated once for Count() and again by the
        /// handler, so it should give the same names each time.
        /// </summary>
        public void SendToCore<Template>(Template? coreData, CommandType commandType, MessageData messageData,
            int messageId, IEnumerable<string> profiles, CancellationTokenSource cancellation)
        {
            // Creates a dedicated thread rather than a thread-pool task. It is a foreground thread
            // by default, so it keeps the process alive until the handler finishes.
            Thread setSettingsRequestThread = new Thread(() => 
            {
                // The bar's total is the profile count. It is disposed when the lambda exits,
                // which is after the handler, because Parallel.ForEach blocks until every
                // iteration ends.
                using var progress = new ProgressBar(messageData, messageId, _botController, profiles.Count(), cancellation);
                switch (commandType)
                {
                    // These command types do nothing here. A progress bar is still created and
                    // disposed for them.
                    case CommandType.SetSettings:
                    case CommandType.Async:
                    case CommandType.SetMarketSetting:
                    case CommandType.OpenMarket:
                    case CommandType.CloseMarket:
                    case CommandType.SetAutoStop:
                    {
                        break;
                    }
                    case CommandType.UpdateSettings:
                        // A non-ClientSettings payload sends nothing. The message is edited to
                        // show the repeat-request buttons, so the user can try again.
                        if (coreData is ClientSettings clientSettings)
                        {
                            SimpleRequest(clientSettings.GetUpdateProfilesData(profiles),
                                CommandType.UpdateSettings,
                                progress, messageData, messageId, 
                                profiles, cancellation);
                        }
                        else
                        {
                            messageData.Buttons = ChatMessages.ButtonsRepeatRequest;
                            MessangerHandler.EditMessage(messageId, messageData);
                        }
                        break;
                    
                    case CommandType.CoreStatusData:
                        GetCoreStatusRequest(progress,
                            messageData, messageId, profiles, cancellation);
                        break;
                    
                    case CommandType.BalanceData:
                        // Any payload that is not a MarketType falls back to SPOT.
                        GetBalanceRequest(coreData is MarketType marketType ? marketType : MarketType.SPOT, progress,
                            messageData, messageId, profiles, cancellation);
                        break;
                    
                    case CommandType.ReportsData:
                        // A null or differently typed payload is replaced by a default
                        // ReportRequestData.
                        GetReportsRequest(reportRequestData: coreData as ReportRequestData ?? new ReportRequestData(), progress: progress,
                            messageData: messageData, messageId: messageId, profiles: profiles, cancellation: cancellation);
                        break;
                    
                    case CommandType.PositionsData:
                        // Without an ExchangeType payload, ExchangeType.NONE is passed on to the
                        // PnL update of each position.
                        GetPositionsRequest(coreData is ExchangeType exchangeType ? exchangeType : ExchangeType.NONE, progress,
                            messageData, messageId, profiles, cancellation);
                        break;
                    
                    case CommandType.AutoStop:
                        // The dictionary is copied with ToConcurrentDictionary before use. Any
                        // other payload type is ignored without logging or a message edit.
                        if (coreData is ConcurrentDictionary<CommandAutoStopAction.AutostopType, List<AutoStopAlgorithmData>>
                            autoStopAlgorithmDatas)
                        {
                            SetAutoStops(autoStopAlgorithmDatas.ToConcurrentDictionary(), 
                                progress,  messageData, messageId, profiles, cancellation);
                        }
                        break;
                    
                    case CommandType.Add:
                    case CommandType.ADD_AUTOSTOP_ON_BALANCE:
                    case CommandType.ADD_AUTOSTOP_ON_BALANCE_EDIT:
                    case CommandType.ADD_AUTOSTOP_ON_REPORT:
                    case CommandType.ADD_AUTOSTOP_ON_REPORT_EDIT:
                        // The pair's Value is copied through the AutoStopAlgorithmData
                        // constructor, and the Key selects the autostop type. A payload of another
                        // type is skipped silently.
                        if (coreData is KeyValuePair<CommandAutoStopAction.AutostopType, AutoStopAlgorithmData> algorithmData)
                        {
                            AddAutoStop(new AutoStopAlgorithmData(algorithmData.Value),
                                algorithmData.Key,
                                progress,  messageData, messageId, profiles, cancellation);
                        }
                        break;
                    default:
                        // Accepts either a set of named requests or a single NetworkData. A single
                        // request is keyed by the command's name, so command X becomes one entry
                        // with key "X". Any other payload is only logged.
                        if (coreData is Dictionary<string, NetworkData> requests)
                            SimpleRequest(requests, commandType, progress, messageData, messageId, profiles, cancellation);
                        else if (coreData is NetworkData request)
                            SimpleRequest(new Dictionary<string, NetworkData> { { commandType.ToString(), request } }, commandType, progress, messageData, messageId, profiles, cancellation);
                        else
                            MTLogger.Error($"Unhandled command type: {commandType}");
                        break;
                }
            });
            // The caller is not blocked; all results reach the user through message edits.
            setSettingsRequestThread.Start();
        }
        
        /// <summary>
        /// Sends every entry of coreData to each connected profile and files each reply under its
        /// profile, then under its request key.
        /// </summary>
        private void SimpleRequest(Dictionary<string, NetworkData> coreData, CommandType commandType,
            ProgressBar progress, MessageData messageData, int messageId, IEnumerable<string> profiles, CancellationTokenSource cancellation)
        {
            // coreData can be null when GetUpdateProfilesData returns null. In that case the user
            // is told and the error is logged, and the method returns before any profile is
            // contacted.
            if (coreData == null)
            {
                ChatMessages.AddDescription(messageData, ChatMessages.TextDataIsNull);
                MessangerHandler.EditMessage(messageId, messageData, cancellation.Token);
                MTLogger.Error("CoreNetworkData was null", nameof(SimpleRequest));
                return;
            }

            var profileAnswers = new ConcurrentDictionary<string, ConcurrentDictionary<string, NotificationMessageData>>();
            var failedConnection = new BlockingCollection<string>();
            // This limit applies only to the inner loop over requests; the outer loop over
            // profiles uses the default options.
            var parallelOptions = new ParallelOptions { MaxDegreeOfParallelism = 2000 };
            var baseText = messageData.BaseText;

            Parallel.ForEach(profiles, (profile, state) =>
            {
                if (ProfileManager.TryGetServicesController(profile, out ServicesController? controller) && controller.TryConnect())
                {
                    // The inner dictionary must exist before the inner loop starts, because the
                    // indexer on the next write would throw for a missing profile key.
                    profileAnswers.TryAdd(profile, new ConcurrentDictionary<string, NotificationMessageData>());
                    Parallel.ForEach(coreData, parallelOptions, (data, i) =>
                    {
                        if (cancellation.IsCancellationRequested)
                        {
                            i.Stop();
                            return;
                        }
                        
                        // The reply may be null, and it is stored as it is. Request keys are
                        // unique, so TryAdd never meets a duplicate within one profile.
                        controller.SendToCore(data.Value, cancellation.Token, commandType, out NotificationMessageData? noticeMessageData);

                        profileAnswers[profile].TryAdd(data.Key, noticeMessageData);
                        // Progress counts individual requests, not profiles. With 2 profiles and 3
                        // requests, the bar advances 6 times in total.
                        progress++;
                    });
                }
                else
                {
                    // An unreachable profile still adds its full request count. With 3 requests, a
                    // failed profile moves the bar by 3 at once, just as a connected one would.
                    progress += coreData.Count;
                    failedConnection.TryAdd(profile);
                }

                // Once cancellation is requested, no new profiles are started, and this profile's
                // results are not written to the message.
                if (cancellation.IsCancellationRequested)
                {
                    state.Stop();
                    return;
                }
                
                // The lock serialises the rebuild and the edit across profiles. The
                // SortedDictionary copy lists profiles by name, and the clone keeps the progress
                // description out of the shared messageData.
                lock (messageData)
                {
                    messageData.AdvancedText =
                        ChatMessages.CoreAnswerProfilesItem(new SortedDictionary<string, ConcurrentDictionary<string, NotificationMessageData>>(profileAnswers), failedConnection);
                    var data = ChatMessages.AddDescription(messageData.Clone(), progress);
                    MessangerHandler.EditMessage(messageId, data, cancellation.Token);
                }
            });
        }

        /// <summary>
        /// Fetches one core status per profile. Progress here counts profiles.
        /// </summary>
        private void GetCoreStatusRequest(ProgressBar progress, MessageData messageData, int messageId, IEnumerable<string> profiles,
            CancellationTokenSource cancellation)
        {
            var profilesCoreStatus = new ConcurrentDictionary<string, CoreStatusData?>();
            var failedConnection = new BlockingCollection<string>();
            var baseText = messageData.BaseText;

            Parallel.ForEach(profiles, (profileName, state) =>
            {
                if (ProfileManager.TryGetServicesController(profileName, out ServicesController? controller) && controller.TryConnect())
                {
                    // The value stored may be null if the controller returns no status.
                    profilesCoreStatus.TryAdd(profileName, controller?.GetCoreStatusData(cancellation));
                }
                else
                {
                    failedConnection.Add(profileName);
                }

                // A cancelled profile returns before progress++, so the bar stops short of its
                // total.
                if (cancellation.IsCancellationRequested)
                {
                    state.Stop();
                    return;
                }

                progress++;

                lock (messageData)
                {
                    messageData.AdvancedText =
                        ChatMessages.TextCoreInfo(new SortedDictionary<string, CoreStatusData?>(profilesCoreStatus), failedConnection);
                    var data = ChatMessages.AddDescription(messageData.Clone(), progress);
                    MessangerHandler.EditMessage(messageId, data, cancellation.Token);
                }
            });
        }
        
        /// <summary>
        /// Collects each profile's account info for one market type and lists only profiles that
        /// report non-empty balances.
        /// </summary>
        private void GetBalanceRequest(MarketType marketType, ProgressBar progress, MessageData messageData, int messageId, IEnumerable<string> profiles,
            CancellationTokenSource cancellation)
        {
            var profileceAccountInfoData = new ConcurrentDictionary<string, AccountInfoData?>();
            var failedConnection = new BlockingCollection<string>();
            var baseText = messageData.BaseText;
            
            Parallel.ForEach(profiles, (profileName, state) =>
            {
                if (ProfileManager.TryGetServicesController(profileName, out ServicesController? controller) && controller.TryConnect())
                {
                    var profileMarketType = marketType;
                    // Mexc and Bitget profiles are always read from the FUTURES entry, whatever
                    // market was requested.
                    switch (controller.Profile.clientExchange)
                    {
                        case ExchangeType.Mexc: 
                            profileMarketType = MarketType.FUTURES;
                            break;
                        case ExchangeType.Bitget: 
                            profileMarketType = MarketType.FUTURES;
                            break;
                    }
                    
                    // A null result becomes an empty dictionary, so the check below never
                    // dereferences null.
                    var balance = controller.GetBalanceData(cancellation) ?? new ConcurrentDictionary<MarketType, AccountInfoData>();
                    // A profile whose chosen market is missing or has no balances is added to
                    // neither collection. It appears neither as answered nor as failed.
                    if (balance != null && !balance.IsEmpty && balance.TryGetValue(profileMarketType, out var data) && !data.balances.IsEmpty)
                    {
                        profileceAccountInfoData.TryAdd(profileName, data);
                    }
                }
                else
                {
                    failedConnection.Add(profileName);
                }

                if (cancellation.IsCancellationRequested)
                {
                    state.Stop();
                    return;
                }

                progress++;

                lock (messageData)
                {
                    messageData.AdvancedText =
                        ChatMessages.TextBalanceInfo(new SortedDictionary<string, AccountInfoData?>(profileceAccountInfoData), failedConnection);
                    var data = ChatMessages.AddDescription(messageData.Clone(), progress);
                    MessangerHandler.EditMessage(messageId, data, cancellation.Token);
                }
            });
        }
        
        /// <summary>
        /// Requests reports from each profile with the same ReportRequestData and keeps only
        /// answers that contain a reports list.
        /// </summary>
        private void GetReportsRequest(ReportRequestData reportRequestData, ProgressBar progress, MessageData messageData, int messageId, 
            IEnumerable<string> profiles, CancellationTokenSource cancellation)
        {
            var reportsList = new ConcurrentDictionary<string, ReportListData?>();
            var failedConnection = new BlockingCollection<string>();
            var baseText = messageData.BaseText;
            
            Parallel.ForEach(profiles, (profileName, state) =>
            {
                if (ProfileManager.TryGetServicesController(profileName, out ServicesController? controller) && controller.TryConnect())
                {
                    var data = controller.GetReports(reportRequestData, cancellation);

                    if (data != null && data.reports != null)
                    {
                        reportsList.TryAdd(profileName, data);
                    }
                }
                else
                {
                    // The failure note is added to the shared messageData itself, not to a clone.
                    // It therefore stays in every later edit of the message, alongside the
                    // failed-connection list.
                    ChatMessages.AddDescription(messageData, ChatMessages.FailedConnection(profileName));
                    failedConnection.Add(profileName);
                }

                if (cancellation.IsCancellationRequested)
                {
                    state.Stop();
                    return;
                }

                progress++;

                lock (messageData)
                {
                    messageData.AdvancedText =
                        ChatMessages.ReportsInfo(new Dictionary<string, ReportListData?>(reportsList), failedConnection);
                    var data = ChatMessages.AddDescription(messageData.Clone(), progress);
                    MessangerHandler.EditMessage(messageId, data, cancellation.Token);
                }
            });
        }
        
        /// <summary>
        /// Gathers open positions per profile and per market, recomputing the PnL of each with the
        /// exchange type from the command.
        /// </summary>
        private void GetPositionsRequest(ExchangeType exchangeType, ProgressBar progress, MessageData messageData, int messageId, 
            IEnumerable<string> profiles, CancellationTokenSource cancellation)
        {
            var profilesPositions = new ConcurrentDictionary<string, Dictionary<MarketType, PositionListData?>>();
            var failedConnection = new BlockingCollection<string>();
            var baseText = messageData.BaseText;

            Parallel.ForEach(profiles, (profileName, state) =>
            {
                // A fresh map per profile. Profiles that fail to connect still end up with an
                // empty entry in profilesPositions.
                var positionData = new ConcurrentDictionary<MarketType, PositionListData>();
                if (ProfileManager.TryGetServicesController(profileName, out ServicesController? controller) && controller.TryConnect())
                {
                    // Markets are processed in parallel. A null result from the controller becomes
                    // an empty dictionary, leaving this profile with no markets.
                    Parallel.ForEach(controller.GetPostitionsListData(cancellation) ?? new ConcurrentDictionary<MarketType, PositionListData?>(), (marketPositions, i) =>
                    {
                        MarketType marketType = marketPositions.Key;

                        // Every market gets an entry even when none of its positions are open, so
                        // it shows in the output as empty.
                        positionData.TryAdd(marketPositions.Key, new PositionListData(marketType));

                        if (cancellation.IsCancellationRequested)
                        {
                            i.Stop();
                            return;
                        }

                        foreach (var symbol in marketPositions.Value.positions)
                        {
                            foreach (var position in symbol.Value.Values)
                            {
                                // Only OPEN positions are copied; positions with any other status
                                // are dropped.
                                if (position.positionStatus == PositionStatus.OPEN)
                                {
                                    // Creates the per-symbol container the first time a symbol is
                                    // met in this market.
                                    if (!positionData[marketPositions.Key].positions.TryGetValue(position.symbol,
                                        out var value))
                                    {
                                        positionData[marketType].positions[position.symbol] = value = new();
                                    }

                                    // Entries are keyed by position side. If two open positions
                                    // for one symbol share a side, only the first one added is
                                    // kept.
                                    value.TryAdd(position.positionSide, position.UpdatePnlPosition(exchangeType));
                                }
                            }
                        }
                    });
                }
                else
                {
                    failedConnection.Add(profileName);
                }

                if (cancellation.IsCancellationRequested)
                {
                    state.Stop();
                    return;
                }

                progress++;

                // This add happens after the cancellation check, so a profile cancelled before
                // this point is never listed.
                profilesPositions
                    .TryAdd(profileName, new Dictionary<MarketType, PositionListData?>(positionData));
                lock (messageData)
                {
                    messageData.AdvancedText =
                        ChatMessages.PositionsInfo(
                            new SortedDictionary<string, Dictionary<MarketType, PositionListData?>>(profilesPositions), failedConnection, exchangeType);
                    var data = ChatMessages.AddDescription(messageData.Clone(), progress);
                    MessangerHandler.EditMessage(messageId, data, cancellation.Token);
                }
            });
        }


        /// <summary>
        /// Applies the whole autostop set to each profile and records whether each controller
        /// reported success.
        /// </summary>
        private void SetAutoStops(ConcurrentDictionary<CommandAutoStopAction.AutostopType, List<AutoStopAlgorithmData>> autoStopAlgorithmDatas, 
            ProgressBar progress, MessageData messageData, int messageId, IEnumerable<string> profiles, CancellationTokenSource cancellation)
        {
            var failedConnection = new BlockingCollection<string>();
            var baseText = messageData.BaseText;
            // A plain List is not thread-safe, so every write to it is made under the messageData
            // lock.
            List<(string, bool)> results = new List<(string, bool)>();
            Parallel.ForEach(profiles, (profileName, state) =>
            {
                // Cancellation is checked before connecting here, so a cancelled profile neither
                // connects nor advances the bar.
                if (cancellation.IsCancellationRequested)
                {
                    state.Stop();
                    return;
                }

                if (ProfileManager.TryGetServicesController(profileName, out ServicesController? controller) && controller.TryConnect())
                {
                    var result = controller.SetAutoStops(autoStopAlgorithmDatas);
                    lock (messageData)
                    {
                        results.Add((profileName, result));
                    }
                }
                else
                {
                    failedConnection.Add(profileName);
                }

                // The bar advances for both successful and failed connections, so it reaches the
                // total once all profiles have run.
                progress++;
                lock (messageData)
                {
                    messageData.AdvancedText =
                        ChatMessages.AutoStopsResult(results, failedConnection);
                    var data = ChatMessages.AddDescription(messageData.Clone(), progress);
                    MessangerHandler.EditMessage(messageId, data, cancellation.Token);
                }
            });
        }
        
        /// <summary>
        /// Adds one autostop of the given type to each profile and reports each profile's boolean
        /// result, as SetAutoStops does.
        /// </summary>
        private void AddAutoStop(AutoStopAlgorithmData autoStopAlgorithmData, CommandAutoStopAction.AutostopType autoStopAlgorithmType,
            ProgressBar progress, MessageData messageData, int messageId, IEnumerable<string> profiles, CancellationTokenSource cancellation)
        {
            var failedConnection = new BlockingCollection<string>();
            var baseText = messageData.BaseText;
            // Like SetAutoStops, the results list is only touched while the messageData lock is
            // held.
            List<(string, bool)> results = new List<(string, bool)>();
            Parallel.ForEach(profiles, (profileName, state) =>
            {
                if (cancellation.IsCancellationRequested)
                {
                    state.Stop();
                    return;
                }

                if (ProfileManager.TryGetServicesController(profileName, out ServicesController? controller) && controller.TryConnect())
                {
                    var result = controller.AddAutoStop(autoStopAlgorithmData, autoStopAlgorithmType);
                    lock (messageData)
                    {
                        results.Add((profileName, result));
                    }
                }
                else
                {
                    failedConnection.Add(profileName);
                }

                progress++;
                lock (messageData)
                {
                    messageData.AdvancedText =
                        ChatMessages.AutoStopsResult(results, failedConnection);
                    var data = ChatMessages.AddDescription(messageData.Clone(), progress);
                    MessangerHandler.EditMessage(messageId, data, cancellation.Token);
                }
            });
        }
  
    }
}
