/*
 * Turns encrypted messages from the server into typed event records and puts them on one of two
 * concurrent queues. ProcessData passes each message to ProcessAndEnqueueData, which decrypts it
 * with the stored key, unpacks it into a NetworkMessage and switches on the message type to a
 * handler. Each handler builds the matching payload object from the message body and passes it to
 * DataEnqueue with a fixed importance flag, and that flag picks the queue. A failure at any stage
 * is logged (or, for dust results, just ignored) and the message is dropped; nothing is thrown or
 * returned to the caller. Both queue properties must be assigned before the first message arrives,
 * because the constructor only stores the key.
 */
using System.Collections.Concurrent;
using LiteNetLib;
using LandeRo.EventDatas;
using LandeRo.Network;
using LandeRo.Types;
using LandeRo.Utils;

namespace LandeRo
{
	/// <summary>
	/// Shared state is the key and the two queues. Every other object is created fresh for each
	/// message, so one message leaves nothing behind for the next apart from the entries it
	/// enqueues.
	/// </summary>
	public class ClientMessageProcessor : IMessageProcessor
	{
		/// <summary>
		/// Set once in the constructor and passed to TryDecrypt for every message. The array
		/// reference is stored as given, so later changes to that array by the caller affect all
		/// decryption from then on.
		/// </summary>
		private readonly byte[]         _cryptoKey;

		public NetPeer                  NetPeer   { get; set; }
		public NetManager               NetManager{ get; set; }

		/// <summary>
		/// Receives events whose handler passes isImportant = false, such as depth, trade, kline
		/// and mark-price updates and algorithm data. It must be non-null before any of those
		/// message types arrive.
		/// </summary>
		public ConcurrentQueue<EventData> EventDataQueue { get; set; }
		/// <summary>
		/// Receives events whose handler passes isImportant = true, such as account, balance,
		/// order-update, position and leverage changes. It must be non-null before any of those
		/// message types arrive.
		/// </summary>
		public ConcurrentQueue<EventData> ImportantEventDataQueue { get; set; }

		/// <summary>
		/// Only the key is set here. Neither queue is created, so the owner must assign both
		/// properties before feeding messages in.
		/// </summary>
		public ClientMessageProcessor(byte[] cryptoKey)
		{
			_cryptoKey = cryptoKey;
		}

		/// <summary>
		/// Interface entry point. All the work is done in ProcessAndEnqueueData, so every caller
		/// gets the same decrypt, unpack and route sequence.
		/// </summary>
		public void ProcessData(NetworkMessageType msgType, byte[] messageData, NetPeer netPeer = null)
		{
			ProcessAndEnqueueData(msgType, messageData);
		}

