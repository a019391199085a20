/*
 * Client side of a request, reply and subscription protocol carried over LiteNetLib UDP. Each
 * outgoing call builds a NetworkMessage with a request ID, packs and encrypts it, sends it
 * reliable-ordered on a channel, and stores the caller's callback in a per-result-type dictionary
 * keyed by that ID. Incoming data reaches callbacks only through two queues, important and
 * ordinary, which the owner drains by calling ProcessEventData. Each queued item is dispatched by
 * message type and request ID. Peer events arrive on the network thread and share state with
 * callers through volatile fields.
 */
using LiteNetLib;
using LiteNetLib.Utils;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;
using LandeRo.EventDatas;
using LandeRo.Network;
using LandeRo.Structs;
using LandeRo.Types;
using LandeRo.Utils;
using static LandeRo.Utils.LandeRoUtils;

namespace LandeRo
{
    /// <summary>
    /// Owns one NetManager and one peer. The constructor starts the manager and begins connecting,
    /// so no separate connect call is needed. Run only reconnects when the peer is missing or
    /// disconnected. Every Send goes through the current _netPeer field, which Reconnect replaces,
    /// so a send after a reconnect goes to the newest peer.
    /// </summary>
    public class UDPClient
    {
        private const long EventDataProcessTimeBudget = 20; // Maximum processing time for self (event) data before waiting for the next tick
        private const long ImportantEventDataProcessTimeBudget = 80; // Maximum processing time for important (event) data
        /// <summary>
        /// Budget is the base times max(1, pending / 500), using integer division on the count
        /// taken when a pass starts. 499 pending gives ×1. 1000 gives ×2. 2600 gives ×5, so an
        /// important backlog of 2600 may run 400 ms in one pass, and an ordinary one of 2600 may
        /// run 100 ms.
        /// </summary>
        private const long eventCountThreshold = 500; // Threshold for calculating the budget multiplier

        public string Address { get; }
        public int Port { get; }
        public string ConnectionKeySeed { get; }
        /// <summary>
        /// Snapshot of both queue lengths, important first. Producers enqueue from other threads,
        /// so the numbers can be stale as soon as they are read.
        /// </summary>
        public (int importantCount, int othersCount) EventCount => (_importantEventDataQueue.Count, _eventDataQueue.Count);
        /// <summary>
        /// These delegates are invoked from ProcessMessageData, on whichever thread calls
        /// ProcessEventData, not on the network thread. They are volatile so an assignment made on
        /// one thread is seen by the dispatching thread. A null delegate means the event is
        /// skipped.
        /// </summary>
        public volatile Action<NetPeer> onConnect;
        public volatile Action<NetPeer, DisconnectInfo> onDisconnect;
        /// <summary>
        /// Unlike the other delegates, this one fires synchronously inside Reconnect on the
        /// caller's thread, right after the new connect attempt has been issued.
        /// </summary>
        public volatile Action<string, int, int> onReconnectStart;
        public volatile Action<ConnectionInfoData> onConnectionInfoResult;
        public volatile Action onCoreRestartNotification;
        /// <summary>
        /// Receives both queues and, later, the net manager and current peer. The constructor and
        /// Reconnect keep its NetPeer in step with _netPeer.
        /// </summary>
        private readonly ClientMessageProcessor _msgProcessor;
        private readonly UDPListener _listener;
        private readonly NetManager _netManager;
        /// <summary>
        /// Replaced by every Reconnect. Run treats null and Disconnected alike as a reason to
        /// connect again.
        /// </summary>
        private volatile NetPeer _netPeer;
        private volatile int _requestID;
        /// <summary>
        /// Atomic pre-increment, so concurrent senders get distinct IDs and the first ID handed out
        /// is 1. Each read consumes an ID, so a message must read it exactly once. Past
        /// int.MaxValue the counter wraps to negative values.
        /// </summary>
        private int NextRequestID => Interlocked.Increment(ref _requestID);
        /// <summary>
        /// Written by the peer-connected and peer-disconnected handlers on the LiteNetLib thread
        /// and read by callers through IsConnected. It reflects the transport state, not whether
        /// connection info has arrived.
        /// </summary>
        private volatile bool _isConnected;
        public bool IsConnected => _isConnected;
        /// <summary>
        /// Becomes true only after a CONNECTION_INFO_RESULT carrying an id above zero has been
        /// dispatched. The initial value of -1 keeps it false until then.
        /// </summary>
        public bool HasConnectionId => ConnectionInfo.connectionId > 0;
        /// <summary>
        /// One Stopwatch serves both drain passes. ProcessEventData restarts it before each pass,
        /// so the two passes should not run concurrently with each other or with a direct
        /// ProcessOtherEventData call.
        /// </summary>
        private readonly Stopwatch _stopwatch;

        /// <summary>
        /// FIFO queues filled by the message processor and by the peer handlers. Each pass drains
        /// the important queue first with a fourfold base budget, then the ordinary one.
        /// </summary>
        private readonly ConcurrentQueue<EventData> _eventDataQueue = new();
        private readonly ConcurrentQueue<EventData> _importantEventDataQueue = new();
        /// <summary>
        /// Maps the request ID of each active subscription to the subscribe message type that
        /// created it. It is set only after a successful send and removed on unsubscribe. One-shot
        /// requests never appear here.
        /// </summary>
        public readonly ConcurrentDictionary<int, NetworkMessageType> _subscriptions = new();

        /// <summary>
        /// Each dictionary maps request ID to callback, and ProcessMessageData picks the dictionary
        /// by incoming message type. Some are shared by several senders. Trade callbacks come from
        /// both subscriptions and SendTradesRequest. Kline callbacks come from both subscriptions
        /// and kline list requests.
        /// </summary>
        private readonly ConcurrentDictionary<int, Action<DepthUpdateData>> _depthUpdateCallbacks = new();
        private readonly ConcurrentDictionary<int, Action<TradeListData>> _tradeUpdateCallbacks = new();
        private readonly ConcurrentDictionary<int, Action<KlineListData>> _klineUpdateCallbacks = new();
        private readonly ConcurrentDictionary<int, Action<LiveMarketListData>> _liveMarketUpdateCallbacks = new();
        private readonly ConcurrentDictionary<int, Action<MarkPriceUpdateData>> _markPriceUpdateCallbacks = new();

        /// <summary>
        /// These take the message type plus untyped NetworkData because one callback receives
        /// several result types. The exchange-info dictionary also holds ticker subscriptions.
        /// </summary>
        private readonly ConcurrentDictionary<int, Action<NetworkMessageType, NetworkData>> _UDSUpdateCallbacks = new();
        private readonly ConcurrentDictionary<int, Action<NetworkMessageType, NetworkData>> _exchangeInfoCallbacks = new();

        /// <summary>
        /// The most widely shared dictionary. Nearly every one-shot command stores its callback
        /// here, and both ORDER_RESULT and NOTIFICATION_MESSAGE events with a matching ID reach it.
        /// Entries are looked up, not removed, on dispatch.
        /// </summary>
        private readonly ConcurrentDictionary<int, Action<NotificationMessageData>> _notificationCallbacks = new();

        private readonly ConcurrentDictionary<int, Action<ReportListData>> _reportListCallbacks = new();
        private readonly ConcurrentDictionary<int, Action<ReportsFieldData>> _reportsFieldCallbacks = new();
        private readonly ConcurrentDictionary<int, Action<TickerPrice24ListData>> _tickerPrice24ListCallbacks = new();

        private readonly ConcurrentDictionary<int, Action<NetworkMessageType, NetworkData>> _coreStatusDataCallbacks = new();
        private readonly ConcurrentDictionary<int, Action<NetworkMessageType, NetworkData>> _algorithmsCallbacks = new();
        private readonly ConcurrentDictionary<int, Action<TPSLInfoListData>> _algorithmTPSLsCallbacks = new();
        private readonly ConcurrentDictionary<int, Action<NetworkMessageType, TriggerRequestData>> _triggersCallbacks = new();
        /// <summary>
        /// Profile-settings and dust callbacks are removed on their first matching result, so each
        /// fires at most once. The other dictionaries keep their entries after dispatch.
        /// </summary>
        private readonly ConcurrentDictionary<int, Action<ProfileSettingsData>> _profileSettingsCallbacks = new();
        private readonly ConcurrentDictionary<int, Action<ArchiveData>> _archiveCallbacks = new();
        private readonly ConcurrentDictionary<int, Action<AlgorithmProfilingData>> _algorithmProfilingDataCallbacks = new();
        private readonly ConcurrentDictionary<int, Action<DepositRequestData>> _depositRequestCallbacks = new();
        private readonly ConcurrentDictionary<int, Action<TradingPerformanceListData>> _tradingPerformanceCallbacks = new();
        private readonly ConcurrentDictionary<int, Action<DustResultData>> _dustRequestCallbacks = new();
        private readonly ConcurrentDictionary<int, Action<ReportListData>> _marketLiveAlgorithmsRequestCallbacks = new();
        private readonly ConcurrentDictionary<int, Action<ReportListData>> _autoStopsAlgorithmsRequestCallbacks = new();
        /// <summary>
        /// Derived once in the constructor and used for every outgoing encryption. Reconnect
        /// computes a new connection key but leaves this value unchanged.
        /// </summary>
        private readonly byte[] _cryptoKey;

        /// <summary>
        /// Both start with connectionId -1. SetConnectionInfo moves the current value here before
        /// storing a new one, so this always holds the value one result behind.
        /// </summary>
        public ConnectionInfoData OldConnectionInfo { get; private set; } = new ConnectionInfoData() { connectionId = -1 };
        public ConnectionInfoData ConnectionInfo { get; private set; } = new ConnectionInfoData() { connectionId = -1 };

        /// <param name="connectionKeySeed">Used to calculate the encryption key and the connection key on the LiteNetLib level</param>
        public UDPClient(string address, int port, string connectionKeySeed)
        {
            Address = address;
            Port = port;
            ConnectionKeySeed = connectionKeySeed;
            // Derives two values from one seed: the message-encryption key, which is kept and
            // handed to the processor, and the LiteNetLib connection key, which goes to the
            // listener and to Connect.
            _cryptoKey = AES256EncryptorPool.GenerateCryptoKey(connectionKeySeed, out var connectionKey);
            _msgProcessor = new ClientMessageProcessor(_cryptoKey)
            {
                EventDataQueue = _eventDataQueue,
                ImportantEventDataQueue = _importantEventDataQueue
            };
            // Handlers are attached before the manager starts and connects, so the first
            // peer-connected event cannot fire before OnPeerConnected is subscribed.
            _listener = new UDPListener(connectionKey) { MsgProcessor = _msgProcessor };
            _listener.OnPeerConnected += OnPeerConnected;
            _listener.OnPeerDisconnected += OnPeerDisconnected;
            // In LiteNetLib a peer is dropped after 60 s without traffic. UnsyncedEvents makes it
            // raise listener events directly on its own thread, so no PollEvents call is needed
            // and the peer handlers run off the caller's thread. The channel count comes from
            // DeliveryChannel, so every channel byte sent must be below NumberOfChannels.
            _netManager = new NetManager(_listener)
            {
                DisconnectTimeout = 60000, // Milliseconds
                UnsyncedEvents = true,
                ChannelsCount = (byte)DeliveryChannel.NumberOfChannels
            };
            // Back-references are set before Start so that the listener and processor can use the
            // manager as soon as traffic begins.
            _listener.NetManager = _netManager;
            _msgProcessor.NetManager = _netManager;
            // Start must precede Connect. Connect returns at once with a peer still connecting,
            // and OnPeerConnected fires later once the handshake completes.
            _netManager.Start();
            _netPeer = _netManager.Connect(address, port, connectionKey);
            _msgProcessor.NetPeer = _netPeer;

            // Created but not started here. ProcessEventData restarts it on every pass.
            _stopwatch = new Stopwatch();
        }

