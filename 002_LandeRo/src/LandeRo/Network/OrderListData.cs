/*
 * Holds one market's orders in a concurrent dictionary keyed by client order id and converts them
 * to and from bytes. Serialize writes the market byte and an int count, then each order as a short
 * length plus the bytes from OrderData.Serialize. Deserialize rebuilds the dictionary from that
 * layout. The add, get and remove helpers all go through the same key, so the order stored last
 * under an id is the one kept.
 */
using LandeRo.Structs;
using LandeRo.Types;
using LandeRo.Utils;
using System;
using System.Collections.Concurrent;
using System.IO;

namespace LandeRo.Network {
	public class OrderListData : NetworkData {
		public MarketType marketType;
		public ConcurrentDictionary<string /*clientOrderId*/, OrderData> orders;

		public OrderListData(MarketType marketType) { 
			this.marketType = marketType;
			orders = new ConcurrentDictionary<string, OrderData>(); 
		}

		public OrderListData(OrderListData copyFrom) {
			this.marketType = copyFrom.marketType;
			// The copy gets its own dictionary, so adding or removing entries on it leaves the
			// source's set of entries unchanged.
			orders = new ConcurrentDictionary<string, OrderData>(copyFrom.orders);
		}

		public override byte[] Serialize() {
			using (MemoryStream stream = new MemoryStream()) {
				using (BinaryWriter writer = new BinaryWriter(stream)) {
					try {
						writer.Write((byte)marketType);
						writer.Write(orders.Count);
						foreach (var order in orders) {
							byte[] binary = order.Value.Serialize();
							writer.Write((short)binary.Length);
							writer.Write(binary);
						}
						writer.Flush();
					} catch (Exception ex) { LandeRoUtils.MTLog(MTLogLevel.ERROR, ex.Message); }
				}
				return stream.ToArray();
			}
		}

		public override bool Deserialize(byte[] data) {
			using (MemoryStream stream = new MemoryStream(data)) {
				using (BinaryReader reader = new BinaryReader(stream)) {
					// The dictionary is replaced before reading starts, so a failed read leaves
					// only the orders decoded up to the error.
					orders = new ConcurrentDictionary<string, OrderData>();
					try {
						marketType = (MarketType)reader.ReadByte();
						int count = reader.ReadInt32();
						for (int i = 0; i < count; i++) {
							short size = reader.ReadInt16();
							byte[] binary = reader.ReadBytes(size);
							OrderData orderData = new OrderData();
							orderData.Deserialize(binary);
							// Entries with the same client order id collapse into one: the later
							// entry in the stream overwrites the earlier.
							this.orders[orderData.clientOrderId] = orderData;
						}
					} catch (Exception ex) { LandeRoUtils.MTLog(MTLogLevel.ERROR, ex.Message); return false; }
				}
			}
			return true;
		}

		public void AddOrUpdateOrder(OrderData orderData) {
			// The id must be non-null here, because unlike the Try helpers it is not mapped to an
			// empty string.
			this.orders[orderData.clientOrderId] = orderData;
		}

		public bool TryRemoveOrder(string clientOrderId, out OrderData order) {
			// A null id is looked up as an empty string, because ConcurrentDictionary throws on a
			// null key.
			return orders.TryRemove(clientOrderId??"", out order);
		}

		public bool TryGetOrder(string clientOrderId, out OrderData result) {
			return orders.TryGetValue(clientOrderId ?? "", out result);
		}

		/// <summary>
		/// The error flag makes any call to this method fail at compile time.
		/// </summary>
		[Obsolete("Deprecated. Use OrderManager.HasTpSlOrders", true)]
		public bool HasTpSlOrders(MarketType marketType, string symbol) {
			foreach (var orderInfo in orders) {
				OrderData order = orderInfo.Value;
				// Only stop-loss or take-profit orders count here; HasOpenedOrders checks the
				// complementary set of orders.
				if (order.isStopLoss == false && order.isTakeProfit == false)
					continue;
				if (order.marketType == marketType
					&& (LandeRoUtils.IsOpen(order))
					&& order.symbol == symbol) {
					return true;
				}
			}
			return false;
		}

		[Obsolete("Deprecated. Use OrderManager.HasOpenedOrders", true)]
		public bool HasOpenedOrders(MarketType marketType, string symbol) {
			foreach (var orderInfo in orders) {
				OrderData order = orderInfo.Value;
				if (order.isTakeProfit || order.isStopLoss)
					continue;
				if (order.marketType == marketType
					&& (LandeRoUtils.IsOpen(order))
					&& order.symbol == symbol) {
					return true;
				}
			}

			return false;
		}
	}
}