		/// <summary>
		/// Returns nothing. The only visible outcome is either one EventData on a queue or a log
		/// line. Being protected, a derived class can run the same pipeline directly.
		/// </summary>
		protected void ProcessAndEnqueueData(NetworkMessageType msgType, byte[] messageData)
		{
			// A new message object is made for each call. Handlers receive it by reference and
			// DataEnqueue copies messageType and requestID out of it, so no handler keeps hold of
			// it.
			NetworkMessage data = new NetworkMessage();

			// DECRYPT
			byte[] decrptedMessageData;
			// The message type is passed to TryDecrypt along with the bytes and the key. If
			// decryption fails the method returns before unpacking, so no event is queued and the
			// requester gets no reply through the queues.
			if(!LandeRoUtils.TryDecrypt(msgType, messageData, _cryptoKey, out decrptedMessageData))
			{
				LandeRoUtils.MTLog(MTLogLevel.ERROR, "Decryption error");
				return;
			}

			// UNPACK
			if (!data.Unpack(decrptedMessageData))
			{
				// Unpack fills messageType, requestID and messageBody, which the handlers and
				// DataEnqueue read later. A failure here drops the message the same way a
				// decryption failure does.
				LandeRoUtils.MTLog(MTLogLevel.ERROR, "Unpack error");
				return;
			}

			// Routing uses the msgType argument, while DataEnqueue stamps each event with the
			// unpacked data.messageType. Example: a DEPTH_UPDATE_RESULT is decrypted and unpacked,
			// then DepthUpdateResult fills a DepthUpdateData from messageBody, then
			// DataEnqueue(..., false) places it on EventDataQueue.
			switch (msgType)
			{
				case NetworkMessageType.TRADE_PAIR_LIST_RESULT:
					TradePairListResult(in data);
					break;

				case NetworkMessageType.TRADE_PAIR_LISTING_RESULT:
					TradePairListingResult(in data);
					break;

				case NetworkMessageType.TICKER_LIST_DATA_RESULT:
					TickerListDataResult(in data);
					break;

				case NetworkMessageType.TRADE_PAIR_PRICE_LIST_RESULT:
					TradePairPriceListResult(in data);
					break;

				case NetworkMessageType.MAX_API_LIMIT_RESULT:
					MaxApiLimitResult(in data);
					break;

				case NetworkMessageType.DEPTH_UPDATE_RESULT:
					DepthUpdateResult(in data);
					break;

				case NetworkMessageType.TRADE_UPDATE_RESULT:
					TradeUpdateResult(in data);
					break;

				case NetworkMessageType.KLINE_UPDATE_RESULT:
					KlineUpdateResult(in data);
					break;

				case NetworkMessageType.MARK_PRICE_UPDATE_RESULT:
					MarkPriceUpdateResult(in data);
					break;

				// Both account-info and balance-list messages are parsed as AccountInfoData and go
				// to the important queue. A consumer tells them apart by the event's messageType.
				case NetworkMessageType.UDS_ACCOUNT_INFO_RESULT:
				case NetworkMessageType.UDS_BALANCE_LIST_RESULT:
					UDSAccountInfoResult(in data);
					break;

				case NetworkMessageType.UDS_ORDER_LIST_RESULT:
					UDSOrderListResult(in data);
					break;

				case NetworkMessageType.UDS_ORDER_UPDATE_RESULT:
					UDSOrderUpdateResult(in data);
					break;

				case NetworkMessageType.UDS_BALANCE_RESULT:
					UDSBalanceResult(in data);
					break;

				case NetworkMessageType.UDS_EXECUTION_RESULT:
					UDSExecutionResult(in data);
					break;

				case NetworkMessageType.UDS_LIST_STATUS_RESULT:
					UDSListStatusResult(in data);
					break;

				case NetworkMessageType.UDS_POSITIONS_RESULT:
					UDSPositionsResult(in data);
					break;

				case NetworkMessageType.ORDER_RESULT:
					OrderResult(in data);
					break;

				case NetworkMessageType.REPORT_LIST_RESULT:
					ReportListResult(in data);
					break;

				case NetworkMessageType.REPORTS_FIELD_RESULT:
					ReportsDateResult(in data);
					break;

				case NetworkMessageType.NOTIFICATION_MESSAGE:
					ExchangeNotificationResult(in data);
					break;

				case NetworkMessageType.TICKER_PRICE_24_RESULT:
					TickerPrice24Result(in data);
					break;

				case NetworkMessageType.CORE_STATUS_RESULT:
					CoreStatusResult(in data);
					break;

				case NetworkMessageType.ALGORITHM_DATA_RESULT:
					AlgorithmDataResult(in data);
					break;

				case NetworkMessageType.ALGORITHM_LIST_RESULT:
					AlgorithmListDataResult(in data);
					break;

				case NetworkMessageType.ALGORITHM_STATUS_DATA:
					AlgorithmStatusDataResult(in data);
					break;

				case NetworkMessageType.ALGORITHM_SYMBOL_STATUS_DATA:
					AlgorithmSymbolStatusDataResult(in data);
					break;

				case NetworkMessageType.ALGORITHMS_TP_SL_UPDATE:
					AlgorithmTPSLsUpdate(in data);
					break;

				case NetworkMessageType.LIVE_MARKET_RESULT:
					LiveMarketResult(in data);
					break;

				case NetworkMessageType.CONNECTION_INFO_RESULT:
					ConnectionInfoResult(in data);
					break;

				case NetworkMessageType.CORE_RESTART_NOTIFICATION:
					CoreRestartNotification(in data);
					break;

				// This message type is handled as a reply carrying settings, and its contents are
				// queued on the regular queue.
				case NetworkMessageType.PROFILE_SETTINGS_REQUEST:
					ProfileSettingsResponse(in data);
					break;

				// The core service reply is only logged by its handler and never reaches either
				// queue.
				case NetworkMessageType.CORE_SERVICE_REPLY:
					ProcessCoreServiceReply(in data);
					break;
				
				case NetworkMessageType.ARCHIVE_RESULT:
					ArchiveResponse(in data);
					break;

				case NetworkMessageType.ALGORITHM_PROFILING_DATA:
					AlgorithmProfilingDataResult(in data);
					break;

				case NetworkMessageType.LEVERAGE_INFO_UPDATE_DATA:
					ProcessLeverageInfoUpdateData(data);
					break;

				case NetworkMessageType.MARGIN_TYPE_INFO_UPDATE_DATA:
					ProcessMarginTypeInfoUpdateData(data);
					break;

				case NetworkMessageType.POSITION_MODE_INFO_UPDATE_DATA:
					ProcessPositionModeInfoUpdateData(data);
					break;

				case NetworkMessageType.DEPOSIT_REQUEST:
					ProcessDepositRequestData(data);
					break;

				case NetworkMessageType.TRADING_PERFORMANCE_RESULT:
					TradingPerformanceUpdateData(data);
					break;
				
				case NetworkMessageType.DUST_RESULT:
					DustResult(in data);
					break;

				case NetworkMessageType.MULTI_ASSET_MODE_REQUEST:
					MultiAssetModeRequest(data);
					break;
				
                // Both this case and the auto-stops case below parse the body as ReportListData,
                // as REPORT_LIST_RESULT does. Only messageType on the queued event separates them.
                case NetworkMessageType.LIVE_MARKET_ALGORITHMS_RESULT:
					LiveMarketAlgorithmsResult(in data);
					break;

                case NetworkMessageType.AUTO_STOPS_ALGORITHMS_RESULT:
					AutoStopsAlgorithmsResult(in data);
					break;
                
                case NetworkMessageType.FUNDING_ACCOUNT_RESULT:
					FundingAccountResult(in data);
					break;
                
                case NetworkMessageType.TRADES_RESULT:
                    TradesResult(in data);
                    break;
                
                case NetworkMessageType.TRIGGESRS_REQUEST:
                    TriggerRequest(in data);
                    break;

                // Any type without a case lands here and is logged as a warning and dropped. A new
                // NetworkMessageType therefore needs its own case before its data can reach a
                // queue.
                default:
					LandeRoUtils.MTLog(MTLogLevel.WARNING, $"ClientMessageProcessor.ProcessData: UNHANDLED TYPE {msgType}");
					break;
			}
		}