        /// <summary>
        /// Logs the NTP correction offset truncated to whole milliseconds.
        /// </summary>
        private void OnNtpResponse(LiteNetLib.Utils.NtpPacket ntpPacket)
        {
            MTLog((MTLogLevel)70, $"===> OnNtpResponse {(long)ntpPacket.CorrectionOffset.TotalMilliseconds}");
        }

        /// <summary>
        /// Opens a new connection to the given endpoint. Only the connection key derived from the
        /// seed is used. The encryption key, Address, Port and ConnectionKeySeed keep their
        /// constructor values, so Run later reconnects to the original endpoint.
        /// </summary>
        public void Reconnect(string address, int port, string connectionKeySeed, int tryCount)
        {
            // The returned crypto key is discarded. Only the out connection key matters for the
            // LiteNetLib handshake.
            AES256EncryptorPool.GenerateCryptoKey(connectionKeySeed, out var connectionKey);
            // The previous peer is not disconnected here. The field and the processor simply
            // switch to the new peer, so later sends use it.
            _netPeer = _netManager.Connect(address, port, connectionKey);
            _msgProcessor.NetPeer = _netPeer;
            onReconnectStart?.Invoke(address, port, tryCount);
        }

        /// <summary>
        /// Safe to call repeatedly as a watchdog. It does nothing while the peer is connecting or
        /// connected, and otherwise reconnects with the stored endpoint and a try count of 0.
        /// </summary>
        public void Run()
        {
            if (_netPeer == null || _netPeer.ConnectionState == ConnectionState.Disconnected)
            {
                Reconnect(Address, Port, ConnectionKeySeed, 0);
            }
        }

        /// <summary>
        /// Disconnecting raises OnPeerDisconnected, which queues the disconnect event. The manager
        /// itself keeps running, so Run can connect again afterward.
        /// </summary>
        public void Stop()
        {
            _netManager?.DisconnectAll();
        }

        /// <summary>
        /// Must be called periodically by the owner, since queued data reaches callbacks only here.
        /// Callbacks run on the calling thread, and an exception from one propagates out and ends
        /// the pass.
        /// </summary>
        public void ProcessEventData()
        {
            // Each queue gets its own fresh budget. The second restart keeps a long important pass
            // from using up the ordinary pass's time.
            _stopwatch.Restart();
            ProcessImportantEventData();
            _stopwatch.Restart();
            ProcessOtherEventData();
        }

        // Other (not so important) data
        public void ProcessOtherEventData()
        {
            // The count is read once. Example: 1700 pending gives 1700 / 500 = 3, so a 60 ms
            // budget, even as the queue shrinks during the pass.
            long pendingEventusCount = _eventDataQueue.Count;
            long eventCountMultiplier = Math.Max(1, pendingEventusCount / eventCountThreshold);
            long eventDataProcessTimeBudget = EventDataProcessTimeBudget * eventCountMultiplier;
            // Items enqueued during the pass are processed too if time remains. The loop ends only
            // on an empty queue or an exhausted budget.
            while (!_eventDataQueue.IsEmpty)
            {
                // Checked before each item, not during one. A single slow callback can overrun the
                // budget, and the next item then waits for the following call.
                if (_stopwatch.ElapsedMilliseconds >= eventDataProcessTimeBudget)
                {
                    // Stopped only on a budget exit. An exit on an empty queue leaves it running,
                    // which matters only for a direct call to this method.
                    _stopwatch.Stop();
                    return;
                }

                // Get the highest priority task
                if (_eventDataQueue.TryDequeue(out var eventData))
                {
                    ProcessMessageData(eventData);
                }
            }
        }

        // Important data
        private void ProcessImportantEventData()
        {
            long pendingEventusCount = _importantEventDataQueue.Count;
            long eventCountMultiplier = Math.Max(1, pendingEventusCount / eventCountThreshold);
            long eventDataProcessTimeBudget = ImportantEventDataProcessTimeBudget * eventCountMultiplier;
            while (!_importantEventDataQueue.IsEmpty)
            {
                if (_stopwatch.ElapsedMilliseconds >= eventDataProcessTimeBudget)
                {
                    _stopwatch.Stop();
                    return;
                }

                // Get the highest priority task
                if (_importantEventDataQueue.TryDequeue(out var eventData))
                {
                    ProcessMessageData(eventData);
                }
            }
        }

        /// <summary>
        /// Routes one queued item by message type to the dictionary for that type, then looks up
        /// the callback by request ID. On a hit with a non-null callback it casts the data to the
        /// expected type, calls the callback and returns. A miss breaks out and drops the item
        /// silently. Only unknown types are logged.
        /// </summary>
        private void ProcessMessageData(EventData eventData)
        {
            // These locals are used only by the dust case. The other cases read eventData
            // directly.
            var requestID = eventData.requestID;

            var retData = eventData.data;

            switch (eventData.messageType)
            {
                // Trade subscriptions and SendTradesRequest share this dictionary, so trade
                // updates and one-off trade lists with the same ID reach the same callback. A data
                // object of another type makes the cast throw.
                case NetworkMessageType.TRADE_UPDATE_RESULT:
                case NetworkMessageType.TRADES_RESULT:
                    if (_tradeUpdateCallbacks.TryGetValue(eventData.requestID, out var tradeUpdateCallback) && tradeUpdateCallback != null)
                    {
                        tradeUpdateCallback((TradeListData)eventData.data);
                        return;
                    }
                    break;
                // Kline subscription updates and replies to SendGetKlineListRequest are both
                // delivered under this one type.
                case NetworkMessageType.KLINE_UPDATE_RESULT:
                    if (_klineUpdateCallbacks.TryGetValue(eventData.requestID, out var klineUpdateCallback) && klineUpdateCallback != null)
                    {
                        klineUpdateCallback((KlineListData)eventData.data);
                        return;
                    }
                    break;
                // Routed by request ID, so several live-market subscriptions with different
                // filters stay separate.
                case NetworkMessageType.LIVE_MARKET_RESULT:
                    if (_liveMarketUpdateCallbacks.TryGetValue(eventData.requestID, out var liveMarketUpdateCallback) && liveMarketUpdateCallback != null)
                    {
                        liveMarketUpdateCallback((LiveMarketListData)eventData.data);
                        return;
                    }
                    break;
                // Results under this type go only to callbacks stored by SendMarkPriceSubscribe.
                case NetworkMessageType.MARK_PRICE_UPDATE_RESULT:
                    if (_markPriceUpdateCallbacks.TryGetValue(eventData.requestID, out var markPriceUpdateCallback) && markPriceUpdateCallback != null)
                    {
                        markPriceUpdateCallback((MarkPriceUpdateData)eventData.data);
                        return;
                    }
                    break;
                // SendDepthSubscribe may store a null callback. The null check turns such updates
                // into silent drops.
                case NetworkMessageType.DEPTH_UPDATE_RESULT:
                    if (_depthUpdateCallbacks.TryGetValue(eventData.requestID, out var depthUpdateCallback) && depthUpdateCallback != null)
                    {
                        depthUpdateCallback((DepthUpdateData)eventData.data);
                        return;
                    }
                    break;
                // All account and user-data result types share one callback. It receives the
                // message type to tell them apart, and the data is passed uncast.
                // MULTI_ASSET_MODE_REQUEST and FUNDING_ACCOUNT_RESULT are routed here as well.
                case NetworkMessageType.POSITION_MODE_INFO_UPDATE_DATA:
                case NetworkMessageType.MARGIN_TYPE_INFO_UPDATE_DATA:
                case NetworkMessageType.LEVERAGE_INFO_UPDATE_DATA:
                case NetworkMessageType.UDS_ACCOUNT_INFO_RESULT:
                case NetworkMessageType.UDS_BALANCE_RESULT:
                case NetworkMessageType.UDS_BALANCE_LIST_RESULT:
                case NetworkMessageType.UDS_EXECUTION_RESULT:
                case NetworkMessageType.UDS_LIST_STATUS_RESULT:
                case NetworkMessageType.UDS_ORDER_LIST_RESULT:
                case NetworkMessageType.UDS_ORDER_UPDATE_RESULT:
                case NetworkMessageType.UDS_POSITIONS_RESULT:
                case NetworkMessageType.MULTI_ASSET_MODE_REQUEST:
                case NetworkMessageType.FUNDING_ACCOUNT_RESULT:
                    if (_UDSUpdateCallbacks.TryGetValue(eventData.requestID, out var UDSUpdateCallback) && UDSUpdateCallback != null)
                    {
                        UDSUpdateCallback(eventData.messageType, eventData.data);
                        return;
                    }
                    break;
                // The exchange-info and ticker subscriptions both store callbacks in this
                // dictionary. Each callback gets the message type and uncast data.
                case NetworkMessageType.TRADE_PAIR_LIST_RESULT:
                case NetworkMessageType.TRADE_PAIR_PRICE_LIST_RESULT:
                case NetworkMessageType.MAX_API_LIMIT_RESULT:
                case NetworkMessageType.TICKER_LIST_DATA_RESULT:
                case NetworkMessageType.TRADE_PAIR_LISTING_RESULT:
                    if (_exchangeInfoCallbacks.TryGetValue(eventData.requestID, out var exchangeInfoCallbacks) && exchangeInfoCallbacks != null)
                    {
                        exchangeInfoCallbacks(eventData.messageType, eventData.data);
                        return;
                    }
                    break;
                // Order results and notifications share one dictionary. Any command that stored
                // its callback under its request ID receives either kind.
                case NetworkMessageType.ORDER_RESULT:
                case NetworkMessageType.NOTIFICATION_MESSAGE:
                    if (_notificationCallbacks.TryGetValue(eventData.requestID, out var orderResultCallback) && orderResultCallback != null)
                    {
                        orderResultCallback((NotificationMessageData)eventData.data);
                        return;
                    }
                    break;
                // Callbacks come from SendReportListRequest. The entry stays after dispatch.
                case NetworkMessageType.REPORT_LIST_RESULT:
                    if (_reportListCallbacks.TryGetValue(eventData.requestID, out var reportListCallback) && reportListCallback != null)
                    {
                        reportListCallback((ReportListData)eventData.data);
                        return;
                    }
                    break;
                // Comment and date field requests both land here, told apart only by their request
                // IDs.
                case NetworkMessageType.REPORTS_FIELD_RESULT:
                    if (_reportsFieldCallbacks.TryGetValue(eventData.requestID, out var reportsFieldCallback) && reportsFieldCallback != null)
                    {
                        reportsFieldCallback((ReportsFieldData)eventData.data);
                        return;
                    }
                    break;
                // Callbacks come from SendTickerPrice24Request.
                case NetworkMessageType.TICKER_PRICE_24_RESULT:
                    if (_tickerPrice24ListCallbacks.TryGetValue(eventData.requestID, out var tickerPrice24Callback) && tickerPrice24Callback != null)
                    {
                        tickerPrice24Callback((TickerPrice24ListData)eventData.data);
                        return;
                    }
                    break;
                // Callbacks come from SendCoreStatusSubscribe. The callback receives the message
                // type with the uncast data.
                case NetworkMessageType.CORE_STATUS_RESULT:
                    if (_coreStatusDataCallbacks.TryGetValue(eventData.requestID, out var coreStatus) && coreStatus != null)
                    {
                        coreStatus(eventData.messageType, eventData.data);
                        return;
                    }
                    break;
                // The EventData itself, not its data, is cast here, because OnPeerConnected queues
                // ConnectionEventData items. The null check only guards a null item.
                case NetworkMessageType.ON_PEER_CONNECTED_INTERNAL:
                    {
                        var connData = (ConnectionEventData)eventData;
                        if (connData != null)
                        {
                            onConnect?.Invoke(connData.peer);
                            return;
                        }
                    }
                    break;
                // Carries the DisconnectInfo captured on the network thread to onDisconnect on the
                // processing thread.
                case NetworkMessageType.ON_PEER_DISCONNECTED_INTERNAL:
                    {
                        var connData = (ConnectionEventData)eventData;
                        if (connData != null)
                        {
                            onDisconnect?.Invoke(connData.peer, connData.disconnectInfo);
                            return;
                        }
                    }
                    break;
                // Handled whatever the request ID, since no callback lookup is made. An id below 1
                // is logged as an error but still stored and reported. Example: id 0 logs an
                // error, ConnectionInfo.connectionId becomes 0, and HasConnectionId stays false.
                case NetworkMessageType.CONNECTION_INFO_RESULT:
                    {
                        var connectionInfo = (ConnectionInfoData)eventData.data;
                        if (connectionInfo.connectionId < 1)
                        {
                            MTLog(MTLogLevel.ERROR, $"{eventData.messageType}: Received invalid connection id {connectionInfo.connectionId}");
                        }
                        else
                        {
                            MTLog(MTLogLevel.INFO, $"UDPClient.ProcessEventData: Received connection id {connectionInfo.connectionId}");
                        }
                        SetConnectionInfo(connectionInfo);
                        onConnectionInfoResult?.Invoke(connectionInfo);
                    }
                    return;
                // Has no payload or request ID lookup. It only forwards to the optional delegate.
                case NetworkMessageType.CORE_RESTART_NOTIFICATION:
                    {
                        onCoreRestartNotification?.Invoke();
                    }
                    return;
                // Algorithm list, status, data and per-symbol status all reach the callback from
                // SendAlgorithmsSubscribe, with the message type passed so it can tell them apart.
                case NetworkMessageType.ALGORITHM_LIST_RESULT:
                case NetworkMessageType.ALGORITHM_STATUS_DATA:
                case NetworkMessageType.ALGORITHM_DATA_RESULT:
                case NetworkMessageType.ALGORITHM_SYMBOL_STATUS_DATA:
                    if (_algorithmsCallbacks.TryGetValue(eventData.requestID, out var algorithmsCallbacks) && algorithmsCallbacks != null)
                    {
                        algorithmsCallbacks(eventData.messageType, eventData.data);
                        return;
                    }
                    break;
                // Callbacks come from SendAlgorithmTPSLsSubscribe.
                case NetworkMessageType.ALGORITHMS_TP_SL_UPDATE:
                    if (_algorithmTPSLsCallbacks.TryGetValue(eventData.requestID, out var TPSLsCallbacks) && TPSLsCallbacks != null)
                    {
                        TPSLsCallbacks((TPSLInfoListData)eventData.data);
                        return;
                    }
                    break;
                // TryRemove makes this a one-shot reply. A second result with the same ID finds
                // nothing and is dropped.
                case NetworkMessageType.PROFILE_SETTINGS_REQUEST:
                    if (_profileSettingsCallbacks.TryRemove(eventData.requestID, out var pssCallback) && pssCallback != null)
                    {
                        pssCallback((ProfileSettingsData)eventData.data);
                        return;
                    }
                    break;
                // The entry is kept, so later archive results with the same ID reach the same
                // callback.
                case NetworkMessageType.ARCHIVE_RESULT:
                    if (_archiveCallbacks.TryGetValue(eventData.requestID, out var archiveCallback) && archiveCallback != null)
                    {
                        archiveCallback((ArchiveData)eventData.data);
                        return;
                    }
                    break;
                // Callbacks come from SendAlgorithmProfilingDataSubscribe.
                case NetworkMessageType.ALGORITHM_PROFILING_DATA:
                    if (_algorithmProfilingDataCallbacks.TryGetValue(eventData.requestID, out var aPCallback) && aPCallback != null)
                    {
                        aPCallback((AlgorithmProfilingData)eventData.data);
                        return;
                    }
                    break;
                // Callbacks come from SendDepositRequest. The reply data is cast back to
                // DepositRequestData.
                case NetworkMessageType.DEPOSIT_REQUEST:
                    if (_depositRequestCallbacks.TryGetValue(eventData.requestID, out var depRCallback) && depRCallback != null)
                    {
                        depRCallback((DepositRequestData)eventData.data);
                        return;
                    }
                    break;
                // Callbacks come from SendTradingPerformanceSubscribe.
                // SendTradingPerformanceRequest stores none.
                case NetworkMessageType.TRADING_PERFORMANCE_RESULT:
                    if (_tradingPerformanceCallbacks.TryGetValue(eventData.requestID, out var tPCallback) && tPCallback != null)
                    {
                        tPCallback((TradingPerformanceListData)eventData.data);
                        return;
                    }
                    break;
                // One-shot like profile settings. SendDustRequest stores a callback only when one
                // was given, so replies with no callback are dropped.
                case NetworkMessageType.DUST_RESULT:
                    if (_dustRequestCallbacks.TryRemove(requestID, out var dustRDCallback) && dustRDCallback != null)
                    {
                        dustRDCallback((DustResultData)retData);
                        return;
                    }
                    break;
                // The live-market-algorithms and auto-stops-algorithms replies both carry
                // ReportListData but use separate dictionaries.
                case NetworkMessageType.LIVE_MARKET_ALGORITHMS_RESULT:
                    if (_marketLiveAlgorithmsRequestCallbacks.TryGetValue(eventData.requestID, out var marketLiveAlgosRequest) && marketLiveAlgosRequest != null)
                    {
                        marketLiveAlgosRequest((ReportListData)eventData.data);
                        return;
                    }
                    break;
                case NetworkMessageType.AUTO_STOPS_ALGORITHMS_RESULT:
                    if (_autoStopsAlgorithmsRequestCallbacks.TryGetValue(eventData.requestID, out var autoStopsAlgosRequest) && autoStopsAlgosRequest != null)
                    {
                        autoStopsAlgosRequest((ReportListData)eventData.data);
                        return;
                    }
                    break;
                // Only callbacks stored by SendTriggersSubscribe are found here.
                // SendTriggerRequest stores its callback in the notification dictionary instead.
                case NetworkMessageType.TRIGGESRS_REQUEST:
                    if (_triggersCallbacks.TryGetValue(eventData.requestID, out var triggersCallback) && triggersCallback != null)
                    {
                        triggersCallback(eventData.messageType, (TriggerRequestData)eventData.data);
                        return;
                    }
                    break;
                // Only types with no case are logged. Known types that find no callback fall
                // through without a log entry.
                default:
                    MTLog(MTLogLevel.WARNING, $"UDPClient.ProcessEventData: UNHANDLED TYPE {eventData.messageType}");
                    break;
            }
        }

