/*
 * Connects one bot profile to a core service through a UDP client and turns the client's
 * callback-based requests into blocking calls. Most request methods first call TryConnect, then
 * register a one-shot callback or a stream subscription that pushes replies into a
 * BlockingCollection or sets a flag. They then block on Take, a cancellation token or a polling
 * loop, and release any subscription in a finally block. A background thread started by TryConnect
 * pumps the client's events about once a second while _isRunning is set. Disconnects are retried
 * up to a configured count before falling back to chat notifications and an ALERT command. Profile
 * setting edits follow a fixed sequence: fetch, BeginUpdate, modify, EndUpdate, then send the
 * resulting changed and removed options.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LiteNetLib;
using TorviNex.Commands;
using TorviNex.Commands.Managers;
using TorviNex.Commands.Messages;
using TorviNex.Messangers;
using TorviNex.Types;
using TorviNex.Types.Enums;
using LandeRo;
using LandeRo.Algorithms;
using LandeRo.Network;
using LandeRo.Types;
using LandeRo.Utils;
using Newtonsoft.Json;

namespace TorviNex.Client
{
    /// <summary>
    /// Each instance serves a single profile, and the exchange and its market count are fixed at
    /// construction.
    /// </summary>
    public sealed class ServicesController : Manager
    {
        /// <summary>
        /// 180000 ms is three minutes. It bounds how long SendToCore waits for a reply and is the
        /// deadline for SetAutoStops and AddAutoStop.
        /// </summary>
        private const int TIMEOUT = 180000; // ms.
        /// <summary>
        /// Pause before each automatic reconnect attempt in the disconnect handler.
        /// </summary>
        private const int RECONNECT_TIME_DELAY = 10000; // ms.
        private const int TIMEOUT_CHECK_CONNECTION = 600000; // ms.

        private          UDPClient                _connection;
        /// <summary>
        /// Set by TryConnect and cleared by Disconnect. It keeps the event pump loop alive and
        /// decides whether the disconnect handler may call TryConnect.
        /// </summary>
        private readonly LandeRo.Utils.AtomicBool _isRunning = new LandeRo.Utils.AtomicBool(false);
        private readonly ProfileRecord            _profile;
        private readonly ExchangeType             _exchangeType;
        /// <summary>
        /// Number of markets the exchange reports. The order and position collectors keep waiting
        /// until they hold one entry per market.
        /// </summary>
        private readonly int                      _markets;
        /// <summary>
        /// Cancels the repeating disconnect notification task. It is replaced after each cancel so
        /// that a new task starts with a fresh token.
        /// </summary>
        private          CancellationTokenSource  _cancellation = new CancellationTokenSource();
        /// <summary>
        /// Set by ShutDownCore for every action except START, so the disconnect that the core
        /// action causes neither uses up a retry nor sends notifications. It is cleared at the end
        /// of the disconnect handler.
        /// </summary>
        private volatile bool                     _isRestart;
        /// <summary>
        /// Count of reconnect attempts. It is only reset to 0 in the parameterless OnDisconnect.
        /// </summary>
        private          int                      _reconnect;
        private          Thread                   _eventThread;

        /// <summary>
        /// Reads as false before the first client is created.
        /// </summary>
        public bool IsConnected => _connection?.IsConnected ?? false;
        public ProfileRecord Profile => _profile;
        public UDPClient Connection => _connection;

        public ServicesController(ProfileRecord profile, BotController botController)
            : base(botController)
        {
            _profile       = profile;
            _exchangeType  = _profile.clientExchange;
            // The count is read once here, and later comparisons use this cached value.
            _markets       = ExchangeManager.GetExchange(_exchangeType).Markets.Count;
        }

        /// <summary>
        /// Returns true at once if already connected. Otherwise it builds a fresh UDPClient with
        /// the profile's address, port and key seed, runs it, and makes sure the pump thread is
        /// alive. It then polls the connection state.
        /// </summary>
        public bool TryConnect()
        {
            if (IsConnected) { return true; }
            // Must be set before the pump thread starts, or OnProcessEventData would see false and
            // exit immediately.
            _isRunning.Value = true;
            _connection      = new UDPClient(_profile.clientConnect2Address, _profile.clientConnect2Port, _profile.GetConnectionKeySeed())
            {
                onConnect = OnConnect,
                onDisconnect = OnDisconnect
            };
            _connection?.Run();
            // Only one pump thread is kept. A new one is created only when the old one has ended,
            // for example after Disconnect cleared _isRunning.
            if (_eventThread == null || !_eventThread.IsAlive)
            {
                _eventThread = new Thread(OnProcessEventData)
                {
                    Priority = ThreadPriority.Highest
                };

                _eventThread.Start();
            }
            LandeRo.MTLogger.Info(_profile.Name + " Client connect to Core ... ");
            // Ten checks 500 ms apart give the connection about five seconds to come up.
            for (int i = 0; i < 10 && !IsConnected; i++)
            {
                Thread.Sleep(500);
            }

            if (!IsConnected)
            {
                // A client that failed to connect in time is stopped. The next TryConnect builds a
                // new one.
                _connection?.Stop();
            }

            return IsConnected;
        }

        /// <summary>
        /// Clearing _isRunning first ends the pump loop and stops the disconnect handler from
        /// calling TryConnect after the client is stopped.
        /// </summary>
        public void Disconnect()
        {
            _isRunning.Value = false;
            if (!IsConnected) { return; }
            _connection?.Stop();
        }

        /// <summary>
        /// Sends one request chosen by the runtime type of data and blocks until the first reply
        /// arrives in waitNotification. That reply can come from the network callback, a local
        /// result, or the timeout task that posts an ERROR after TIMEOUT. The reply's text is
        /// normalised before it is returned through notification.
        /// </summary>
        public void SendToCore(NetworkData data, CancellationToken cancellationToken, CommandType commandType, out NotificationMessageData notification)
        {
            // Only the first item is ever taken. Any reply added after that is left unread.
            var waitNotification = new BlockingCollection<NotificationMessageData>();
            // This token only keeps the timeout task from starting. Once that task is sleeping,
            // cancelling does not stop it.
            var cancellation = new CancellationTokenSource();
            try
            {
                // On a failed connect the caller gets an ERROR notification immediately instead of
                // waiting for the timeout.
                if (!TryConnect())
                {
                    notification = new NotificationMessageData(NotificationCode.ERROR) { notificationCode = NotificationCode.ERROR, msgString = "Failed send data, client is not connected ..." };
                    return;
                }

                // Every branch routes replies here. The Add uses the caller's token, so a
                // cancelled caller token makes the Add throw instead of blocking.
                void NetCallback(NotificationMessageData data) 
                    => waitNotification?.Add(data, cancellationToken);
                Task.Run(() => 
                {
                    Thread.Sleep(TIMEOUT);
                    waitNotification?.Add(new NotificationMessageData(NotificationCode.ERROR) { notificationCode = NotificationCode.ERROR, msgString = "Failed to get a response" });
                }, cancellation.Token);
                // Most branches stamp this profile's exchange type onto the request before
                // sending. Every request therefore carries the controller's exchange, whatever the
                // caller set.
                switch (data)
                {
                    case OrderRequestData orderRequestData:
                        orderRequestData.exchangeType = _exchangeType;
                        _connection?.SendPlaceOrderRequest(orderRequestData, NetCallback);
                        break;
                    case OrderCancelRequestData orderCancelRequestData:
                        orderCancelRequestData.orderRequest.exchangeType = _exchangeType;
                        // The cancel request is sent as separate fields taken from the nested
                        // order request, not as the data object itself.
                        _connection?.SendCancelOrderRequest(_exchangeType, orderCancelRequestData.orderRequest.marketType, orderCancelRequestData.orderRequest.symbol, orderCancelRequestData.orderRequest.clientOrderId, NetCallback);
                        break;
                    case OrderListCancelRequestData orderListCancelRequest:
                        orderListCancelRequest.exchangeType = _exchangeType;
                        _connection?.SendCancelOrderListRequest(_exchangeType, orderListCancelRequest.cancelAll, orderListCancelRequest.orderListData, orderListCancelRequest.symbol, orderListCancelRequest.marketType, NetCallback);
                        break;
                    case PanicSellRequestData panicSellData:
                        panicSellData.exchangeType = _exchangeType;
                        _connection?.SendPanicSellRequest(_exchangeType, panicSellData.marketType, panicSellData.symbol, panicSellData.isPanicSelling, NetCallback);
                        break;
                    case ModifyLeverageRequestData modifyLeverageData:
                        modifyLeverageData.exchangeType = _exchangeType;
                        _connection?.SendModifyLeverageRequest(modifyLeverageData, NetCallback);
                        break;
                    case ModifyMarginTypeRequestData modifyMarginTypeData:
                        modifyMarginTypeData.exchangeType = _exchangeType;
                        _connection?.SendModifyMarginTypeRequest(modifyMarginTypeData, NetCallback);
                        break;
                    // Algorithm data is sent as given, without an exchange stamp.
                    case AlgorithmData algorithmData:
                        _connection?.SendAlgorithmRequest(algorithmData, NetCallback);
                        break;
                    case TransferFundsRequestData transferFundsRequest:
                        transferFundsRequest.exchangeType = _exchangeType;
                        _connection?.SendTransferFundsRequest(_exchangeType, transferFundsRequest.transferFrom, transferFundsRequest.asset, transferFundsRequest.amount, transferFundsRequest.transferTo, NetCallback);
                        break;
                    case NotificationData notificationData:
                        ChangeNotification(notificationData, NetCallback, cancellationToken);
                        break;
                    case CoreActionData coreActionData:
                        ShutDownCore(coreActionData.Action, NetCallback, cancellationToken);
                        break;
                    // The signal branch waits for no core reply. An OK is posted locally so that
                    // Take returns at once.
                    case SignalData signalData:
                        SendSignalData(signalData);
                        NetCallback(new NotificationMessageData(NotificationCode.OK) {notificationCode = NotificationCode.OK, msgString = "Send signal data"});
                        break;
                    case TPSLInfoData tpslInfoData:
                        tpslInfoData.requestExchangeType = _exchangeType;
                        // The command type picks between cancel, panic and split. Any other
                        // command type sends nothing, and the wait then ends only through the
                        // timeout error or cancellation.
                        switch (commandType)
                        {
                            case CommandType.TPSL_CANCEL:
                                _connection?.SendCancelTPSLRequest(tpslInfoData, NetCallback);
                                break;
                            case CommandType.TPSL_PANIC:
                                _connection?.SendPanicSellRequest(tpslInfoData, NetCallback);
                                break;
                            case CommandType.TPSL_SPLIT:
                                _connection?.SendSplitRequest(tpslInfoData, NetCallback);
                                break;
                        }
                        break;
                    case TPSLInfoListData tpslInfoListData:
                        tpslInfoListData.requestExchangeType = _exchangeType;
                        _connection?.SendJoinRequest(tpslInfoListData, NetCallback);
                        break;
                    // Unknown data types get an immediate local ERROR instead of waiting for the
                    // timeout.
                    default:
                        NetCallback(new NotificationMessageData(NotificationCode.ERROR) { notificationCode = NotificationCode.ERROR, msgString = "Failed function not exists ..." });
                        break;
                }

                // If the caller's token is cancelled, Take throws OperationCanceledException and
                // the finally block still runs.
                notification = waitNotification.Take(cancellationToken);
                cancellation.Cancel();
                // For example, "placed <BTC>." becomes "PLACED ˂BTC˃": angle brackets are swapped
                // for similar-looking characters, trailing dots are trimmed and the text is
                // uppercased.
                notification.msgString = notification.msgString?.Replace('<','˂').Replace('>', '˃').TrimEnd('.').ToUpper();
                MTLogger.Info($"{_profile.Name} {notification?.notificationCode} {notification?.msgString} {notification?.jsonData}");
            }
            finally
            {
                // Nulling the captured local turns any late callback and the timeout task's
                // conditional Add into no-ops once this call has returned.
                waitNotification = null;
                cancellation.Dispose();
            }
        }

        /// <summary>
        /// Fire and forget: no reply is awaited, and a failed connect simply returns without
        /// sending.
        /// </summary>
        public void SendSignalData(SignalData signalData)
        {
            if (!TryConnect()) {return;}
            signalData.exchangeType = _exchangeType;
            _connection?.SendSignalDataRequest(signalData);
            MTLogger.Info("Send signal data to " + Profile.Name);
        }

        /// <summary>
        /// Sends the core action. For any action other than SHUTDOWN, it tries to reconnect and
        /// posts OK or ERROR. It then posts OK unconditionally. Because SendToCore reads only the
        /// first item, the reconnect result decides the outcome for those actions, and the final OK
        /// decides it for SHUTDOWN.
        /// </summary>
        private void ShutDownCore(CoreServiceCommand action, Action<NotificationMessageData> callback, CancellationToken cancellationToken)
        {
            _isRestart = action != CoreServiceCommand.START;
            _connection?.ShutdownCore(action);
            if (action != CoreServiceCommand.SHUTDOWN)
            {
                // All the work is in the loop condition: up to four TryConnect calls of about five
                // seconds each, stopping early on success or cancellation.
                for (int i = 0; i < 4 && !cancellationToken.IsCancellationRequested && !TryConnect(); i++) { }

                // TryConnect returns at once when already connected, so this check costs nothing
                // after a successful loop.
                if (TryConnect() && !cancellationToken.IsCancellationRequested)
                {
                    callback(new NotificationMessageData(NotificationCode.OK) { notificationCode = NotificationCode.OK });
                }
                else
                {
                    // The constructor code is OK, but the initializer overrides notificationCode
                    // to ERROR.
                    callback(new NotificationMessageData(NotificationCode.OK) { notificationCode = NotificationCode.ERROR, msgString = "Failed to connect" });
                }
            }
            callback(new NotificationMessageData(NotificationCode.OK) { notificationCode = NotificationCode.OK });
        }

        /// <summary>
        /// Fetches the current profile settings, waits for them, copies the requested notification
        /// and Telegram fields into a copy, and sends only the differences that EndUpdate produces.
        /// Every outcome is reported through the callback.
        /// </summary>
        private void ChangeNotification(NotificationData data, Action<NotificationMessageData> callback, CancellationToken cancellationToken)
        {
            var waitProfileSetting = new BlockingCollection<ProfileSettings>();
            ProfileSettings profileSettings = null;
            try
            {
                _connection.SendGetCurrentProfileSettingsRequest(i =>
                {
                    if (!i.IsSucceeded)
                    {
                        LandeRoUtils.MTLog(MTLogLevel.ERROR, _profile.Name + " Error getting profile settings: '" + i.ErrorMessage + "'");
                        // A null is posted on failure so that the Take below returns instead of
                        // blocking until cancelled. It is turned into an ERROR reply below.
                        waitProfileSetting?.Add(null);
                        return;
                    }

                    // The settings are copied into a new concurrent dictionary, so edits apply
                    // only to this local ProfileSettings.
                    waitProfileSetting?.Add(new ProfileSettings(new ConcurrentDictionary<string, string>(i.Settings)));

                });
                profileSettings = waitProfileSetting.Take(cancellationToken);
                if (profileSettings == null)
                {
                    callback(new NotificationMessageData(NotificationCode.OK) { notificationCode = NotificationCode.ERROR,
                                                                                   msgString = _profile.Name + " Failed read ProfileSettingsData ..." });
                    return;
                }

                // When the stored settings already match, OK is posted first. The update below
                // still runs, but SendToCore has already taken this OK as its result.
                if (data.Compare(profileSettings)) 
                {
                    callback(new NotificationMessageData(NotificationCode.OK) { notificationCode = NotificationCode.OK });
                }
                // Edits between BeginUpdate and EndUpdate are collected. EndUpdate's result
                // decides whether an update request is sent or "Bad request" is reported.
                profileSettings.BeginUpdate();
                // The two flags gate independent groups, so one request may change notification
                // toggles, Telegram fields, both or neither.
                if (data.IsNotification)
                {
                    profileSettings.NotificationsEmulationEnabled = data.NotificationsEmulationEnabled;
                    profileSettings.NotificationsSendOrderFilled = data.NotificationsSendOrderFilled;
                    profileSettings.NotificationsSendUserNotification = data.NotificationsSendUserNotification;
                    profileSettings.NotificationsSendAlgorithmNotification = data.NotificationsSendAlgorithmNotification;
                    profileSettings.NotificationsSendPerformanceAlerts = data.NotificationsSendPerformanceAlerts;
                    profileSettings.NotificationsSendReportNotification = data.NotificationsSendReportNotification;
                    profileSettings.NotificationsSendReportHourNotification = data.NotificationsSendReportHourNotification;
                    profileSettings.NotificationsSendBanNotification = data.NotificationsSendBanNotification;
                    profileSettings.NotificationsSendLicenseNotification = data.NotificationsSendLicenseNotification;
                    profileSettings.NotificationsSendUpdateNotification = data.NotificationsSendUpdateNotification;
                    profileSettings.NotificationsSendListingNotification = data.NotificationsSendListingNotification;
                    profileSettings.NotificationsSendLeverageNotification = data.NotificationsSendLeverageNotification;
                }

                if (data.IsTelegramEnabled)
                {
                    profileSettings.NotificationsTelegramIsEnabled = data.NotificationsTelegramIsEnabled;
                    profileSettings.NotificationsTelegramChatId = data.NotificationsTelegramChatId;
                    profileSettings.NotificationsTelegramUseCustomBot = data.NotificationsTelegramUseCustomBot;
                    profileSettings.NotificationsTelegramCustomBotToken = data.NotificationsTelegramCustomBotToken;
                }
                if (profileSettings.EndUpdate(out var updatedOptions, out var removedOptions, false))
                {
                    // The reply's IsSucceeded picks OK or ERROR, and its ErrorMessage is passed on
                    // as the text.
                    _connection.SendUpdateProfileSettingsRequest(_profile.Name, updatedOptions, removedOptions, by =>
                    {
                        callback(new NotificationMessageData(NotificationCode.OK) { notificationCode = by.IsSucceeded ? NotificationCode.OK : NotificationCode.ERROR,
                                                                                                                                                         msgString = by .ErrorMessage });
                    });
                }
                else
                {
                    callback(new NotificationMessageData(NotificationCode.OK) { notificationCode = NotificationCode.ERROR, msgString = "Bad request" });
                }
            }
            finally
            {
                // Nulling the captured local makes a callback that fires after this method returns
                // skip its Add.
                waitProfileSetting = null;
                profileSettings = null;
                GC.Collect();
            }
        }

        /// <summary>
        /// Subscribes to the exchange's UDS stream and collects order lists until there is one per
        /// market. Returns null if connecting fails. Take throws if the token is cancelled, and the
        /// subscription is released either way.
        /// </summary>
        public ConcurrentDictionary<MarketType, OrderListData> GetOrdersListData(CancellationTokenSource cancellation)
        {
            BlockingCollection<OrderListData> waitOrderListData = new BlockingCollection<OrderListData>();
            ConcurrentDictionary<MarketType, OrderListData> waitOrderData = new ConcurrentDictionary<MarketType, OrderListData>();
            OrderListData data;
            int subscriberID = -1;
            try
            {
                if (TryConnect())
                {
                    subscriberID = _connection.SendUDSSubscribe(_exchangeType, (_, networkData) =>
                    {
                        // Aggregate MarketType.ALL lists are skipped so that the distinct key
                        // count can reach _markets.
                        if (networkData is OrderListData orderListData && orderListData.marketType != MarketType.ALL)
                        {
                            waitOrderListData.Add(orderListData);
                        }
                    });

                    while(waitOrderData.Count != _markets)
                    {
                        data = waitOrderListData.Take(cancellation.Token);
                        // TryAdd keeps the first list received for each market. Repeats for that
                        // market are ignored until all markets arrive.
                        waitOrderData.TryAdd(data.marketType, data);
                    }
                    
                    return waitOrderData;
                }
            }
            finally
            {
                // -1 means no subscription was made, so there is nothing to release.
                if (subscriberID != -1)
                {
                    data = null;
                    waitOrderData = null;
                    waitOrderListData = null;
                    _connection.SendUDSUnsubscribe(ref subscriberID, _exchangeType);
                }
            }

            return null;
        }
        
        /// <summary>
        /// Collects one position list per market from AccountInfoData messages on the UDS stream.
        /// Returns null when not connected.
        /// </summary>
        public ConcurrentDictionary<MarketType, PositionListData> GetPostitionsListData(CancellationTokenSource cancellation)
        {
            PositionListData posList;
            ConcurrentDictionary<MarketType, PositionListData> posListData = new ConcurrentDictionary<MarketType, PositionListData>();
            var waitPositionListData = new BlockingCollection<PositionListData>();
            int subscriberId = -1;
            try
            {
                if (TryConnect())
                {
                    subscriberId = _connection.SendUDSSubscribe(_exchangeType, (_, networkData) =>
                    {
                        if (networkData is AccountInfoData info)
                        {
                            waitPositionListData?.Add(info.positionList);
                        }
                    });

                    while (posListData.Count != _markets)
                    {
                        posList = waitPositionListData?.Take(cancellation.Token);
                        // AddOrUpdate keeps the newest list per market while waiting. If market A
                        // arrives twice before market B, the map holds A's second list, and the
                        // loop ends once _markets distinct markets are present.
                        posListData.AddOrUpdate(posList.marketType, posList, (key, value) => posList);
                    }
                    return posListData;
                }

                return null;
            }
            finally
            {
                if (subscriberId != -1)
                {
                    _connection.SendUDSUnsubscribe(ref subscriberId, _exchangeType);
                    posList = null;
                    waitPositionListData = null;
                    posListData = null;
                }
            }
        }

        /// <summary>
        /// Builds, per market, the set of symbols that have either an OPEN position or a TPSL
        /// entry. It waits for one TPSL list and one position list per market. An empty map is
        /// returned if connecting fails.
        /// </summary>
        public ConcurrentDictionary<MarketType, HashSet<string>> GetSeymbolsPostitionsListData(CancellationTokenSource cancellation)
        {
            var waitPositionListData = new BlockingCollection<PositionListData>();
            var waitTPSLInfoListData = new BlockingCollection<TPSLInfoListData>();
            var posListData = new ConcurrentDictionary<MarketType, PositionListData>();
            var positionsList = new ConcurrentDictionary<MarketType, HashSet<string>>();
            // Both ids are passed to the unsubscribe calls in the finally block on every path.
            int positionSubscriber = 0;
            int tpslSubscriber = 0;

            try
            {
                if (TryConnect())
                {
                    positionSubscriber = _connection.SendUDSSubscribe(_exchangeType, (_, data) =>
                    {
                        if (data is AccountInfoData info)
                        {
                            waitPositionListData?.Add(info.positionList);
                        }
                    });
                    tpslSubscriber = _connection.SendAlgorithmTPSLsSubscribe(data =>
                    {
                        waitTPSLInfoListData?.Add(data);
                    });

                    // The TPSL list is taken first. The position subscription keeps queuing
                    // messages in the meantime.
                    var tpslData = waitTPSLInfoListData.Take(cancellation.Token);

                    while (posListData.Count != _markets)
                    {
                        var posListInfo= waitPositionListData.Take(cancellation.Token);
                        posListData.TryAdd(posListInfo.marketType, posListInfo);
                    }

                    if (posListData != null)
                    {
                        // Each parallel iteration creates and fills the set for its own market key
                        // only, so no HashSet is written by two threads. The outer map is
                        // concurrent.
                        Parallel.ForEach(posListData, marketPositions =>
                        {
                            positionsList.TryAdd(marketPositions.Key, new HashSet<string>());
                            foreach (var positionsSymbol in marketPositions.Value.positions)
                            {
                                foreach (var posInfo in positionsSymbol.Value)
                                {
                                    // Positions are nested: symbol, then inner entries whose Value
                                    // holds the position. Only entries with OPEN status contribute
                                    // their symbol.
                                    if (posInfo.Value.positionStatus == PositionStatus.OPEN &&
                                        !positionsList[marketPositions.Key].Contains(posInfo.Value.symbol))
                                    {
                                        positionsList[marketPositions.Key].Add(posInfo.Value.symbol);
                                    }
                                }
                            }
                        });
                    }
                    if (tpslData != null)
                    {
                        foreach (var item in tpslData.infoData)
                        {
                            // TryAdd creates a set for a market that had no open positions. If the
                            // market already has a set, the symbol is merged into it.
                            if (!positionsList.TryAdd(item.marketType, new HashSet<string> { item.symbol }))
                            {
                                if (!positionsList[item.marketType].Contains(item.symbol))
                                {
                                    positionsList[item.marketType].Add(item.symbol);
                                }
                            }
                        }
                    }

                    return positionsList;
                }

                return new ConcurrentDictionary<MarketType, HashSet<string>>();
            }
            finally
            {
                _connection?.SendAlgorithmTPSLsUnsubscribe(ref tpslSubscriber);
                _connection?.SendUDSUnsubscribe(ref positionSubscriber, _exchangeType);
                positionsList = null;
                posListData = null;
                waitTPSLInfoListData = null;
                waitPositionListData = null;
            }
        }

        /// <summary>
        /// Waits for one AccountInfoData per wallet market of the exchange. Returns null if not
        /// connected or if the stream delivered a null message. Take throws on cancellation.
        /// </summary>
        public ConcurrentDictionary<MarketType, AccountInfoData> GetBalanceData(CancellationTokenSource cancellation)
        {
            bool cancel;
            BlockingCollection<AccountInfoData> waitBalance;
            int balanceSubscriber = -1;
       
            try
            {
                if (TryConnect())
                {
                    cancel = false;
                    ConcurrentDictionary<MarketType, AccountInfoData> balances = new ConcurrentDictionary<MarketType, AccountInfoData>();
                    waitBalance = new BlockingCollection<AccountInfoData>();
                    balanceSubscriber = _connection.SendUDSSubscribe(_exchangeType, (_, data) =>
                    {
                        // A null message only sets the flag. The loop sees it before its next
                        // Take, so a Take already blocking returns only when another item or the
                        // cancellation arrives.
                        if (data == null) { cancel = true; return;}
                        // Only wallet market types are queued, which matches the wallet count the
                        // loop waits for.
                        if (data is AccountInfoData info && ExchangeManager.GetExchange(_exchangeType).Wallets.Contains(info.marketType))
                        {
                            waitBalance.TryAdd(info);
                        }
                    });

                    while (balances.Count != ExchangeManager.GetExchange(_exchangeType).Wallets.Count)
                    {
                        if(cancel) { return null; }
                        var balance = waitBalance.Take(cancellation.Token);
                        balances.TryAdd(balance.marketType, balance);
                    }
                    
                    return balances;
                }

                return null;
            }
            finally
            {
                if (balanceSubscriber != -1)
                {
                    _connection.SendUDSUnsubscribe(ref balanceSubscriber, _exchangeType);
                }
            }
        }

        /// <summary>
        /// Sends one report request and returns the first reply. The only limit on the wait is the
        /// cancellation token.
        /// </summary>
        public ReportListData GetReports(ReportRequestData request, CancellationTokenSource cancellation)
        {
            if (!TryConnect()) { return null;}
            BlockingCollection<ReportListData> reportListData = new BlockingCollection<ReportListData>();
            _connection.SendReportListRequest(request, reports =>
            {
                reportListData.Add(reports);
            });

            return reportListData.Take(cancellation.Token);
        }

        /// <summary>
        /// Returns the first TPSL list delivered after subscribing, or null if connecting fails.
        /// </summary>
        public TPSLInfoListData GetTPSLInfoListData(CancellationTokenSource cancellation)
        {
            BlockingCollection<TPSLInfoListData> tpslInfoListData = null;
            int tpslSubscriber = -1;
            try
            {
                if (TryConnect())
                {
                    tpslInfoListData = new BlockingCollection<TPSLInfoListData>();
                    tpslSubscriber = _connection.SendAlgorithmTPSLsSubscribe(data =>
                    {
                        tpslInfoListData?.Add(data);
                    });
                    return tpslInfoListData?.Take(cancellation.Token);
                }

                return null;
            }
            finally
            {
                if (tpslSubscriber != -1)
                {
                    _connection.SendAlgorithmTPSLsUnsubscribe(ref tpslSubscriber);
                    tpslInfoListData = null;
                }
            }
        }

        /// <summary>
        /// Returns the first algorithm list result that is not a config list and has a non-null
        /// list. Other messages on the subscription are ignored.
        /// </summary>
        public List<AlgorithmData> GetAlgorithmsData(CancellationTokenSource cancellation)
        {
            BlockingCollection<List<AlgorithmData>> algorithms = null;
            int subscriberID = -1;

            try
            {
                if (TryConnect())
                {
                    algorithms = new BlockingCollection<List<AlgorithmData>>();
                    subscriberID = _connection.SendAlgorithmsSubscribe((type, networkData) =>
                    {
                        if (type == NetworkMessageType.ALGORITHM_LIST_RESULT)
                        {
                            if (networkData is AlgorithmListData data)
                            {
                                if (data.isConfigList) { return; }
                                if (data.algorithms != null)
                                {
                                    algorithms?.Add(data.algorithms);
                                }
                            }
                        }
                    });

                    return algorithms?.Take(cancellation.Token);
                }
            }
            finally
            {
                if (subscriberID != -1)
                {
                    _connection.SendAlgorithmsUnsubscribe(ref subscriberID);
                    algorithms = null;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first core status message for this exchange, or null when not connected.
        /// </summary>
        public CoreStatusData GetCoreStatusData(CancellationTokenSource cancellation)
        {
            BlockingCollection<CoreStatusData> coreStatusData = new BlockingCollection<CoreStatusData>();
            int subscriberID = -1;

            try
            {
                if (TryConnect())
                {
                    subscriberID = _connection.SendCoreStatusSubscribe(_exchangeType, (_, data) =>
                    {
                        if (data is CoreStatusData statusData)
                        {
                            coreStatusData.Add(statusData);
                        }
                    });
                    return coreStatusData.Take(cancellation.Token);
                }

                return null;
            }
            finally
            {
                if (subscriberID != -1)
                {
                    _connection.SendCoreStatusUnsubscribe(ref subscriberID, _exchangeType);
                    coreStatusData = null;
                }
            }
        }

        /// <summary>
        /// Reads both autostop filter lists from the profile settings JSON. It polls a flag every
        /// 64 ms. On cancellation it returns the dictionary as it stands, which may still be empty.
        /// </summary>
        public Dictionary<CommandAutoStopAction.AutostopType, List<AutoStopAlgorithmData>> GetAutostopsData(CancellationTokenSource cancellation)
        {
            bool canGetResult;
            var autoStops = new Dictionary<CommandAutoStopAction.AutostopType, List<AutoStopAlgorithmData>>();

            try
            {
                if (TryConnect())
                {
                    canGetResult = false;
                    _connection.SendGetCurrentProfileSettingsRequest(data =>
                    {
                        var profileSettings = new ProfileSettings(new ConcurrentDictionary<string, string>(data.Settings));

                        autoStops[CommandAutoStopAction.AutostopType.ON_BALANCE] =
                            JsonConvert.DeserializeObject<List<AutoStopAlgorithmData>>(profileSettings
                                .AutoStopAlgorithmBalanceFilters);
                        autoStops[CommandAutoStopAction.AutostopType.ON_REPORT] =
                            JsonConvert.DeserializeObject<List<AutoStopAlgorithmData>>(
                                profileSettings.AutoStopAlgorithmReportsFilters);

                        // The flag is raised only after both entries are written, so a normal
                        // return holds both lists.
                        canGetResult = true;
                    });
                    while (!canGetResult)
                    {
                        if (cancellation.IsCancellationRequested) { return autoStops;}
                        Thread.Sleep(64);
                    }
                    return autoStops;

                }

                return null;
            }
            finally
            {
                autoStops = null;
            }
        }

        /// <summary>
        /// Calls the client's ProcessEventData about once a second until _isRunning is cleared. The
        /// loop reads the AtomicBool through its conversion to bool.
        /// </summary>
        private void OnProcessEventData()
        {
            while (_isRunning)
            {
                _connection?.ProcessEventData();
                Thread.Sleep(1000);
            }
        }

        private void OnConnect(NetPeer peer)
        {
            MTLogger.Info($"State:{peer?.ConnectionState} {IsConnected} IP:{peer} Connection id:{_connection?.ConnectionInfo.connectionId}");
        }
        
        /// <summary>
        /// Retries while no restart is in progress and fewer than CountAttemptsConnect attempts
        /// have been made. Each retry waits 10 s and calls TryConnect only if still running. For
        /// example, with a limit of 3 the first three disconnects retry and the fourth falls
        /// through to the notification path, which resets the count.
        /// </summary>
        private void OnDisconnect(NetPeer peer, DisconnectInfo info)
        {
            MTLogger.Info($"State:{peer?.ConnectionState} {IsConnected} IP:{peer} Connection id:{_connection?.ConnectionInfo.connectionId}");
            
            if (!_isRestart && _reconnect < FileConfig.CountAttemptsConnect)
            {
                Interlocked.Increment(ref _reconnect);
                Thread.Sleep(RECONNECT_TIME_DELAY);
                MTLogger.Info($"Profile: {Profile.Name}, reconnect: {_reconnect}");
                if (_isRunning) { TryConnect(); }
            }
            else
            {
                // _isRestart is still set at this point when a core action caused the disconnect,
                // so the call below returns without notifying.
                OnDisconnect();
            }
            
            // Cleared so that only the first disconnect after a core action is exempt from retries
            // and notifications.
            _isRestart = false;
        }

        /// <summary>
        /// Resets the attempt count, then, if core connection notifications are enabled, cancels
        /// any earlier notifier and notifies. A delay of 0 sends one message. A positive delay
        /// starts a loop that sends a message and reconnects each period until connected or
        /// cancelled. A negative delay sends nothing. The ALERT command is set in all enabled
        /// cases.
        /// </summary>
        private void OnDisconnect()
        {
            _reconnect = 0;
            if (FileConfig == null || (_isRestart is true)) { return; }
            if (FileConfig.UseCoreConnectionNotification)
            {
                // Cancelling first makes an earlier repeating loop stop at its next check, before
                // a new one starts with the new token.
                _cancellation.Cancel();
                _cancellation = new CancellationTokenSource();
                if (FileConfig.TimeNotificationDelay == 0)
                {
                    MessangerHandler?.SendNotification(ChatMessages.DisconnectMessage(Profile.Name));
                }
                else if (FileConfig.TimeNotificationDelay > 0)
                {
                    Task.Run(() =>
                    {
                        do
                        {
                            MessangerHandler?.SendNotification(ChatMessages.DisconnectMessage(Profile.Name));
                            // _reconnect was reset to 0 at the top of this method, so that is the
                            // value passed here.
                            _connection?.Reconnect(_profile.clientConnect2Address, _profile.clientConnect2Port, _profile.GetConnectionKeySeed(), _reconnect);
                            // TimeNotificationDelay is in seconds. A value of 30 repeats the
                            // message and reconnect every 30 000 ms.
                            Thread.Sleep(FileConfig.TimeNotificationDelay * 1000);
                        } while (!IsConnected && !_cancellation.IsCancellationRequested);
                    }, _cancellation.Token);
                }

                CommandsManager?.SetCurrentCommand(CommandType.ALERT);
            }
        }

        /// <summary>
        /// Ends the repeating disconnect loop at its next check.
        /// </summary>
        public void StopNotification() => _cancellation?.Cancel();

        /// <summary>
        /// The result of the update is ignored.
        /// </summary>
        public void SetCurrentProfileSettings(ProfileSettings profileSettings)
        {
            SetCurrentProfileSettings(profileSettings, _ => { });
        }

        /// <summary>
        /// When EndUpdate returns true, the changed and removed options are sent and the reply's
        /// success is reported. When it returns false, nothing is sent and true is reported.
        /// </summary>
        private void SetCurrentProfileSettings(ProfileSettings profileSettings, Action<bool> onResult)
        {
            if (profileSettings.EndUpdate(out var updatedOptions, out var removedOptions, false))
            {
                _connection.SendUpdateProfileSettingsRequest("", updatedOptions, removedOptions, response =>
                {
                    onResult(response.IsSucceeded);
                });
            }
            else
            {
                onResult(true);
            }
        }

        /// <summary>
        /// Fetches the settings, replaces each filter list that is present in the map, and writes
        /// the changes back. Types absent from the map keep their stored value. Returns false on a
        /// failed read, a serialization exception, a failed update, or no answer within TIMEOUT.
        /// </summary>
        public bool SetAutoStops(ConcurrentDictionary<CommandAutoStopAction.AutostopType, List<AutoStopAlgorithmData>> autoStopAlgorithms)
        {
            bool result = true;
            bool anyAnswer = false;

            _connection.SendGetCurrentProfileSettingsRequest(settings =>
            {
                if (!settings.IsSucceeded)
                {
                    result = false;
                    anyAnswer = true;
                    return;
                }
                var profileSettings = new ProfileSettings(new ConcurrentDictionary<string, string>(settings.Settings));
                profileSettings.BeginUpdate();
                try
                {
                    if (autoStopAlgorithms.TryGetValue(CommandAutoStopAction.AutostopType.ON_BALANCE,
                            out var newBalanceAutostops))
                    {
                        profileSettings.AutoStopAlgorithmBalanceFilters =
                            JsonConvert.SerializeObject(newBalanceAutostops);
                    }

                    if (autoStopAlgorithms.TryGetValue(CommandAutoStopAction.AutostopType.ON_REPORT,
                            out var newReportAutostops))
                    {
                        profileSettings.AutoStopAlgorithmReportsFilters = JsonConvert.SerializeObject(newReportAutostops);
                    }
                }
                catch (Exception exception)
                {
                    MTLogger.Error(exception, "UpdateCoreProfileSettings action failed with exception");
                    // After an exception the update is cancelled but still passed on. Because
                    // result is already false, the outcome stays false whatever the write reports.
                    profileSettings.CancelUpdate();
                    result = false;
                }
                SetCurrentProfileSettings(profileSettings, ok =>
                {
                    result = result && ok;
                    anyAnswer = true;
                });
            });
            
            // The caller blocks for at most three minutes, checking every 64 ms.
            var deadline = DateTime.UtcNow.AddMilliseconds(TIMEOUT);
            while (!anyAnswer && DateTime.UtcNow < deadline)
            {
                Thread.Sleep(64);
            }

            return anyAnswer && result;
        }

        /// <summary>
        /// Adds or replaces one autostop in the list for the given type. Any entry with the same id
        /// is removed and the new one is appended, so ids [1,2,3] with 2 re-added become [1,3,2].
        /// Success and timeout rules match SetAutoStops.
        /// </summary>
        public bool AddAutoStop(AutoStopAlgorithmData autoStopAlgorithm, CommandAutoStopAction.AutostopType autostopType)
        {
            bool result = true;
            bool anyAnswer = false;

            _connection.SendGetCurrentProfileSettingsRequest(settings =>
            {
                if (!settings.IsSucceeded)
                {
                    result = false;
                    anyAnswer = true;
                    return;
                }
                var profileSettings = new ProfileSettings(new ConcurrentDictionary<string, string>(settings.Settings));
                profileSettings.BeginUpdate();
                try
                {
                    var autoStopStr = autostopType == CommandAutoStopAction.AutostopType.ON_BALANCE
                        ? profileSettings.AutoStopAlgorithmBalanceFilters
                        : profileSettings.AutoStopAlgorithmReportsFilters;
                    var autoStops =
                        JsonConvert.DeserializeObject<List<AutoStopAlgorithmData>>(autoStopStr) ??
                        new List<AutoStopAlgorithmData>();
                    // Only the first matching id is removed. The break leaves the loop right after
                    // the removal, before the enumerator would advance over the changed list.
                    foreach (var item in autoStops)
                    {
                        if (item.id == autoStopAlgorithm.id)
                        {
                            autoStops.Remove(item);
                            break;
                        }
                    }

                    autoStops.Add(autoStopAlgorithm);

                    // Types other than the two handled cases serialise nothing.
                    switch (autostopType)
                    {
                        case CommandAutoStopAction.AutostopType.ON_BALANCE:
                            profileSettings.AutoStopAlgorithmBalanceFilters =
                                JsonConvert.SerializeObject(autoStops);
                            break;
                        case CommandAutoStopAction.AutostopType.ON_REPORT:
                            profileSettings.AutoStopAlgorithmReportsFilters =
                                JsonConvert.SerializeObject(autoStops);
                            break;
                    }
                }
                catch (Exception exception)
                {
                    MTLogger.Error(exception, "UpdateCoreProfileSettings action failed with exception");
                    profileSettings.CancelUpdate();
                    result = false;
                }

                SetCurrentProfileSettings(profileSettings, ok =>
                {
                    result = result && ok;
                    anyAnswer = true;
                });
            });

            // Same three-minute wait, polled every 64 ms, as in SetAutoStops.
            var deadline = DateTime.UtcNow.AddMilliseconds(TIMEOUT);
            while (!anyAnswer && DateTime.UtcNow < deadline)
            {
                Thread.Sleep(64);
            }

            return anyAnswer && result;
        }
    }
}