		// Receiving data from server

		private void ConnectionInfoResult(in NetworkMessage data)
		{
			// The handlers below mostly share one pattern: create an empty payload, fill it from
			// messageBody, log and return on failure, otherwise enqueue it with an importance flag
			// that is fixed per message type.
			ConnectionInfoData connectionInfoData = new ConnectionInfoData();
			if(!connectionInfoData.Deserialize(data.messageBody))
			{
				LandeRoUtils.MTLog(MTLogLevel.ERROR, "ConnectionInfoResult Deserialize error");
				return;
			}
			DataEnqueue(connectionInfoData, data, true);
		}

		private void CoreRestartNotification(in NetworkMessage data)
		{
			// A restart notice has no body to parse, so the queued event's data is null. Consumers
			// of the important queue must allow for null data on this type.
			DataEnqueue(null, data, true);
		}

		private void TradePairListResult(in NetworkMessage data)
		{
			TradePairListData tradePairListData = new TradePairListData();
			if(!tradePairListData.Deserialize(data.messageBody))
			{
				LandeRoUtils.MTLog(MTLogLevel.ERROR, "TradePairListResult Deserialize error");
				return;
			}
			DataEnqueue(tradePairListData, data, true);
		}

		private void TradePairListingResult(in NetworkMessage data)
		{
			TradePairData tradePairListingData = new TradePairData();
			if(!tradePairListingData.Deserialize(data.messageBody))
			{
				LandeRoUtils.MTLog(MTLogLevel.ERROR, "TradePairListingResult Deserialize error");
				return;
			}
			DataEnqueue(tradePairListingData, data, true);
		}