        /// <summary>
        /// Runs on the LiteNetLib thread. The connect event is queued on the ordinary queue so
        /// onConnect fires on the processing thread, after that pass's important items. The
        /// connection-info request goes out at once, without waiting for that dispatch.
        /// </summary>
        private void OnPeerConnected(NetPeer peer)
        {
            _isConnected = true;
            var connData = new ConnectionEventData()
            {
                messageType = NetworkMessageType.ON_PEER_CONNECTED_INTERNAL,
                peer = peer
            };
            _eventDataQueue.Enqueue(connData);
            SendConnectionInfoRequest();
        }

        /// <summary>
        /// Also runs on the network thread. _isConnected changes immediately, while onDisconnect
        /// fires later when the queue is drained.
        /// </summary>
        private void OnPeerDisconnected(NetPeer peer, DisconnectInfo info)
        {
            _isConnected = false;
            var connData = new ConnectionEventData()
            {
                messageType = NetworkMessageType.ON_PEER_DISCONNECTED_INTERNAL,
                peer = peer,
                disconnectInfo = info
            };
            _eventDataQueue.Enqueue(connData);
        }

        /// <summary>
        /// The order matters. The current value must move to OldConnectionInfo before it is
        /// overwritten, so callers can compare the previous and new connection ids.
        /// </summary>
        private void SetConnectionInfo(ConnectionInfoData connectionInfo)
        {
            OldConnectionInfo = ConnectionInfo;
            ConnectionInfo = connectionInfo;
        }

        /// <summary>
        /// Sends through the _netPeer field rather than the peer passed to the handler. The body is
        /// a single zero byte. On encryption failure the request is skipped after TryMessageEncrypt
        /// has logged, and no retry follows.
        /// </summary>
        private void SendConnectionInfoRequest()
        {
            var message = new NetworkMessage
            {
                messageType = NetworkMessageType.CONNECTION_INFO_REQUEST,
                requestID = NextRequestID,
                messageBody = new byte[] { 0 }
            };
            if (!TryMessageEncrypt(message, out var encryptedData))
            {
                return;
            }
            _netPeer.Send(encryptedData, (byte)DeliveryChannel.Control, DeliveryMethod.ReliableOrdered);
            MTLog(MTLogLevel.DEBUG, "UDPClient.OnPeerConnected => SendConnectionIdRequest");
        }

        /// <summary>
        /// Sends a one-byte raw payload on the default channel, with no NetworkMessage packing and
        /// no encryption.
        /// </summary>
        public void DebugSendMessage()
        {
            var controlRawMsg = new NetDataWriter();

            // Write server block
            controlRawMsg.Put((byte)127);

            _netPeer.Send(controlRawMsg, DeliveryMethod.ReliableOrdered);
        }

        /// <summary>
        /// Fire-and-forget control command. With request ID -1 no reply can be matched to a
        /// callback. The empty strings only fill the fields the serializer expects.
        /// </summary>
        public void ShutdownCore(CoreServiceCommand command = CoreServiceCommand.SHUTDOWN)
        {
            var commandData = new CoreServiceControllerData
            {
                Command = command,
                KVData = string.Empty,
                CommandReply = string.Empty,
                SerializationError = string.Empty
            };

            var message = new NetworkMessage
            {
                messageType = NetworkMessageType.CORE_SERVICE_COMMAND,
                requestID = -1,
                messageBody = commandData.Serialize()
            };

            if (!TryMessageEncrypt(message, out var encryptedData))
            {
                return;
            }
            // Sent on the ClientRequestV0 channel, not on Control like most requests.
            _netPeer.Send(encryptedData, (byte)DeliveryChannel.ClientRequestV0, DeliveryMethod.ReliableOrdered);
            MTLog(MTLogLevel.DEBUG, $"Sent command [{NetworkMessageType.CORE_SERVICE_COMMAND}] with option [{command}]");
        }

        /// <summary>
        /// Packs the message and encrypts it with the constructor key. On failure it logs and
        /// returns false, and every caller then returns without sending or registering anything.
        /// </summary>
        private bool TryMessageEncrypt(NetworkMessage msg, out byte[] encryptedData)
        {
            byte[] messageBytes = msg.Pack();
            if (!TryEncrypt(msg.messageType, messageBytes, _cryptoKey, out encryptedData))
            {
                MTLog(MTLogLevel.ERROR, "Encryption error");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Indexer assignment, so reusing a request ID overwrites the stored type instead of
        /// throwing.
        /// </summary>
        private void RegisterSubscription(NetworkMessageType subscriptionType, int requestID)
        {
            _subscriptions[requestID] = subscriptionType;
        }

        /// <summary>
        /// Removing an ID that is not present is a no-op.
        /// </summary>
        private void UnregisterSubscription(int requestID)
        {
            _subscriptions.TryRemove(requestID, out _);
        }

        /// <summary>
        /// The subscribe pattern shared by the methods below: build the payload, send on Control,
        /// then store the callback and register the subscription. Returns the request ID used, or
        /// -1 if encryption fails, in which case nothing is stored.
        /// </summary>
        public int SendTradeSubscribe(ExchangeType exchangeType, MarketType marketType, string symbol, Action<TradeListData> callback, int requestID = -1)
        {
            var subscribeData = new TradeSubscribeData
            {
                exchangeType = exchangeType,
                marketType = marketType,
                symbol = symbol
            };

            // A negative argument draws a fresh ID. Zero or more is used as given, which lets a
            // caller resubscribe under an existing ID.
            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.SUBSCRIBE_TRADE,
                requestID = requestID < 0 ? NextRequestID : requestID,
                messageBody = subscribeData.Serialize()
            };

            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return -1;
            }
            // The callback is stored only after the send. The unsubscribe methods need the
            // returned ID, and must receive the same exchange, market and symbol.
            _netPeer.Send(encryptedData, (byte)DeliveryChannel.Control, DeliveryMethod.ReliableOrdered);
            _tradeUpdateCallbacks[msg.requestID] = callback;
            RegisterSubscription(NetworkMessageType.SUBSCRIBE_TRADE, msg.requestID);
            return msg.requestID;
        }

