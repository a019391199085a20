// Stand-in for the trading Core service: answers each request of a client from the profile's CoreState and pushes changes to subscribers.
using System.Collections.Concurrent;
using LandeRo;
using LandeRo.EventDatas;
using LandeRo.Network;
using LandeRo.Types;
using LandeRo.Utils;
using LiteNetLib;

namespace Core
{
    public class CoreMessageProcessor : IMessageProcessor
    {
        // Time for a reply to leave before a restart disconnects the clients
        private const int ServiceCommandDelay = 300;

        private readonly byte[] _cryptoKey;
        private readonly CoreState _state;
        private readonly Subscriptions _subscriptions = new();
        private readonly ServiceHandlers _service;
        private readonly OrderHandlers _orders;
        private readonly AccountHandlers _account;
        private readonly TPSLHandlers _tpsl;
        private readonly AlgorithmHandlers _algorithms;
        private readonly ProfileHandlers _profile;

        public NetPeer NetPeer { get; set; }
        public NetManager NetManager { get; set; }
        public ConcurrentQueue<EventData> EventDataQueue { get; set; }
        public ConcurrentQueue<EventData> ImportantEventDataQueue { get; set; }

        public CoreMessageProcessor(byte[] cryptoKey, CoreState state)
        {
            _cryptoKey = cryptoKey;
            _state = state;
            _service = new ServiceHandlers(state, () => Later(() => NetManager.DisconnectAll()));
            _orders = new OrderHandlers(state);
            _account = new AccountHandlers(state);
            _tpsl = new TPSLHandlers(state);
            _algorithms = new AlgorithmHandlers(state);
            _profile = new ProfileHandlers(state);
        }

        public void ProcessData(NetworkMessageType msgType, byte[] messageData, NetPeer netPeer = null)
        {
            var msg = new NetworkMessage();
            if (!LandeRoUtils.TryDecrypt(msgType, messageData, _cryptoKey, out var decrypted) || !msg.Unpack(decrypted))
            {
                return;
            }

            Console.WriteLine($"[{_state.ProfileName}] {msg.messageType} #{msg.requestID} ({msg.messageBody.Length} bytes)");
            lock (_state)
            {
                Process(netPeer, msg);
                PushChanges();
            }
        }

        public void RemovePeer(NetPeer peer)
        {
            lock (_state)
            {
                _subscriptions.RemovePeer(peer);
            }
        }

        private void Process(NetPeer peer, NetworkMessage msg)
        {
            var id = msg.requestID;
            switch (msg.messageType)
            {
                case NetworkMessageType.CONNECTION_INFO_REQUEST:
                    Reply(peer, NetworkMessageType.CONNECTION_INFO_RESULT, id, _service.ConnectionInfo(peer));
                    break;
                case NetworkMessageType.CORE_STATUS_SUBSCRIBE:
                    _subscriptions.Add(peer, id, msg.messageType);
                    Reply(peer, NetworkMessageType.CORE_STATUS_RESULT, id, _service.CoreStatus());
                    break;
                case NetworkMessageType.UDS_SUBSCRIBE:
                    _subscriptions.Add(peer, id, msg.messageType);
                    foreach (var market in _state.Markets)
                    {
                        PushUDS(peer, id, market);
                    }
                    break;
                case NetworkMessageType.ALGORITHMS_SUBSCRIBE:
                    _subscriptions.Add(peer, id, msg.messageType);
                    Reply(peer, NetworkMessageType.ALGORITHM_LIST_RESULT, id, _state.Algorithms);
                    break;
                case NetworkMessageType.ALGORITHMS_TP_SL_SUBSCRIBE:
                    _subscriptions.Add(peer, id, msg.messageType);
                    Reply(peer, NetworkMessageType.ALGORITHMS_TP_SL_UPDATE, id, _state.TPSLs);
                    break;
                case NetworkMessageType.CORE_STATUS_UNSUBSCRIBE:
                case NetworkMessageType.UDS_UNSUBSCRIBE:
                case NetworkMessageType.ALGORITHMS_UNSUBSCRIBE:
                case NetworkMessageType.ALGORITHMS_TP_SL_UNSUBSCRIBE:
                    _subscriptions.Remove(peer, id);
                    break;
                case NetworkMessageType.PLACE_ORDER:
                    Answer<OrderRequestData>(peer, msg, NetworkMessageType.ORDER_RESULT, _orders.PlaceOrder);
                    break;
                case NetworkMessageType.CANCEL_ORDER:
                    Answer<OrderRequestData>(peer, msg, NetworkMessageType.ORDER_RESULT, _orders.CancelOrder);
                    break;
                case NetworkMessageType.CANCEL_ORDER_LIST:
                    Answer<OrderListCancelRequestData>(peer, msg, NetworkMessageType.ORDER_RESULT, _orders.CancelOrderList);
                    break;
                case NetworkMessageType.PANIC_SELL_REQUEST:
                    Answer<PanicSellRequestData>(peer, msg, NetworkMessageType.ORDER_RESULT, _orders.PanicSell);
                    break;
                case NetworkMessageType.MODIFY_LEVERAGE_REQUEST:
                    Answer<ModifyLeverageRequestData>(peer, msg, NetworkMessageType.NOTIFICATION_MESSAGE, _account.ModifyLeverage);
                    break;
                case NetworkMessageType.MODIFY_MARGIN_TYPE_REQUEST:
                    Answer<ModifyMarginTypeRequestData>(peer, msg, NetworkMessageType.NOTIFICATION_MESSAGE, _account.ModifyMarginType);
                    break;
                case NetworkMessageType.TRANSFER_FUNDS_REQUEST:
                    Answer<TransferFundsRequestData>(peer, msg, NetworkMessageType.NOTIFICATION_MESSAGE, _account.TransferFunds);
                    break;
                case NetworkMessageType.ALGORITHM_REQUEST:
                    Answer<AlgorithmData>(peer, msg, NetworkMessageType.NOTIFICATION_MESSAGE, _algorithms.AlgorithmRequest);
                    break;
                case NetworkMessageType.TP_SL_INFO_CANCEL_REQUEST:
                    Answer<TPSLInfoData>(peer, msg, NetworkMessageType.ORDER_RESULT, _tpsl.CancelTPSL);
                    break;
                case NetworkMessageType.TP_SL_INFO_PANIC_SELL_REQUEST:
                    Answer<TPSLInfoData>(peer, msg, NetworkMessageType.ORDER_RESULT, _tpsl.PanicSellTPSL);
                    break;
                case NetworkMessageType.TP_SL_INFO_SPLIT_REQUEST:
                    Answer<TPSLInfoData>(peer, msg, NetworkMessageType.ORDER_RESULT, _tpsl.SplitTPSL);
                    break;
                case NetworkMessageType.TP_SL_INFO_JOIN_REQUEST:
                    Answer<TPSLInfoListData>(peer, msg, NetworkMessageType.ORDER_RESULT, _tpsl.JoinTPSL);
                    break;
                case NetworkMessageType.REPORT_LIST_REQUEST:
                    Answer<ReportRequestData>(peer, msg, NetworkMessageType.REPORT_LIST_RESULT, _profile.ReportList);
                    break;
                case NetworkMessageType.PROFILE_SETTINGS_REQUEST:
                    if (ProfileSettingsData.TryDeserialize(in msg, out var settingsRequest))
                    {
                        Reply(peer, NetworkMessageType.PROFILE_SETTINGS_REQUEST, id, _profile.ProfileSettings(settingsRequest));
                    }
                    break;
                case NetworkMessageType.SIGNAL_DATA_REQUEST:
                    var signal = new SignalData();
                    if (signal.Deserialize(msg.messageBody))
                    {
                        _profile.Signal(signal);
                    }
                    break;
                case NetworkMessageType.CORE_SERVICE_COMMAND:
                    Answer<CoreServiceControllerData>(peer, msg, NetworkMessageType.CORE_SERVICE_REPLY, _service.ServiceCommand);
                    break;
            }
        }