		private void TickerListDataResult(in NetworkMessage data)
		{
			// No market type is known before the body is read, so the payload starts with
			// MarketType.UNKNOWN. Any other value can only come from Deserialize.
			TickerListData tickerListData = new TickerListData(MarketType.UNKNOWN);
			if(!tickerListData.Deserialize(data.messageBody))
			{
				LandeRoUtils.MTLog(MTLogLevel.ERROR, "TickerListData Deserialize error");
				return;
			}
			DataEnqueue(tickerListData, data, true);
		}

		private void TradePairPriceListResult(in NetworkMessage data)
		{
			TradePairPriceListData tradePairPriceListData = new TradePairPriceListData();
			if(!tradePairPriceListData.Deserialize(data.messageBody))
			{
				LandeRoUtils.MTLog(MTLogLevel.ERROR, "TradePairPriceListResult Deserialize error");
				return;
			}
			DataEnqueue(tradePairPriceListData, data, true);
		}

		private void MaxApiLimitResult(in NetworkMessage data)
		{
			MaxApiLimitData maxApiLimitData = new MaxApiLimitData();
			if(!maxApiLimitData.Deserialize(data.messageBody))
			{
				LandeRoUtils.MTLog(MTLogLevel.ERROR, "MaxApiLimitResult Deserialize error");
				return;
			}
			DataEnqueue(maxApiLimitData, data, true);
		}

		private void DepthUpdateResult(in NetworkMessage data)
		{
			DepthUpdateData depthUpdateData = new DepthUpdateData();
			if(!depthUpdateData.Deserialize(data.messageBody))
			{
				LandeRoUtils.MTLog(MTLogLevel.ERROR, "DepthUpdateResult Deserialize error");
				return;
			}
			// Depth, trade, kline and mark-price streams all pass false, so they go to the regular
			// queue and never to the important one.
			DataEnqueue(depthUpdateData, data, false);
		}

		private void TradeUpdateResult(in NetworkMessage data)
		{
			TradeListData tradeUpdateData = new TradeListData();
			if(!tradeUpdateData.Deserialize(data.messageBody))
			{
				LandeRoUtils.MTLog(MTLogLevel.ERROR, "TradeUpdateResult Deserialize error");
				return;
			}
			DataEnqueue(tradeUpdateData, data, false);
		}

		private void KlineUpdateResult(in NetworkMessage data)
		{
			KlineListData klineUpdateData = new KlineListData();
			if(!klineUpdateData.Deserialize(data.messageBody))
			{
				LandeRoUtils.MTLog(MTLogLevel.ERROR, "KlineUpdateResult Deserialize error");
				return;
			}
			DataEnqueue(klineUpdateData, data, false);
		}

		private void MarkPriceUpdateResult(in NetworkMessage data)
		{
			MarkPriceUpdateData markUpdateData = new MarkPriceUpdateData();
			if(!markUpdateData.Deserialize(data.messageBody))
			{
				LandeRoUtils.MTLog(MTLogLevel.ERROR, "MarkPriceUpdate Deserialize error");
				return;
			}
			DataEnqueue(markUpdateData, data, false);
		}

		private void UDSAccountInfoResult(in NetworkMessage data)
		{
			AccountInfoData accountInfoData = new AccountInfoData(MarketType.UNKNOWN);
			if(!accountInfoData.Deserialize(data.messageBody))
			{
				LandeRoUtils.MTLog(MTLogLevel.ERROR, "UDSAccountInfoResult Deserialize error");
				return;
			}
			DataEnqueue(accountInfoData, data, true);
		}

