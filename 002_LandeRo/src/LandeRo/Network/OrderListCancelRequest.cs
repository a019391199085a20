/*
 * Encodes a cancel request for one exchange and market as two enum bytes, a cancelAll flag, a
 * symbol string and an optional nested OrderListData. The nested list travels as an int length
 * followed by that list's own bytes. Deserialize reads the fields in the same order and hands the
 * nested bytes to OrderListData.Deserialize. Errors are logged and reported as null or false.
 */
using LandeRo.Types;
using LandeRo.Utils;
using System;
using System.IO;

namespace LandeRo.Network {
	public class OrderListCancelRequestData : NetworkData {
		private const int _dataLength = 3;

		//= def start
		public ExchangeType exchangeType;
		public MarketType marketType;
		public bool cancelAll;
		public string symbol;
		public OrderListData orderListData;
		//= def end

		//push mark

		public override byte[] Serialize() {
			using (MemoryStream stream = new MemoryStream()) {
				using (BinaryWriter writer = new BinaryWriter(stream)) {
					try {
						writer.Write((byte)exchangeType);
						writer.Write((byte)marketType);
						writer.Write(cancelAll);
						writer.Write(symbol??"");
						if(orderListData != null) {
							byte[] orderListDataBytes = orderListData.Serialize();
							writer.Write(orderListDataBytes.Length);
							writer.Write(orderListDataBytes);
						} else {
							// A zero length stands for "no list", and the reader then skips the
							// nested read.
							writer.Write(0);
						}
						
						writer.Flush();
					} catch (Exception ex) { LandeRoUtils.MTLog(MTLogLevel.ERROR, ex.Message); return null; }
				}
				return stream.ToArray();
			}
		}

		public override bool Deserialize(byte[] data) {
			if (data.Length < _dataLength) return false;
			using (MemoryStream stream = new MemoryStream(data)) {
				using (BinaryReader reader = new BinaryReader(stream)) {
					try {
						exchangeType = (ExchangeType)reader.ReadByte();
						marketType = (MarketType)reader.ReadByte();
						cancelAll = reader.ReadBoolean();
						symbol = reader.ReadString();
						// A fresh list is built even when the length is zero, so a request sent
						// with a null orderListData arrives holding an empty list rather than
						// null.
						orderListData = new OrderListData(marketType);
						int count = reader.ReadInt32();
						if (count > 0)
							orderListData.Deserialize(reader.ReadBytes(count));
					} catch (Exception ex) { LandeRoUtils.MTLog(MTLogLevel.ERROR, ex.Message); return false; }
				}
			}
			return true;
		}
	}
}