        // Deserializes the request, lets the handler answer it and replies with the request's id
        private void Answer<T>(NetPeer peer, NetworkMessage msg, NetworkMessageType replyType, Func<T, NetworkData> handler) where T : NetworkData, new()
        {
            var request = new T();
            var reply = request.Deserialize(msg.messageBody) ? handler(request) : Replies.Error($"Malformed {msg.messageType}");
            Reply(peer, replyType, msg.requestID, reply);
        }

        // Sends what the request changed to the subscribers: account and orders of each changed market, algorithms, TP/SL, status
        private void PushChanges()
        {
            foreach (var (peer, id) in _subscriptions.Of(NetworkMessageType.UDS_SUBSCRIBE))
            {
                foreach (var market in _state.ChangedMarkets)
                {
                    PushUDS(peer, id, market);
                }
            }
            if (_state.AlgorithmsChanged)
            {
                Push(NetworkMessageType.ALGORITHMS_SUBSCRIBE, NetworkMessageType.ALGORITHM_LIST_RESULT, _state.Algorithms);
            }
            if (_state.TPSLsChanged)
            {
                Push(NetworkMessageType.ALGORITHMS_TP_SL_SUBSCRIBE, NetworkMessageType.ALGORITHMS_TP_SL_UPDATE, _state.TPSLs);
            }
            if (_state.StatusChanged)
            {
                Push(NetworkMessageType.CORE_STATUS_SUBSCRIBE, NetworkMessageType.CORE_STATUS_RESULT, _service.CoreStatus());
            }

            _state.ChangedMarkets.Clear();
            _state.AlgorithmsChanged = _state.TPSLsChanged = _state.StatusChanged = false;
        }

        private void PushUDS(NetPeer peer, int id, MarketType market)
        {
            Reply(peer, NetworkMessageType.UDS_ACCOUNT_INFO_RESULT, id, _state.Accounts[market]);
            Reply(peer, NetworkMessageType.UDS_ORDER_LIST_RESULT, id, _state.Orders[market]);
        }

        private void Push(NetworkMessageType subscription, NetworkMessageType type, NetworkData data)
        {
            foreach (var (peer, id) in _subscriptions.Of(subscription))
            {
                Reply(peer, type, id, data);
            }
        }

        private void Reply(NetPeer peer, NetworkMessageType type, int requestID, NetworkData data)
        {
            var msg = new NetworkMessage { messageType = type, requestID = requestID, messageBody = data.Serialize() };
            if (LandeRoUtils.TryEncrypt(type, msg.Pack(), _cryptoKey, out var encrypted))
            {
                peer.Send(encrypted, (byte)DeliveryChannel.Control, DeliveryMethod.ReliableOrdered);
            }
        }

        private static void Later(Action action)
        {
            Task.Delay(ServiceCommandDelay).ContinueWith(_ => action());
        }
    }
}