		private void UDSOrderListResult(in NetworkMessage data)
		{
			// default(MarketType) is the enum's zero value. It is used here, while the account
			// handler above passes MarketType.UNKNOWN by name.
			OrderListData orderListData = new OrderListData(default(MarketType));
			if(!orderListData.Deserialize(data.messageBody))
			{
				LandeRoUtils.MTLog(MTLogLevel.ERROR, "UDSOrderListResult Deserialize error");
				return;
			}
			// The full order list goes to the regular queue, while single order updates and
			// executions below go to the important queue.
			DataEnqueue(orderListData, data, false);
		}

		private void UDSOrderUpdateResult(in NetworkMessage data)
		{
			OrderData orderUpdateData = new OrderData();
			if(!orderUpdateData.Deserialize(data.messageBody))
			{
				LandeRoUtils.MTLog(MTLogLevel.ERROR, "UDSOrderUpdateResult Deserialize error");
				return;
			}
			DataEnqueue(orderUpdateData, data, true);
		}

		private void UDSBalanceResult(in NetworkMessage data)
		{
			BalanceData balanceData = new BalanceData();
			if(!balanceData.Deserialize(data.messageBody))
			{
				LandeRoUtils.MTLog(MTLogLevel.ERROR, "UDSBalanceResult Deserialize error");
				return;
			}
			DataEnqueue(balanceData, data, true);
		}

		private void UDSExecutionResult(in NetworkMessage data)
		{
			// Execution reports are parsed into the same OrderData type as order updates and go to
			// the same queue. Only the event's messageType distinguishes them.
			OrderData orderUpdateData = new OrderData();
			if(!orderUpdateData.Deserialize(data.messageBody))
			{
				LandeRoUtils.MTLog(MTLogLevel.ERROR, "UDSExecutionResult Deserialize error");
				return;
			}
			DataEnqueue(orderUpdateData, data, true);
		}

		private void UDSListStatusResult(in NetworkMessage data)
		{
			UDSListStatusData listStatusData = new UDSListStatusData();
			if(!listStatusData.Deserialize(data.messageBody))
			{
				LandeRoUtils.MTLog(MTLogLevel.ERROR, "UDSListStatusResult Deserialize error");
				return;
			}
			DataEnqueue(listStatusData, data, true);
		}

		private void UDSPositionsResult(in NetworkMessage data)
		{
			PositionListData positionListData = new PositionListData(default(MarketType));
			if(!positionListData.Deserialize(data.messageBody))
			{
				LandeRoUtils.MTLog(MTLogLevel.ERROR, "UDSListStatusResult Deserialize error");
				return;
			}
			DataEnqueue(positionListData, data, true);
		}

		private void OrderResult(in NetworkMessage data)
		{
			// Order results are parsed as NotificationMessageData starting from
			// NotificationCode.OK and go to the important queue. Exchange notifications below use
			// the same type but go to the regular queue.
			NotificationMessageData orderData = new NotificationMessageData(NotificationCode.OK);
			if(!orderData.Deserialize(data.messageBody))
			{
				LandeRoUtils.MTLog(MTLogLevel.ERROR, "OrderResult Deserialize error");
				return;
			}
			DataEnqueue(orderData, data, true);
		}

		private void ReportListResult(in NetworkMessage data)
		{
			ReportListData reportListData = new ReportListData();
			if(!reportListData.Deserialize(data.messageBody))
			{
				LandeRoUtils.MTLog(MTLogLevel.ERROR, "ReportListResult Deserialize error");
				return;
			}
			DataEnqueue(reportListData, data, true);
		}

		private void ReportsDateResult(in NetworkMessage data)
		{
			ReportsFieldData reportDateData = new ReportsFieldData();
			if(!reportDateData.Deserialize(data.messageBody))
			{
				LandeRoUtils.MTLog(MTLogLevel.ERROR, "ReportListResult Deserialize error");
				return;
			}
			DataEnqueue(reportDateData, data, true);
		}