        /// <summary>
        /// The unsubscribe pattern shared by the methods below. The caller's ID is zeroed before
        /// anything else, so a repeat call becomes a no-op. IDs of zero or less return without
        /// sending. Callback and registration are removed only after a successful send.
        /// </summary>
        public void SendTradeUnsubscribe(ref int requestID, ExchangeType exchangeType, MarketType marketType, string symbol)
        {
            var currRequestID = requestID;
            requestID = 0;
            if (currRequestID <= 0) return;

            var unsubscribeData = new TradeSubscribeData
            {
                exchangeType = exchangeType,
                marketType = marketType,
                symbol = symbol
            };

            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.UNSUBSCRIBE_TRADE,
                requestID = currRequestID,
                messageBody = unsubscribeData.Serialize()
            };
            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return;
            }
            _netPeer.Send(encryptedData, (byte)DeliveryChannel.Control, DeliveryMethod.ReliableOrdered);
            _tradeUpdateCallbacks.TryRemove(currRequestID, out _);
            UnregisterSubscription(currRequestID);
        }

        /// <summary>
        /// Same subscribe flow. Interval is part of the payload, so each symbol-interval pair needs
        /// its own subscription.
        /// </summary>
        public int SendKlineSubscribe(ExchangeType exchangeType, MarketType marketType, string symbol, KlineInterval klineInterval, Action<KlineListData> callback, int requestID = -1)
        {
            var subscribeData = new KlineSubscribeData
            {
                exchangeType = exchangeType,
                marketType = marketType,
                symbol = symbol,
                klineInterval = klineInterval
            };

            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.SUBSCRIBE_KLINE,
                requestID = requestID < 0 ? NextRequestID : requestID,
                messageBody = subscribeData.Serialize()
            };

            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return -1;
            }
            _netPeer.Send(encryptedData, (byte)DeliveryChannel.Control, DeliveryMethod.ReliableOrdered);
            _klineUpdateCallbacks[msg.requestID] = callback;
            RegisterSubscription(NetworkMessageType.SUBSCRIBE_KLINE, msg.requestID);
            return msg.requestID;
        }

        /// <summary>
        /// Must repeat the interval given at subscribe time, since the payload is rebuilt from
        /// these arguments and not from stored state.
        /// </summary>
        public void SendKlineUnsubscribe(ref int requestID, ExchangeType exchangeType, MarketType marketType, string symbol, KlineInterval klineInterval)
        {
            var currRequestID = requestID;
            requestID = 0;
            if (currRequestID <= 0) return;

            var unsubscribeData = new KlineSubscribeData
            {
                exchangeType = exchangeType,
                marketType = marketType,
                symbol = symbol,
                klineInterval = klineInterval
            };

            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.UNSUBSCRIBE_KLINE,
                requestID = currRequestID,
                messageBody = unsubscribeData.Serialize()
            };
            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return;
            }
            _netPeer.Send(encryptedData, (byte)DeliveryChannel.Control, DeliveryMethod.ReliableOrdered);
            _klineUpdateCallbacks.TryRemove(currRequestID, out _);
            UnregisterSubscription(currRequestID);
        }

        /// <summary>
        /// quoteAsset and symbol default to empty strings and are serialized as given. The
        /// unsubscribe call must pass the same values.
        /// </summary>
        public int SendLiveMarketsSubscribe(ExchangeType exchangeType, MarketType marketType, Action<LiveMarketListData> callback, int requestID = -1, string quoteAsset = "", string symbol = "")
        {
            var subscribeData = new LiveMarketsSubscribeData
            {
                exchangeType = exchangeType,
                marketType = marketType,
                quoteAsset = quoteAsset,
                symbol = symbol
            };

            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.SUBSCRIBE_LIVE_MARKET,
                requestID = requestID < 0 ? NextRequestID : requestID,
                messageBody = subscribeData.Serialize()
            };

            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return -1;
            }
            _netPeer.Send(encryptedData, (byte)DeliveryChannel.Control, DeliveryMethod.ReliableOrdered);
            _liveMarketUpdateCallbacks[msg.requestID] = callback;
            RegisterSubscription(NetworkMessageType.SUBSCRIBE_LIVE_MARKET, msg.requestID);
            return msg.requestID;
        }

        public void SendLiveMarketsUnsubscribe(ref int requestID, ExchangeType exchangeType, MarketType marketType, string quoteAsset = "", string symbol = "")
        {
            var currRequestID = requestID;
            requestID = 0;
            if (currRequestID <= 0) return;

            var unsubscribeData = new LiveMarketsSubscribeData
            {
                exchangeType = exchangeType,
                marketType = marketType,
                quoteAsset = quoteAsset,
                symbol = symbol
            };

            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.UNSUBSCRIBE_LIVE_MARKET,
                requestID = currRequestID,
                messageBody = unsubscribeData.Serialize()
            };
            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return;
            }
            _netPeer.Send(encryptedData, (byte)DeliveryChannel.Control, DeliveryMethod.ReliableOrdered);
            _liveMarketUpdateCallbacks.TryRemove(currRequestID, out _);
            UnregisterSubscription(currRequestID);
        }

        /// <summary>
        /// Reuses TradeSubscribeData as its payload. Only the message type distinguishes it from a
        /// trade subscription.
        /// </summary>
        public int SendMarkPriceSubscribe(ExchangeType exchangeType, MarketType marketType, string symbol, Action<MarkPriceUpdateData> callback, int requestID = -1)
        {
            var subscribeData = new TradeSubscribeData
            {
                exchangeType = exchangeType,
                marketType = marketType,
                symbol = symbol
            };

            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.SUBSCRIBE_MARK_PRICE,
                requestID = requestID < 0 ? NextRequestID : requestID,
                messageBody = subscribeData.Serialize()
            };

            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return -1;
            }
            _netPeer.Send(encryptedData, (byte)DeliveryChannel.Control, DeliveryMethod.ReliableOrdered);
            _markPriceUpdateCallbacks[msg.requestID] = callback;
            RegisterSubscription(NetworkMessageType.SUBSCRIBE_MARK_PRICE, msg.requestID);
            return msg.requestID;
        }

        /// <summary>
        /// Removes the callback from the mark-price dictionary only.
        /// </summary>
        public void SendMarkPriceUnsubscribe(ref int requestID, ExchangeType exchangeType, MarketType marketType, string symbol)
        {
            var currRequestID = requestID;
            requestID = 0;
            if (currRequestID <= 0) return;

            var unsubscribeData = new TradeSubscribeData
            {
                exchangeType = exchangeType,
                marketType = marketType,
                symbol = symbol
            };

            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.UNSUBSCRIBE_MARK_PRICE,
                requestID = currRequestID,
                messageBody = unsubscribeData.Serialize()
            };
            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return;
            }
            _netPeer.Send(encryptedData, (byte)DeliveryChannel.Control, DeliveryMethod.ReliableOrdered);
            _markPriceUpdateCallbacks.TryRemove(currRequestID, out _);
            UnregisterSubscription(currRequestID);
        }

        /// <summary>
        /// The callback is optional here and may be stored as null. Updates for this ID are then
        /// dropped in dispatch while the subscription stays registered.
        /// </summary>
        public int SendDepthSubscribe(ExchangeType exchangeType, MarketType marketType, string symbol, bool useHighFrequency = false, bool useClient = false, Action<DepthUpdateData> callback = null, int requestID = -1)
        {
            var subscribeData = new DepthSubscribeData
            {
                exchangeType = exchangeType,
                marketType = marketType,
                symbol = symbol,
                useHighFrequency = useHighFrequency,
                useClient = useClient
            };

            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.SUBSCRIBE_DEPTH,
                requestID = requestID < 0 ? NextRequestID : requestID,
                messageBody = subscribeData.Serialize()
            };

            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return -1;
            }
            _netPeer.Send(encryptedData, (byte)DeliveryChannel.Control, DeliveryMethod.ReliableOrdered);

            _depthUpdateCallbacks[msg.requestID] = callback;
            RegisterSubscription(NetworkMessageType.SUBSCRIBE_DEPTH, msg.requestID);
            return msg.requestID;
        }

        /// <summary>
        /// Must repeat both frequency flags, since the server receives a fresh DepthSubscribeData
        /// built from these arguments.
        /// </summary>
        public void SendDepthUnsubscribe(ref int requestID, ExchangeType exchangeType, MarketType marketType, string symbol, bool useHighFrequency, bool useClient)
        {
            var currRequestID = requestID;
            requestID = 0;
            if (currRequestID <= 0) return;

            var unsubscribeData = new DepthSubscribeData
            {
                exchangeType = exchangeType,
                marketType = marketType,
                symbol = symbol,
                useHighFrequency = useHighFrequency,
                useClient = useClient
            };

            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.UNSUBSCRIBE_DEPTH,
                requestID = currRequestID,
                messageBody = unsubscribeData.Serialize()
            };
            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return;
            }
            _netPeer.Send(encryptedData, (byte)DeliveryChannel.Control, DeliveryMethod.ReliableOrdered);
            _depthUpdateCallbacks.TryRemove(currRequestID, out _);
            UnregisterSubscription(currRequestID);
        }

        /// <summary>
        /// The priority is written into the message and also cast to the channel byte, so its
        /// numeric value picks the LiteNetLib channel.
        /// </summary>
        public int SendUDSSubscribe(ExchangeType exchangeType, Action<NetworkMessageType, NetworkData> callback, int requestID = -1,
            NetworkMessagePriority msgPriority = NetworkMessagePriority.DEFAULT)
        {
            var subscribeData = new UDSSubscribeData
            {
                exchangeType = exchangeType
            };

            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.UDS_SUBSCRIBE,
                messagePriority = msgPriority,
                requestID = requestID < 0 ? NextRequestID : requestID,
                messageBody = subscribeData.Serialize()
            };

            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return -1;
            }

            _netPeer.Send(encryptedData, (byte)msgPriority, DeliveryMethod.ReliableOrdered);
            _UDSUpdateCallbacks[msg.requestID] = callback;
            RegisterSubscription(NetworkMessageType.UDS_SUBSCRIBE, msg.requestID);
            return msg.requestID;
        }

        /// <summary>
        /// Uses the given priority as the channel, like the subscribe call.
        /// </summary>
        public void SendUDSUnsubscribe(ref int requestID, ExchangeType exchangeType, NetworkMessagePriority msgPriority = NetworkMessagePriority.DEFAULT)
        {
            var currRequestID = requestID;
            requestID = 0;
            if (currRequestID <= 0) return;

            var unsubscribeData = new UDSSubscribeData
            {
                exchangeType = exchangeType
            };

            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.UDS_UNSUBSCRIBE,
                messagePriority = msgPriority,
                requestID = currRequestID,
                messageBody = unsubscribeData.Serialize()
            };
            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return;
            }
            _netPeer.Send(encryptedData, (byte)msgPriority, DeliveryMethod.ReliableOrdered);
            _UDSUpdateCallbacks.TryRemove(currRequestID, out _);
            UnregisterSubscription(currRequestID);
        }

        /// <summary>
        /// Results arrive as the exchange-info group of types, with the message type passed to the
        /// callback.
        /// </summary>
        public int SendExchangeInfoSubscribe(ExchangeType exchangeType, Action<NetworkMessageType, NetworkData> callback, int requestID = -1)
        {
            var subscribeData = new ExchangeInfoSubscribeData
            {
                exchangeType = exchangeType
            };

            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.EXCHANGE_INFO_SUBSCRIBE,
                requestID = requestID < 0 ? NextRequestID : requestID,
                messageBody = subscribeData.Serialize()
            };

            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return -1;
            }

            _netPeer.Send(encryptedData, (byte)DeliveryChannel.Control, DeliveryMethod.ReliableOrdered);
            _exchangeInfoCallbacks[msg.requestID] = callback;
            RegisterSubscription(NetworkMessageType.EXCHANGE_INFO_SUBSCRIBE, msg.requestID);
            return msg.requestID;
        }

        /// <summary>
        /// Removes the entry from _exchangeInfoCallbacks, which ticker subscriptions share under
        /// their own IDs.
        /// </summary>
        public void SendExchangeInfoUnsubscribe(ref int requestID, ExchangeType exchangeType)
        {
            var currRequestID = requestID;
            requestID = 0;
            if (currRequestID <= 0) return;

            var unsubscribeData = new ExchangeInfoSubscribeData
            {
                exchangeType = exchangeType
            };

            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.EXCHANGE_INFO_UNSUBSCRIBE,
                requestID = currRequestID,
                messageBody = unsubscribeData.Serialize()
            };
            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return;
            }
            _netPeer.Send(encryptedData, (byte)DeliveryChannel.Control, DeliveryMethod.ReliableOrdered);
            _exchangeInfoCallbacks.TryRemove(currRequestID, out _);
            UnregisterSubscription(currRequestID);
        }

        /// <summary>
        /// Subscribes to CORE_STATUS_RESULT updates.
        /// </summary>
        public int SendCoreStatusSubscribe(ExchangeType exchangeType, Action<NetworkMessageType, NetworkData> callback, int requestID = -1)
        {
            var subscribeData = new CoreStatusRequestData
            {
                exchangeType = exchangeType
            };

            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.CORE_STATUS_SUBSCRIBE,
                requestID = requestID < 0 ? NextRequestID : requestID,
                messageBody = subscribeData.Serialize()
            };

            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return -1;
            }

            _netPeer.Send(encryptedData, (byte)DeliveryChannel.Control, DeliveryMethod.ReliableOrdered);
            _coreStatusDataCallbacks[msg.requestID] = callback;
            RegisterSubscription(NetworkMessageType.CORE_STATUS_SUBSCRIBE, msg.requestID);
            return msg.requestID;
        }

        /// <summary>
        /// Removes the callback from the core-status dictionary.
        /// </summary>
        public void SendCoreStatusUnsubscribe(ref int requestID, ExchangeType exchangeType)
        {
            var currRequestID = requestID;
            requestID = 0;
            if (currRequestID <= 0) return;

            var unsubscribeData = new CoreStatusRequestData
            {
                exchangeType = exchangeType
            };

            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.CORE_STATUS_UNSUBSCRIBE,
                requestID = currRequestID,
                messageBody = unsubscribeData.Serialize()
            };
            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return;
            }
            _netPeer.Send(encryptedData, (byte)DeliveryChannel.Control, DeliveryMethod.ReliableOrdered);
            _coreStatusDataCallbacks.TryRemove(currRequestID, out _);
            UnregisterSubscription(currRequestID);
        }

        /// <summary>
        /// Stores the callback in the exchange-info dictionary but registers it as
        /// SUBSCRIBE_TICKER, so _subscriptions records the ticker type.
        /// </summary>
        public int SendTickerSubscribe(ExchangeType exchangeType, MarketType marketType, Action<NetworkMessageType, NetworkData> callback, int requestID = -1)
        {
            var subscribeData = new TickerSourceRequestData
            {
                exchangeType = exchangeType,
                marketType = marketType
            };

            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.SUBSCRIBE_TICKER,
                requestID = requestID < 0 ? NextRequestID : requestID,
                messageBody = subscribeData.Serialize()
            };

            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return -1;
            }

            _netPeer.Send(encryptedData, (byte)DeliveryChannel.Control, DeliveryMethod.ReliableOrdered);
            _exchangeInfoCallbacks[msg.requestID] = callback;
            RegisterSubscription(NetworkMessageType.SUBSCRIBE_TICKER, msg.requestID);
            return msg.requestID;
        }

        /// <summary>
        /// Sends the exchange and market again so the server gets a full TickerSourceRequestData.
        /// </summary>
        public void SendTickerUnsubscribe(ref int requestID, ExchangeType exchangeType, MarketType marketType)
        {
            var currRequestID = requestID;
            requestID = 0;
            if (currRequestID <= 0) return;

            var unsubscribeData = new TickerSourceRequestData
            {
                exchangeType = exchangeType,
                marketType = marketType
            };

            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.UNSUBSCRIBE_TICKER,
                requestID = currRequestID,
                messageBody = unsubscribeData.Serialize()
            };
            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return;
            }
            _netPeer.Send(encryptedData, (byte)DeliveryChannel.Control, DeliveryMethod.ReliableOrdered);
            _exchangeInfoCallbacks.TryRemove(currRequestID, out _);
            UnregisterSubscription(currRequestID);
        }

        /// <summary>
        /// The callback joins the shared notification dictionary, where its ID keeps it apart from
        /// one-shot command callbacks.
        /// </summary>
        public int SendNotificationSubscribe(ExchangeType exchangeType, Action<NotificationMessageData> callback, int requestID = -1)
        {
            var subscribeData = new NotificationRequestData
            {
                exchangeType = exchangeType,
            };

            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.NOTIFICATION_SUBSCRIBE,
                requestID = requestID < 0 ? NextRequestID : requestID,
                messageBody = subscribeData.Serialize()
            };

            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return -1;
            }

            _netPeer.Send(encryptedData, (byte)DeliveryChannel.Control, DeliveryMethod.ReliableOrdered);
            _notificationCallbacks[msg.requestID] = callback;
            RegisterSubscription(NetworkMessageType.NOTIFICATION_SUBSCRIBE, msg.requestID);
            return msg.requestID;
        }

        /// <summary>
        /// Has no filter payload, so a single zero byte is sent as the body.
        /// </summary>
        public int SendAlgorithmTPSLsSubscribe(Action<TPSLInfoListData> callback, int requestID = -1)
        {
            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.ALGORITHMS_TP_SL_SUBSCRIBE,
                requestID = requestID < 0 ? NextRequestID : requestID,
                messageBody = new byte[1]
            };

            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return -1;
            }

            _netPeer.Send(encryptedData, (byte)DeliveryChannel.Control, DeliveryMethod.ReliableOrdered);

            _algorithmTPSLsCallbacks[msg.requestID] = callback;
            RegisterSubscription(NetworkMessageType.ALGORITHMS_TP_SL_SUBSCRIBE, msg.requestID);
            return msg.requestID;
        }

        /// <summary>
        /// Same one-byte body as the subscribe call.
        /// </summary>
        public void SendAlgorithmTPSLsUnsubscribe(ref int requestID)
        {
            var currRequestID = requestID;
            requestID = 0;
            if (currRequestID <= 0) return;

            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.ALGORITHMS_TP_SL_UNSUBSCRIBE,
                requestID = currRequestID,
                messageBody = new byte[1]
            };
            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return;
            }
            _netPeer.Send(encryptedData, (byte)DeliveryChannel.Control, DeliveryMethod.ReliableOrdered);
            _algorithmTPSLsCallbacks.TryRemove(currRequestID, out _);
            UnregisterSubscription(currRequestID);
        }

        /// <summary>
        /// The payload uses UNKNOWN action and an empty JSON string, so only the exchange type
        /// carries meaning for the subscription.
        /// </summary>
        public int SendTriggersSubscribe(ExchangeType exchangeType, Action<NetworkMessageType, NetworkData> callback, int requestID = -1)
        {
            var subscribeData = new TriggerRequestData
            {
                exchangeType = exchangeType,
                actionType = TriggerRequestData.ActionType.UNKNOWN,
                dataJson = string.Empty
            };

            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.TRIGGESRS_SUBSCRIBE,
                requestID = requestID < 0 ? NextRequestID : requestID,
                messageBody = subscribeData.Serialize()
            };

            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return -1;
            }

            _netPeer.Send(encryptedData, (byte)DeliveryChannel.Control, DeliveryMethod.ReliableOrdered);
            _triggersCallbacks[msg.requestID] = (Action<NetworkMessageType, TriggerRequestData>)callback;
            RegisterSubscription(NetworkMessageType.TRIGGESRS_SUBSCRIBE, msg.requestID);
            return msg.requestID;
        }

        /// <summary>
        /// Rebuilds the same placeholder payload as the subscribe call.
        /// </summary>
        public void SendTriggersUnsubscribe(ref int requestID, ExchangeType exchangeType)
        {
            var currRequestID = requestID;
            requestID = 0;
            if (currRequestID <= 0) return;

            var unsubscribeData = new TriggerRequestData
            {
                exchangeType = exchangeType,
                actionType = TriggerRequestData.ActionType.UNKNOWN,
                dataJson = string.Empty
            };

            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.TRIGGESRS_UNSUBSCRIBE,
                requestID = currRequestID,
                messageBody = unsubscribeData.Serialize()
            };
            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return;
            }
            _netPeer.Send(encryptedData, (byte)DeliveryChannel.Control, DeliveryMethod.ReliableOrdered);
            _triggersCallbacks.TryRemove(currRequestID, out _);
            UnregisterSubscription(currRequestID);
        }

        /// <summary>
        /// A one-shot trigger command. Its callback goes to the notification dictionary, so only
        /// ORDER_RESULT or NOTIFICATION_MESSAGE events with this ID reach it, not TRIGGESRS_REQUEST
        /// results.
        /// </summary>
        public void SendTriggerRequest(TriggerRequestData msgData, Action<NotificationMessageData> callback)
        {
            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.TRIGGESRS_REQUEST,
                requestID = NextRequestID,
                messageBody = msgData.Serialize()
            };

            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return;
            }
            _netPeer.Send(encryptedData, (byte)DeliveryChannel.Control, DeliveryMethod.ReliableOrdered);
            _notificationCallbacks[msg.requestID] = callback;
        }

        /// <summary>
        /// No filter payload, so the body is a single zero byte. Results arrive as the four
        /// algorithm types routed to this dictionary.
        /// </summary>
        public int SendAlgorithmsSubscribe(Action<NetworkMessageType, NetworkData> callback, int requestID = -1)
        {
            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.ALGORITHMS_SUBSCRIBE,
                requestID = requestID < 0 ? NextRequestID : requestID,
                messageBody = new byte[1]
            };

            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return -1;
            }

            _netPeer.Send(encryptedData, (byte)DeliveryChannel.Control, DeliveryMethod.ReliableOrdered);


            _algorithmsCallbacks[msg.requestID] = callback;
            RegisterSubscription(NetworkMessageType.ALGORITHMS_SUBSCRIBE, msg.requestID);
            return msg.requestID;
        }

        /// <summary>
        /// Removes the callback from the algorithms dictionary.
        /// </summary>
        public void SendAlgorithmsUnsubscribe(ref int requestID)
        {
            var currRequestID = requestID;
            requestID = 0;
            if (currRequestID <= 0) return;

            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.ALGORITHMS_UNSUBSCRIBE,
                requestID = currRequestID,
                messageBody = new byte[1]
            };
            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return;
            }
            _netPeer.Send(encryptedData, (byte)DeliveryChannel.Control, DeliveryMethod.ReliableOrdered);
            _algorithmsCallbacks.TryRemove(currRequestID, out _);
            UnregisterSubscription(currRequestID);
        }

        /// <summary>
        /// The subscription is keyed by exchange, market, symbol and algorithm ID, all of which
        /// unsubscribe must repeat.
        /// </summary>
        public int SendAlgorithmProfilingDataSubscribe(ExchangeType exchangeType, MarketType marketType, string symbol, long algorithmID,
            Action<AlgorithmProfilingData> callback, int requestID = -1)
        {
            var subscribeData = new AlgorithmProfilingDataSubscribeData
            {
                exchangeType = exchangeType,
                marketType = marketType,
                symbol = symbol,
                algorithmID = algorithmID
            };

            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.ALGORITHM_PROFILING_DATA_SUBSCRIBE,
                requestID = requestID < 0 ? NextRequestID : requestID,
                messageBody = subscribeData.Serialize()
            };

            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return -1;
            }

            _netPeer.Send(encryptedData, (byte)DeliveryChannel.Control, DeliveryMethod.ReliableOrdered);
            _algorithmProfilingDataCallbacks[msg.requestID] = callback;
            RegisterSubscription(NetworkMessageType.ALGORITHM_PROFILING_DATA_SUBSCRIBE, msg.requestID);
            return msg.requestID;
        }

        /// <summary>
        /// Sends the same four key fields as the subscribe call.
        /// </summary>
        public void SendAlgorithmProfilingDataUnsubscribe(ref int requestID, ExchangeType exchangeType, MarketType marketType, string symbol, long algorithmID)
        {
            var currRequestID = requestID;
            requestID = 0;
            if (currRequestID <= 0) return;

            var unsubscribeData = new AlgorithmProfilingDataSubscribeData
            {
                exchangeType = exchangeType,
                marketType = marketType,
                symbol = symbol,
                algorithmID = algorithmID
            };

            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.ALGORITHM_PROFILING_DATA_UNSUBSCRIBE,
                requestID = currRequestID,
                messageBody = unsubscribeData.Serialize()
            };
            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return;
            }
            _netPeer.Send(encryptedData, (byte)DeliveryChannel.Control, DeliveryMethod.ReliableOrdered);
            _algorithmProfilingDataCallbacks.TryRemove(currRequestID, out _);
            UnregisterSubscription(currRequestID);
        }

        /// <summary>
        /// Subscribes to TRADING_PERFORMANCE_RESULT updates for one exchange and market.
        /// </summary>
        public int SendTradingPerformanceSubscribe(ExchangeType exchangeType, MarketType marketType, Action<TradingPerformanceListData> callback, int requestID = -1)
        {
            var subscribeData = new TradingPerformanceSubscribeData
            {
                exchangeType = exchangeType,
                marketType = marketType,
            };

            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.TRADING_PERFORMANCE_SUBSCRIBE,
                requestID = requestID < 0 ? NextRequestID : requestID,
                messageBody = subscribeData.Serialize()
            };

            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return -1;
            }

            _netPeer.Send(encryptedData, (byte)DeliveryChannel.Control, DeliveryMethod.ReliableOrdered);
            _tradingPerformanceCallbacks[msg.requestID] = callback;
            RegisterSubscription(NetworkMessageType.TRADING_PERFORMANCE_SUBSCRIBE, msg.requestID);
            return msg.requestID;
        }

        /// <summary>
        /// Removes the callback from the trading-performance dictionary.
        /// </summary>
        public void SendTradingPerformanceUnsubscribe(ref int requestID, ExchangeType exchangeType, MarketType marketType)
        {
            var currRequestID = requestID;
            requestID = 0;
            if (currRequestID <= 0) return;

            var unsubscribeData = new TradingPerformanceSubscribeData
            {
                exchangeType = exchangeType,
                marketType = marketType,
            };

            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.TRADING_PERFORMANCE_UNSUBSCRIBE,
                requestID = currRequestID,
                messageBody = unsubscribeData.Serialize()
            };
            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return;
            }
            _netPeer.Send(encryptedData, (byte)DeliveryChannel.Control, DeliveryMethod.ReliableOrdered);
            _tradingPerformanceCallbacks.TryRemove(currRequestID, out _);
            UnregisterSubscription(currRequestID);
        }

        /// <summary>
        /// Stores no callback and does not return the request ID, so no reply can be tied back to
        /// this call. The priority again selects the channel.
        /// </summary>
        public void SendTpSlAlgorithmChangeRequest(TPSLInfoData msgData, NetworkMessagePriority msgPriority = NetworkMessagePriority.DEFAULT)
        {
            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.ALGORITHMS_TP_SL_CHANGEREQUEST,
                messagePriority = msgPriority,
                requestID = NextRequestID,
                messageBody = msgData.Serialize()
            };

            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return;
            }
            _netPeer.Send(encryptedData, (byte)msgPriority, DeliveryMethod.ReliableOrdered);
        }

        /// <summary>
        /// Stores no callback. Results can arrive only through an existing profiling subscription
        /// whose ID matches.
        /// </summary>
        public void SendAlgorithmProfilingDataRequest(ExchangeType exchangeType, MarketType marketType, string symbol, long algorithmID = 0)
        {
            var subscribeData = new AlgorithmProfilingDataSubscribeData
            {
                exchangeType = exchangeType,
                marketType = marketType,
                symbol = symbol,
                algorithmID = algorithmID
            };

            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.ALGORITHM_PROFILING_DATA_REQUEST,
                requestID = NextRequestID,
                messageBody = subscribeData.Serialize()
            };

            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return;
            }

            _netPeer.Send(encryptedData, (byte)DeliveryChannel.Control, DeliveryMethod.ReliableOrdered);
        }

        /// <summary>
        /// A one-shot request on Control. Its reply is expected as a notification with this ID.
        /// </summary>
        public void SendGetPositionModeType(PositionModeTypeRequestData msgData, Action<NotificationMessageData> callback)
        {
            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.GET_POSITION_MODE_TYPE,
                requestID = NextRequestID,
                messageBody = msgData.Serialize()
            };

            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return;
            }

            _netPeer.Send(encryptedData, (byte)DeliveryChannel.Control, DeliveryMethod.ReliableOrdered);
            _notificationCallbacks[msg.requestID] = callback;
        }

        /// <summary>
        /// Same flow as the get variant. Only the message type differs.
        /// </summary>
        public void SendSetPositionModeType(PositionModeTypeRequestData msgData, Action<NotificationMessageData> callback)
        {
            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.SET_POSITION_MODE_TYPE,
                requestID = NextRequestID,
                messageBody = msgData.Serialize()
            };

            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return;
            }

            _netPeer.Send(encryptedData, (byte)DeliveryChannel.Control, DeliveryMethod.ReliableOrdered);
            _notificationCallbacks[msg.requestID] = callback;
        }

        /// <summary>
        /// The one-shot command pattern used by the order methods below: build the message with a
        /// fresh ID, send on the priority channel, then store the callback in the notification
        /// dictionary. If encryption fails the method returns quietly with no callback stored.
        /// </summary>
        public void SendJoinOrderRequest(OrderJoinRequestData msgData, Action<NotificationMessageData> callback,
            NetworkMessagePriority msgPriority = NetworkMessagePriority.DEFAULT)
        {
            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.ORDER_JOIN_REQUEST,
                messagePriority = msgPriority,
                requestID = NextRequestID,
                messageBody = msgData.Serialize()
            };

            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return;
            }

            _netPeer.Send(encryptedData, (byte)msgPriority, DeliveryMethod.ReliableOrdered);
            _notificationCallbacks[msg.requestID] = callback;
        }

        /// <summary>
        /// Sends a TP/SL info list as the payload, with the same notification-callback flow.
        /// </summary>
        public void SendJoinRequest(TPSLInfoListData msgData, Action<NotificationMessageData> callback,
            NetworkMessagePriority msgPriority = NetworkMessagePriority.DEFAULT)
        {
            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.TP_SL_INFO_JOIN_REQUEST,
                messagePriority = msgPriority,
                requestID = NextRequestID,
                messageBody = msgData.Serialize()
            };

            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return;
            }

            _netPeer.Send(encryptedData, (byte)msgPriority, DeliveryMethod.ReliableOrdered);
            _notificationCallbacks[msg.requestID] = callback;
        }

        /// <summary>
        /// Order split request. The priority is used both as the message priority and as the
        /// channel.
        /// </summary>
        public void SendSplitOrderRequest(OrderSplitRequestData msgData, Action<NotificationMessageData> callback,
            NetworkMessagePriority msgPriority = NetworkMessagePriority.DEFAULT)
        {
            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.ORDER_SPLIT_REQUEST,
                messagePriority = msgPriority,
                requestID = NextRequestID,
                messageBody = msgData.Serialize()
            };

            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return;
            }

            _netPeer.Send(encryptedData, (byte)msgPriority, DeliveryMethod.ReliableOrdered);
            _notificationCallbacks[msg.requestID] = callback;
        }

        /// <summary>
        /// Splits a TP/SL entry. The reply is expected as a notification with this ID.
        /// </summary>
        public void SendSplitRequest(TPSLInfoData msgData, Action<NotificationMessageData> callback,
            NetworkMessagePriority msgPriority = NetworkMessagePriority.DEFAULT)
        {
            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.TP_SL_INFO_SPLIT_REQUEST,
                messagePriority = msgPriority,
                requestID = NextRequestID,
                messageBody = msgData.Serialize()
            };

            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return;
            }

            _netPeer.Send(encryptedData, (byte)msgPriority, DeliveryMethod.ReliableOrdered);
            _notificationCallbacks[msg.requestID] = callback;
        }

        /// <summary>
        /// Cancels a TP/SL entry. The reply is expected as a notification with this ID.
        /// </summary>
        public void SendCancelTPSLRequest(TPSLInfoData msgData, Action<NotificationMessageData> callback,
            NetworkMessagePriority msgPriority = NetworkMessagePriority.DEFAULT)
        {
            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.TP_SL_INFO_CANCEL_REQUEST,
                messagePriority = msgPriority,
                requestID = NextRequestID,
                messageBody = msgData.Serialize()
            };

            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return;
            }

            _netPeer.Send(encryptedData, (byte)msgPriority, DeliveryMethod.ReliableOrdered);
            _notificationCallbacks[msg.requestID] = callback;
        }

        /// <summary>
        /// Order placement. The caller learns of the outcome only through the callback, since
        /// nothing is returned.
        /// </summary>
        public void SendPlaceOrderRequest(OrderRequestData msgData, Action<NotificationMessageData> callback,
            NetworkMessagePriority msgPriority = NetworkMessagePriority.DEFAULT)
        {
            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.PLACE_ORDER,
                messagePriority = msgPriority,
                requestID = NextRequestID,
                messageBody = msgData.Serialize()
            };

            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return;
            }

            _netPeer.Send(encryptedData, (byte)msgPriority, DeliveryMethod.ReliableOrdered);
            _notificationCallbacks[msg.requestID] = callback;
        }

        /// <summary>
        /// The double price is converted to decimal. That conversion throws OverflowException for
        /// NaN, infinity or values beyond decimal's range, before anything is sent.
        /// </summary>
        public void SendMoveOrderRequest(ExchangeType exchangeType, MarketType marketType, string clientOrderId, double newPrice, in OrderSettings orderSettings,
            Action<NotificationMessageData> callback, NetworkMessagePriority msgPriority = NetworkMessagePriority.DEFAULT)
        {
            var phData = new OrderRequestData
            {
                exchangeType = exchangeType,
                marketType = marketType,
                price = (decimal)newPrice,
                clientOrderId = clientOrderId,
                orderSettings = orderSettings
            };

            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.MOVE_ORDER,
                messagePriority = msgPriority,
                requestID = NextRequestID,
                messageBody = phData.Serialize()
            };

            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return;
            }

            _netPeer.Send(encryptedData, (byte)msgPriority, DeliveryMethod.ReliableOrdered);
            _notificationCallbacks[msg.requestID] = callback;
        }

        /// <summary>
        /// Identifies the order by symbol and client order ID. Unset fields of OrderRequestData
        /// keep their defaults.
        /// </summary>
        public void SendCancelOrderRequest(ExchangeType exchangeType, MarketType marketType, string symbol, string clientOrderId, Action<NotificationMessageData> callback,
            NetworkMessagePriority msgPriority = NetworkMessagePriority.DEFAULT)
        {
            var phData = new OrderRequestData
            {
                exchangeType = exchangeType,
                marketType = marketType,
                symbol = symbol,
                clientOrderId = clientOrderId
            };

            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.CANCEL_ORDER,
                messagePriority = msgPriority,
                requestID = NextRequestID,
                messageBody = phData.Serialize()
            };

            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return;
            }

            _netPeer.Send(encryptedData, (byte)msgPriority, DeliveryMethod.ReliableOrdered);
            _notificationCallbacks[msg.requestID] = callback;
        }

        /// <summary>
        /// Either cancelAll or orderListData selects what is cancelled. Both are serialized
        /// together for the server to interpret.
        /// </summary>
        public void SendCancelOrderListRequest(ExchangeType exchangeType, bool cancelAll, OrderListData orderListData, string symbol, MarketType marketType, Action<NotificationMessageData> callback,
            NetworkMessagePriority msgPriority = NetworkMessagePriority.DEFAULT)
        {
            var orderListCancelReqData = new OrderListCancelRequestData
            {
                exchangeType = exchangeType,
                marketType = marketType,
                cancelAll = cancelAll,
                symbol = symbol,
                orderListData = orderListData
            };

            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.CANCEL_ORDER_LIST,
                messagePriority = msgPriority,
                requestID = NextRequestID,
                messageBody = orderListCancelReqData.Serialize()
            };

            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return;
            }

            _netPeer.Send(encryptedData, (byte)msgPriority, DeliveryMethod.ReliableOrdered);
            _notificationCallbacks[msg.requestID] = callback;
        }


        /// <summary>
        /// Closes a position by TP/SL. Percentage is left unset, unlike SendClosePositionRequest.
        /// </summary>
        public void SendClosePositionByTPSLRequest(ExchangeType exchangeType, PositionData positionData,
            OrderType orderType, Action<NotificationMessageData> callback,
            NetworkMessagePriority msgPriority = NetworkMessagePriority.DEFAULT)
        {
            var phData = new PositionCloseRequest
            {
                exchangeType = exchangeType,
                positionData = positionData,
                orderType = orderType
            };

            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.CLOSE_POSITON_BY_TP_SL,
                messagePriority = msgPriority,
                requestID = NextRequestID,
                messageBody = phData.Serialize()
            };

            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return;
            }

            _netPeer.Send(encryptedData, (byte)msgPriority, DeliveryMethod.ReliableOrdered);
            _notificationCallbacks[msg.requestID] = callback;
        }

        /// <summary>
        /// Sends both the take-profit and stop-loss settings with the position.
        /// </summary>
        public void SendResetTPSLRequest(ExchangeType exchangeType, PositionData positionData,
            TakeProfitSettings takeProfitSettings, StopLossSettings stopLossSettings, Action<NotificationMessageData> callback,
            NetworkMessagePriority msgPriority = NetworkMessagePriority.DEFAULT)
        {
            var phData = new ResetTPSLRequest
            {
                exchangeType = exchangeType,
                positionData = positionData,
                takeProfitSettings = takeProfitSettings,
                stopLossSettings = stopLossSettings
            };

            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.RESET_TP_SL_REQUEST,
                messagePriority = msgPriority,
                requestID = NextRequestID,
                messageBody = phData.Serialize()
            };

            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return;
            }

            _netPeer.Send(encryptedData, (byte)msgPriority, DeliveryMethod.ReliableOrdered);
            _notificationCallbacks[msg.requestID] = callback;
        }

        /// <summary>
        /// Same payload type as the TP/SL close, but with a percentage and a different message
        /// type.
        /// </summary>
        public void SendClosePositionRequest(ExchangeType exchangeType, PositionData positionData,
            OrderType orderType, double percentage, Action<NotificationMessageData> callback,
            NetworkMessagePriority msgPriority = NetworkMessagePriority.DEFAULT)
        {
            var phData = new PositionCloseRequest
            {
                exchangeType = exchangeType,
                positionData = positionData,
                orderType = orderType,
                percentage = percentage
            };

            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.POSITION_CLOSE_REQUEST,
                messagePriority = msgPriority,
                requestID = NextRequestID,
                messageBody = phData.Serialize()
            };

            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return;
            }

            _netPeer.Send(encryptedData, (byte)msgPriority, DeliveryMethod.ReliableOrdered);
            _notificationCallbacks[msg.requestID] = callback;
        }

        /// <summary>
        /// Overwrites the request's exchangeType with the separate argument before serialization,
        /// so the argument wins over any value the request already carried.
        /// </summary>
        public void SendChangePositionMargin(ExchangeType exchangeType, ChangePositionMarginRequest changePositionMarginData, Action<NotificationMessageData> callback,
            NetworkMessagePriority msgPriority = NetworkMessagePriority.DEFAULT)
        {
            changePositionMarginData.exchangeType = exchangeType;

            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.CHANGE_POSITION_MARGIN,
                messagePriority = msgPriority,
                requestID = NextRequestID,
                messageBody = changePositionMarginData.Serialize()
            };

            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return;
            }

            _netPeer.Send(encryptedData, (byte)msgPriority, DeliveryMethod.ReliableOrdered);
            _notificationCallbacks[msg.requestID] = callback;
        }

        /// <summary>
        /// Sends the order data unchanged, with the TP/SL update message type.
        /// </summary>
        public void SendOrderTPSLUpdateRequest(OrderRequestData msgData,
            Action<NotificationMessageData> callback, NetworkMessagePriority msgPriority = NetworkMessagePriority.DEFAULT)
        {
            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.ORDER_TP_SL_UPDATE,
                messagePriority = msgPriority,
                requestID = NextRequestID,
                messageBody = msgData.Serialize()
            };

            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return;
            }

            _netPeer.Send(encryptedData, (byte)msgPriority, DeliveryMethod.ReliableOrdered);
            _notificationCallbacks[msg.requestID] = callback;
        }

        /// <summary>
        /// A one-shot kline list. The callback goes into the kline dictionary and stays there, so
        /// any later KLINE_UPDATE_RESULT with this ID also reaches it.
        /// </summary>
        public void SendGetKlineListRequest(ExchangeType exchangeType, MarketType marketType, string symbol, KlineInterval interval, short limit,
            Action<KlineListData> callback)
        {
            KlineListRequestData klineLreq = new KlineListRequestData
            {
                exchangeType = exchangeType,
                marketType = marketType,
                interval = interval,
                symbol = symbol,
                limit = limit
            };
            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.KLINE_LIST_REQUEST,
                requestID = NextRequestID,
                messageBody = klineLreq.Serialize()
            };

            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return;
            }

            _netPeer.Send(encryptedData, (byte)DeliveryChannel.Control, DeliveryMethod.ReliableOrdered);
            _klineUpdateCallbacks[msg.requestID] = callback;
        }

        /// <returns>request ID</returns>
        public int SendReportListRequest(ReportRequestData requestData, Action<ReportListData> callback)
        {
            // Returns the request ID, or -1 on encryption failure, so callers can tell replies
            // apart.
            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.REPORT_LIST_REQUEST,
                requestID = NextRequestID,
                messageBody = requestData.Serialize()
            };

            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return -1;
            }

            _netPeer.Send(encryptedData, (byte)DeliveryChannel.Control, DeliveryMethod.ReliableOrdered);
            _reportListCallbacks[msg.requestID] = callback;

            return msg.requestID;
        }

        /// <returns>request ID</returns>
        public int SendReportCommentsRequest(Action<ReportsFieldData> callback)
        {
            // The field type COMMENT selects which report field the server returns.
            var requestData = new ReportsFieldData { fieldType = ReportsFieldData.FieldType.COMMENT };
            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.REPORTS_FIELD_REQUEST,
                requestID = NextRequestID,
                messageBody = requestData.Serialize()
            };

            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return -1;
            }

            _netPeer.Send(encryptedData, (byte)DeliveryChannel.Control, DeliveryMethod.ReliableOrdered);
            _reportsFieldCallbacks[msg.requestID] = callback;

            return msg.requestID;
        }

        /// <returns>request ID</returns>
        public int SendReportsDateRequest(Action<ReportsFieldData> callback)
        {
            // Same message type as the comments request. The field type DATE and the request ID
            // are the only differences.
            var requestData = new ReportsFieldData { fieldType = ReportsFieldData.FieldType.DATE };
            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.REPORTS_FIELD_REQUEST,
                requestID = NextRequestID,
                messageBody = requestData.Serialize()
            };

            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return -1;
            }

            _netPeer.Send(encryptedData, (byte)DeliveryChannel.Control, DeliveryMethod.ReliableOrdered);
            _reportsFieldCallbacks[msg.requestID] = callback;

            return msg.requestID;
        }

        public int SendTransferFundsRequest(ExchangeType exchangeType, MarketType transferFrom, string asset, double amount, MarketType transferTo, Action<NotificationMessageData> callback)
        {
            // Moves funds between market types. Returns the request ID or -1.
            var phData = new TransferFundsRequestData()
            {
                exchangeType = exchangeType,
                transferFrom = transferFrom,
                transferTo = transferTo,
                asset = asset,
                amount = amount
            };

            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.TRANSFER_FUNDS_REQUEST,
                requestID = NextRequestID,
                messageBody = phData.Serialize()
            };

            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return -1;
            }

            _netPeer.Send(encryptedData, (byte)DeliveryChannel.Control, DeliveryMethod.ReliableOrdered);
            _notificationCallbacks[msg.requestID] = callback;

            return msg.requestID;
        }

        public int SendTransferAccountFundsRequest(ExchangeType exchangeType, AccountType transferFrom, string asset, double amount, AccountType transferTo, Action<NotificationMessageData> callback)
        {
            // Same shape as the market transfer but keyed by AccountType, with its own message
            // type.
            var phData = new TransferAccountFundsRequestData()
            {
                exchangeType = exchangeType,
                transferFrom = transferFrom,
                transferTo = transferTo,
                asset = asset,
                amount = amount
            };

            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.TRANSFER_ACCOUNT_FUNDS_REQUEST,
                requestID = NextRequestID,
                messageBody = phData.Serialize()
            };

            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return -1;
            }

            _netPeer.Send(encryptedData, (byte)DeliveryChannel.Control, DeliveryMethod.ReliableOrdered);
            _notificationCallbacks[msg.requestID] = callback;

            return msg.requestID;
        }

        public int SendModifyLeverageRequest(ModifyLeverageRequestData msgData, Action<NotificationMessageData> callback)
        {
            // Returns the request ID or -1. The reply is expected as a notification.
            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.MODIFY_LEVERAGE_REQUEST,
                requestID = NextRequestID,
                messageBody = msgData.Serialize()
            };

            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return -1;
            }

            _netPeer.Send(encryptedData, (byte)DeliveryChannel.Control, DeliveryMethod.ReliableOrdered);
            _notificationCallbacks[msg.requestID] = callback;

            return msg.requestID;
        }

        public int SendModifyLeverageBuySellRequest(ModifyLeverageBuySellRequestData msgData, Action<NotificationMessageData> callback)
        {
            // Returns the request ID or -1. The reply is expected as a notification.
            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.MODIFY_LEVERAGE_BUY_SELL_REQUEST,
                requestID = NextRequestID,
                messageBody = msgData.Serialize()
            };

            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return -1;
            }

            _netPeer.Send(encryptedData, (byte)DeliveryChannel.Control, DeliveryMethod.ReliableOrdered);
            _notificationCallbacks[msg.requestID] = callback;

            return msg.requestID;
        }

        public int SendModifyMarginTypeRequest(ModifyMarginTypeRequestData msgData, Action<NotificationMessageData> callback)
        {
            // Returns the request ID or -1. The reply is expected as a notification.
            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.MODIFY_MARGIN_TYPE_REQUEST,
                requestID = NextRequestID,
                messageBody = msgData.Serialize()
            };

            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return -1;
            }

            _netPeer.Send(encryptedData, (byte)DeliveryChannel.Control, DeliveryMethod.ReliableOrdered);
            _notificationCallbacks[msg.requestID] = callback;

            return msg.requestID;
        }

        public int SendModifyMultiAssetMode(MultiAssetModeRequestData msgData, Action<NotificationMessageData> callback)
        {
            // The callback sits in the notification dictionary. Results typed
            // MULTI_ASSET_MODE_REQUEST are routed to the UDS dictionary instead.
            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.MULTI_ASSET_MODE_REQUEST,
                requestID = NextRequestID,
                messageBody = msgData.Serialize()
            };

            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return -1;
            }

            _netPeer.Send(encryptedData, (byte)DeliveryChannel.Control, DeliveryMethod.ReliableOrdered);
            _notificationCallbacks[msg.requestID] = callback;

            return msg.requestID;
        }

        public int SendPanicSellRequest(ExchangeType exchangeType, MarketType marketType, string asset, bool isPanicSelling, Action<NotificationMessageData> callback,
            NetworkMessagePriority msgPriority = NetworkMessagePriority.DEFAULT)
        {
            // The asset argument is written into the symbol field. Returns the request ID or -1.
            var phData = new PanicSellRequestData
            {
                exchangeType = exchangeType,
                marketType = marketType,
                isPanicSelling = isPanicSelling,
                symbol = asset
            };

            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.PANIC_SELL_REQUEST,
                messagePriority = msgPriority,
                requestID = NextRequestID,
                messageBody = phData.Serialize()
            };

            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return -1;
            }

            _netPeer.Send(encryptedData, (byte)msgPriority, DeliveryMethod.ReliableOrdered);
            _notificationCallbacks[msg.requestID] = callback;

            return msg.requestID;
        }

        /// <summary>
        /// Overload for a TP/SL entry, with a different message type and no return value.
        /// </summary>
        public void SendPanicSellRequest(TPSLInfoData msgData, Action<NotificationMessageData> callback,
            NetworkMessagePriority msgPriority = NetworkMessagePriority.DEFAULT)
        {
            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.TP_SL_INFO_PANIC_SELL_REQUEST,
                messagePriority = msgPriority,
                requestID = NextRequestID,
                messageBody = msgData.Serialize()
            };

            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return;
            }

            _netPeer.Send(encryptedData, (byte)msgPriority, DeliveryMethod.ReliableOrdered);
            _notificationCallbacks[msg.requestID] = callback;
        }

        /// <returns>request ID</returns>
        public int SendTickerPrice24Request(ExchangeType exchangeType, MarketType marketType, string symbol,
            Action<TickerPrice24ListData> callback)
        {
            var phData = new TickerPrice24RequestData
            {
                exchangeType = exchangeType,
                marketType = marketType,
                symbol = symbol
            };

            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.TICKER_PRICE_24_REQUEST,
                requestID = NextRequestID,
                messageBody = phData.Serialize()
            };

            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return -1;
            }

            _netPeer.Send(encryptedData, (byte)DeliveryChannel.Control, DeliveryMethod.ReliableOrdered);
            _tickerPrice24ListCallbacks[msg.requestID] = callback;
            return msg.requestID;
        }

        public void SendAlgorithmRequest(AlgorithmData msgData, Action<NotificationMessageData> callback)
        {
            // Sent on Control whatever the priority. The reply is expected as a notification.
            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.ALGORITHM_REQUEST,
                requestID = NextRequestID,
                messageBody = msgData.Serialize()
            };

            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return;
            }

            _netPeer.Send(encryptedData, (byte)DeliveryChannel.Control, DeliveryMethod.ReliableOrdered);
            _notificationCallbacks[msg.requestID] = callback;
        }

        public void SendAlgorithmListRequest(AlgorithmListData msgData, Action<NotificationMessageData> callback,
            NetworkMessagePriority msgPriority = NetworkMessagePriority.DEFAULT)
        {
            // Unlike SendAlgorithmRequest, this honours the priority as the channel.
            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.ALGORITHM_LIST_REQUEST,
                messagePriority = msgPriority,
                requestID = NextRequestID,
                messageBody = msgData.Serialize()
            };

            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return;
            }

            _netPeer.Send(encryptedData, (byte)msgPriority, DeliveryMethod.ReliableOrdered);
            _notificationCallbacks[msg.requestID] = callback;
        }

        public void SendArchiveRequest(TradeRequestCommand reqCommand, ExchangeType exchangeType, MarketType marketType, string symbol, LongRange range,
            Action<ArchiveData> callback, long visFrom = 0, long visTo = 0)
        {
            // Goes through TrySendRequest with encryption requested. The callback is stored only
            // if the send succeeded, and the entry stays for later archive results.
            var requestData = new TradeRequestData(reqCommand, exchangeType, marketType, symbol, range, visFrom, visTo);

            if (TrySendRequest(requestData, NetworkMessageType.ARCHIVE_REQUEST, out var requestID, true))
            {
                _archiveCallbacks[requestID] = callback;
            }
        }

        public void CancelArchiveRequest(ExchangeType exchangeType, MarketType marketType, string symbol)
        {
            // Sends a Cancel command for the symbol with zero range and bounds. A failure is
            // logged, but no callback is involved.
            var requestData = new TradeRequestData(TradeRequestCommand.Cancel, exchangeType, marketType, symbol, 0, 0, 0);

            if (!TrySendRequest(requestData, NetworkMessageType.ARCHIVE_REQUEST, out var _, true))
            {
                MTLog(MTLogLevel.ERROR, $"Unable to send cancel request for [{exchangeType}|{marketType}|{symbol}]!");
            }
        }

        public void SendGetCurrentProfileSettingsRequest(Action<ProfileSettingsData> callback)
        {
            // Delegates with an empty profile name, which is serialized as given.
            SendGetProfileSettingsRequest("", callback);
        }

        public void SendGetProfileSettingsRequest(string profileName, Action<ProfileSettingsData> callback)
        {
            // Sent through TrySendRequest. The callback is removed on its first result, so each
            // call gets at most one reply.
            var requestData = ProfileSettingsData.CreateGetProfileRequest(profileName);

            if (TrySendRequest(requestData, NetworkMessageType.PROFILE_SETTINGS_REQUEST, out var requestID, true))
            {
                _profileSettingsCallbacks[requestID] = callback;
            }
        }

        public void SendUpdateProfileSettingsRequest(
            string profileName, Dictionary<string, string> updated, HashSet<string> deleted,
            Action<ProfileSettingsData> callback)
        {
            // The updated and deleted keys travel in one request. The reply is one-shot like the
            // get request.
            var requestData = ProfileSettingsData.CreateUpdateProfileRequest(profileName, updated, deleted);

            if (TrySendRequest(requestData, NetworkMessageType.PROFILE_SETTINGS_REQUEST, out var requestID, true))
            {
                _profileSettingsCallbacks[requestID] = callback;
            }
        }

        public void SendDustRequest(DustRequestType requestType, ExchangeType exchangeType, Action<DustResultData> callback = null)
        {
            var requestData = new DustRequestData
            {
                requestType = requestType,
                exchangeType = exchangeType,
            };

            // Unlike the other request methods, this throws InvalidOperationException when
            // serialization, packing or encryption fails, because SendRequest converts the failure
            // into an exception.
            var requestID = SendRequest(NetworkMessageType.DUST_REQUEST, requestData);
            if (callback != null)
            {
                _dustRequestCallbacks[requestID] = callback;
            }
        }

        /// <summary>
        /// Shared send path: serialize, pack, encrypt if requested, and send on the priority
        /// channel. Each failure logs the data type, sets requestID to -1 and returns false. An ID
        /// drawn before a later failure is not reused.
        /// </summary>
        private bool TrySendRequest(NetworkData data, NetworkMessageType messageType, out int requestID, bool isEncryptionNeeded = true,
            DeliveryMethod deliveryMethod = DeliveryMethod.ReliableOrdered, NetworkMessagePriority msgPriority = NetworkMessagePriority.DEFAULT)
        {
            var dataBytes = data.Serialize();
            if (dataBytes == null)
            {
                MTLog(MTLogLevel.ERROR, data.GetType().Name + " serialization error");
                requestID = -1;
                return false;
            }

            var msg = new NetworkMessage
            {
                messageType = messageType,
                messagePriority = msgPriority,
                requestID = NextRequestID,
                messageBody = dataBytes
            };
            var messageBytes = msg.Pack();
            if (messageBytes == null)
            {
                MTLog(MTLogLevel.ERROR, data.GetType().Name + " packing error");
                requestID = -1;
                return false;
            }

            // isEncryptionNeeded is passed through to TryEncrypt. Every caller shown here leaves
            // it true.
            if (!TryEncrypt(msg.messageType, messageBytes, _cryptoKey, out var encryptedData, isEncryptionNeeded))
            {
                MTLog(MTLogLevel.ERROR, data.GetType().Name + " encryption error");
                requestID = -1;
                return false;
            }

            // The priority's numeric value doubles as the channel index, as in the other
            // priority-aware senders.
            _netPeer.Send(encryptedData, (byte)msgPriority, deliveryMethod);
            requestID = msg.requestID;
            return true;
        }

        /// <summary>
        /// Throwing wrapper around TrySendRequest. It always uses default priority, so the channel
        /// is the default priority's value.
        /// </summary>
        private int SendRequest(NetworkMessageType messageType, NetworkData data, bool isEncryptionNeeded = true,
            DeliveryMethod deliveryMethod = DeliveryMethod.ReliableOrdered)
        {
            if (!TrySendRequest(data, messageType, out var requestID, isEncryptionNeeded, deliveryMethod))
            {
                throw new InvalidOperationException($"Sending of {messageType} message failed");
            }

            return requestID;
        }

        public void SendDepositRequest(DepositRequestData requestData, Action<DepositRequestData> callback,
            NetworkMessagePriority msgPriority = NetworkMessagePriority.DEFAULT)
        {
            // The priority is passed by name, so the encryption flag and delivery method keep
            // their defaults.
            if (TrySendRequest(requestData, NetworkMessageType.DEPOSIT_REQUEST, out var requestID,
                    msgPriority: msgPriority))
            {
                _depositRequestCallbacks[requestID] = callback;
            }
        }

        public void SendSignalDataRequest(SignalData signalData)
        {
            // Fire-and-forget: no callback is stored and no ID is returned.
            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.SIGNAL_DATA_REQUEST,
                requestID = NextRequestID,
                messageBody = signalData.Serialize()
            };

            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return;
            }

            _netPeer.Send(encryptedData, (byte)DeliveryChannel.Control, DeliveryMethod.ReliableOrdered);
        }

        public void SendTradingPerformanceRequest(TradingPerformanceRequestData request)
        {
            // Stores no callback. Results come only through a trading-performance subscription.
            var msg = new NetworkMessage
            {
                messageType = NetworkMessageType.TRADING_PERFORMANCE_REQUEST,
                requestID = NextRequestID,
                messageBody = request.Serialize()
            };

            if (!TryMessageEncrypt(msg, out var encryptedData))
            {
                return;
            }

            _netPeer.Send(encryptedData, (byte)DeliveryChannel.Control, DeliveryMethod.ReliableOrdered);
        }

        public void SendMarketLiveAlgorithmsRequest(LiveMarketAlgorithmsRequestData request, Action<ReportListData> callback)
        {
            // The callback is stored only on a successful send. Results arrive as
            // LIVE_MARKET_ALGORITHMS_RESULT with this ID.
            if (TrySendRequest(request, NetworkMessageType.LIVE_MARKET_ALGORITHM_REQUEST, out var requestID))
            {
                _marketLiveAlgorithmsRequestCallbacks[requestID] = callback;
            }
        }

        public void SendAutoStopsAlgorithmsRequest(AutoStopsAlgorithmsRequestData request, Action<ReportListData> callback)
        {
            // Same flow, with AUTO_STOPS_ALGORITHMS_RESULT routed to its own dictionary.
            if (TrySendRequest(request, NetworkMessageType.AUTO_STOPS_ALGORITHM_REQUEST, out var requestID))
            {
                _autoStopsAlgorithmsRequestCallbacks[requestID] = callback;
            }
        }

        public int SendTradesRequest(ExchangeType exchangeType, MarketType marketType, string symbol, long toTimestamp, long minTradeId, Action<TradeListData> callback)
        {
            // Requests trades up to toTimestamp starting from minTradeId. The range and first
            // bound are passed as zero.
            var requestData = new TradeRequestData(TradeRequestCommand.GetData, exchangeType, marketType, symbol, 0, 0, toTimestamp, minTradeId: minTradeId);
            if (TrySendRequest(requestData, NetworkMessageType.TRADES_REQUEST, out var requestID, msgPriority: NetworkMessagePriority.DEFAULT))
            {
                _tradeUpdateCallbacks[requestID] = callback;
            }

            // On failure TrySendRequest has set requestID to -1, so the caller gets -1 and no
            // callback is stored.
            return requestID;
        }


    }

}