		private void ExchangeNotificationResult(in NetworkMessage data)
		{
			NotificationMessageData exchangeErrorData = new NotificationMessageData(NotificationCode.OK);
			if(!exchangeErrorData.Deserialize(data.messageBody))
			{
				LandeRoUtils.MTLog(MTLogLevel.ERROR, "ExchangeErrorResult Deserialize error");
				return;
			}
			DataEnqueue(exchangeErrorData, data, false);
		}

		private void TickerPrice24Result(in NetworkMessage data)
		{
			TickerPrice24ListData tickerPrice24Data = new TickerPrice24ListData();
			if(!tickerPrice24Data.Deserialize(data.messageBody))
			{
				LandeRoUtils.MTLog(MTLogLevel.ERROR, "TickerPrice24Result Deserialize error");
				return;
			}
			DataEnqueue(tickerPrice24Data, data, false);
		}

		private void CoreStatusResult(in NetworkMessage data)
		{
			// The constructor argument is fixed at true for every core-status message before the
			// body is read.
			CoreStatusData coreStatusData = new CoreStatusData(true);
			if(!coreStatusData.Deserialize(data.messageBody))
			{
				LandeRoUtils.MTLog(MTLogLevel.ERROR, "CoreStatusResult Deserialize error");
				return;
			}
			DataEnqueue(coreStatusData, data, false);
		}

		private void AlgorithmListDataResult(in NetworkMessage data)
		{
			AlgorithmListData algorithmListData = new AlgorithmListData();
			if(!algorithmListData.Deserialize(data.messageBody))
			{
				LandeRoUtils.MTLog(MTLogLevel.ERROR, "AlgorithmListDataResult deserialize error");
				return;
			}
			DataEnqueue(algorithmListData, data, false);
		}

		private void AlgorithmDataResult(in NetworkMessage data)
		{
			AlgorithmData algorithmData = new AlgorithmData();
			if(!algorithmData.Deserialize(data.messageBody))
			{
				LandeRoUtils.MTLog(MTLogLevel.ERROR, "AlgorithmDataResult deserialize error");
				return;
			}
			DataEnqueue(algorithmData, data, false);
		}

		private void AlgorithmStatusDataResult(in NetworkMessage data)
		{
			AlgorithmStatusData algorithmStatusData = new AlgorithmStatusData();
			if(!algorithmStatusData.Deserialize(data.messageBody))
			{
				LandeRoUtils.MTLog(MTLogLevel.ERROR, "AlgorithmStatusDataResult deserialize error");
				return;
			}
			DataEnqueue(algorithmStatusData, data, false);
		}

		private void AlgorithmSymbolStatusDataResult(in NetworkMessage data)
		{
			AlgorithmSymbolStatusData algorithmSymbolStatusData = new AlgorithmSymbolStatusData();
			if(!algorithmSymbolStatusData.Deserialize(data.messageBody))
			{
				LandeRoUtils.MTLog(MTLogLevel.ERROR, "algorithmSymbolStatusData deserialize error");
				return;
			}
			DataEnqueue(algorithmSymbolStatusData, data, false);
		}

		private void AlgorithmTPSLsUpdate(in NetworkMessage data)
		{
			TPSLInfoListData tpSLInfoListData = new TPSLInfoListData();
			if(!tpSLInfoListData.Deserialize(data.messageBody))
			{
				LandeRoUtils.MTLog(MTLogLevel.ERROR, "AlgorithmTPSLsUpdate deserialize error");
				return;
			}
			DataEnqueue(tpSLInfoListData, data, false);
		}

		private void LiveMarketResult(in NetworkMessage data)
		{
			LiveMarketListData liveMarketListData = new LiveMarketListData();
			if(!liveMarketListData.Deserialize(data.messageBody))
			{
				LandeRoUtils.MTLog(MTLogLevel.ERROR, "LiveMarketResult deserialize error");
				return;
			}
			DataEnqueue(liveMarketListData, data, false);
		}
		
		private void ArchiveResponse(in NetworkMessage data)
		{
			ArchiveData archiveData = new ArchiveData();
			if(!archiveData.Deserialize(data.messageBody))
			{
				LandeRoUtils.MTLog(MTLogLevel.ERROR, "ArchRequestData deserialize error");
				return;
			}
			DataEnqueue(archiveData, data, false);
		}

		private void ProfileSettingsResponse(in NetworkMessage data)
		{
			ProfileSettingsData settingsData;
			// Parsing takes the whole message rather than just messageBody. On failure the log
			// reads settingsData.SerializationError, so this relies on TryDeserialize handing back
			// a non-null object even when it returns false.
			if(!ProfileSettingsData.TryDeserialize(in data, out settingsData))
			{
				LandeRoUtils.MTLog(MTLogLevel.ERROR, "ProfileSettingsResponse deserialize error: " + settingsData.SerializationError);
				return;
			}
			DataEnqueue(settingsData, data, false);
		}

		private void DustResult(in NetworkMessage data)
		{
			DustResultData settingsData;
			// Unlike the other handlers, a failed parse here writes no log line. The message
			// simply produces no event.
			if(DustResultData.TryDeserialize(data, out settingsData))
			{
				DataEnqueue(settingsData, data, false);
			}
		}

		private void AlgorithmProfilingDataResult(in NetworkMessage data)
		{
			AlgorithmProfilingData profData = new AlgorithmProfilingData();
			if(!profData.Deserialize(data.messageBody))
			{
				LandeRoUtils.MTLog(MTLogLevel.ERROR, "AlgorithmProfilingDataResult Deserialize error");
				return;
			}
			DataEnqueue(profData, data, false);
		}

		private void ProcessCoreServiceReply(in NetworkMessage data)
		{
			// As with profile settings, the error path reads reply.SerializationError. That
			// requires the out value to be set even when parsing fails.
			if(!CoreServiceControllerData.TryDeserialize(in data, out var reply))
			{
				LandeRoUtils.MTLog(MTLogLevel.ERROR, "CoreServiceReply Deserialize error: " + reply.SerializationError);
				return;
			}
			// The command and its reply are written to the log at INFO level. This is the
			// handler's only effect; nothing is queued for this message type.
			LandeRoUtils.MTLog(MTLogLevel.INFO, $"Core service reply [{reply.Command}]: {reply.CommandReply}");
        }

		private void ProcessLeverageInfoUpdateData(NetworkMessage data)
		{
			// This handler and the leverage, margin, position-mode, deposit, performance and
			// multi-asset handlers after it receive the message by value instead of with in. Like
			// the UDS account handlers, they queue on the important queue.
			LeverageInfoUpdateData messageData = new LeverageInfoUpdateData();
            if(!messageData.Deserialize(data.messageBody))
            {
				LandeRoUtils.MTLog(MTLogLevel.ERROR, "ProcessLeverageInfoUpdateData Deserialize error");
				return;
            }
			DataEnqueue(messageData, data, true);
        }

		private void ProcessMarginTypeInfoUpdateData(NetworkMessage data)
		{
			MarginTypeInfoUpdateData messageData = new MarginTypeInfoUpdateData();
            if(!messageData.Deserialize(data.messageBody))
            {
				LandeRoUtils.MTLog(MTLogLevel.ERROR, "ProcessMarginTypeInfoUpdateData Deserialize error");
				return;
            }
			DataEnqueue(messageData, data, true);
        }

		private void ProcessPositionModeInfoUpdateData(NetworkMessage data)
		{
			PositionModeInfoData messageData = new PositionModeInfoData();
            if(!messageData.Deserialize(data.messageBody))
            {
				LandeRoUtils.MTLog(MTLogLevel.ERROR, "ProcessPositionModeInfoUpdateData Deserialize error");
				return;
            }
			DataEnqueue(messageData, data, true);
        }

		private void ProcessDepositRequestData(NetworkMessage data)
		{
			DepositRequestData messageData = new DepositRequestData();
            if(!messageData.Deserialize(data.messageBody))
            {
				LandeRoUtils.MTLog(MTLogLevel.ERROR, "ProcessDepositRequestData Deserialize error");
				return;
            }
			DataEnqueue(messageData, data, true);
        }

		private void TradingPerformanceUpdateData(NetworkMessage data)
		{
            TradingPerformanceListData messageData = new TradingPerformanceListData();
            if(!messageData.Deserialize(data.messageBody))
            {
				LandeRoUtils.MTLog(MTLogLevel.ERROR, "TradingPerformanceUpdateData deserialize error");
				return;
            }
			DataEnqueue(messageData, data, true);
        }

		private void MultiAssetModeRequest(NetworkMessage data)
		{
            MultiAssetModeRequestData messageData = new MultiAssetModeRequestData();
            if(!messageData.Deserialize(data.messageBody))
            {
				LandeRoUtils.MTLog(MTLogLevel.ERROR, "MultiAssetModeRequestData deserialize error");
				return;
            }
			DataEnqueue(messageData, data, true);
        }

		private void LiveMarketAlgorithmsResult(in NetworkMessage data)
		{
			// This handler uses the same ReportListData parsing as ReportListResult, but passes
			// false, so the result lands on the regular queue while report lists go to the
			// important one.
			ReportListData reportListData = new ReportListData();
			if(!reportListData.Deserialize(data.messageBody))
			{
				LandeRoUtils.MTLog(MTLogLevel.ERROR, "LiveMarketAlgorithmsResult Deserialize error");
				return;
			}
			DataEnqueue(reportListData, data, false);
		}

		private void AutoStopsAlgorithmsResult(in NetworkMessage data)
		{
			ReportListData reportListData = new ReportListData();
			if(!reportListData.Deserialize(data.messageBody))
			{
				LandeRoUtils.MTLog(MTLogLevel.ERROR, "AutoStopsAlgorithmsResult Deserialize error");
				return;
			}
			DataEnqueue(reportListData, data, false);
		}

		private void FundingAccountResult(in NetworkMessage data)
		{
			FundingAccountData fundingAccountData = new FundingAccountData();
			if(!fundingAccountData.Deserialize(data.messageBody))
			{
				LandeRoUtils.MTLog(MTLogLevel.ERROR, "FundingAccountResult Deserialize error");
				return;
			}
			DataEnqueue(fundingAccountData, data, true);
		}

		private void TradesResult(in NetworkMessage data)
		{
			// Parsed into TradeListData exactly like TRADE_UPDATE_RESULT and also queued as not
			// important. Consumers separate the two by messageType.
			TradeListData trades = new TradeListData();
			if(!trades.Deserialize(data.messageBody))
			{
				LandeRoUtils.MTLog(MTLogLevel.ERROR, "TradesResult deserialize error");
				return;
			}
			DataEnqueue(trades, data, false);
		}

		private void TriggerRequest(in NetworkMessage data)
		{
			// Trigger requests are parsed into TriggerRequestData and queued as not important.
			// Nothing is sent back to the server from this class.
			TriggerRequestData requestData = new TriggerRequestData();
			if(!requestData.Deserialize(data.messageBody))
			{
				LandeRoUtils.MTLog(MTLogLevel.ERROR, "TriggerRequest deserialize error");
				return;
			}
			DataEnqueue(requestData, data, false);
		}

		/// <summary>
		/// Wraps a payload in an EventData that carries the unpacked messageType and requestID next
		/// to the data, so a consumer reading the queue sees which message produced it. networkData
		/// may be null, as for restart notices.
		/// </summary>
		private void DataEnqueue(NetworkData networkData, in NetworkMessage data, bool isImportant)
		{
			EventData eventData = new EventData
			{
				messageType = data.messageType,
				requestID = data.requestID,
				data = networkData,
			};

			// The flag is a constant chosen by each handler. Example: UDS_BALANCE_RESULT passes
			// true and lands in ImportantEventDataQueue, while DEPTH_UPDATE_RESULT passes false
			// and lands in EventDataQueue. If the chosen queue property was never assigned, the
			// Enqueue call throws a NullReferenceException out of the handler.
			if(isImportant)
			{
				ImportantEventDataQueue.Enqueue(eventData);
			}
			else
			{
				// ConcurrentQueue lets other threads dequeue while this thread enqueues, without
				// extra locking in this class.
				EventDataQueue.Enqueue(eventData);
			}
		}
	}
}
