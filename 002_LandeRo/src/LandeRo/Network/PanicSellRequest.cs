/*
 * Encodes a panic-sell toggle for one exchange, market and symbol as two enum bytes, a bool and a
 * length-prefixed string. Deserialize decodes the fields in the same order, and both methods log
 * errors and signal them with null or false.
 */
using LandeRo.Types;
using LandeRo.Utils;
using System;
using System.IO;

namespace LandeRo.Network {
	public class PanicSellRequestData : NetworkData {
		private const int _dataLength = 4;

		//= def start
		public ExchangeType exchangeType;
		public MarketType marketType;
		public bool isPanicSelling;
		public string symbol;
		//= def end

		//push mark

		public override byte[] Serialize() {
			using (MemoryStream stream = new MemoryStream()) {
				using (BinaryWriter writer = new BinaryWriter(stream)) {
					try {
						writer.Write((byte)exchangeType);
						writer.Write((byte)marketType);
						writer.Write(isPanicSelling);
						writer.Write(symbol??"");
						writer.Flush();
					} catch (Exception ex) { LandeRoUtils.MTLog(MTLogLevel.ERROR, ex.Message); return null; }
				}
				return stream.ToArray();
			}
		}

		public override bool Deserialize(byte[] data) {
			// The smallest valid message is four bytes: exchange, market, flag, and the one-byte
			// length prefix of an empty symbol.
			if (data.Length < _dataLength) return false;
			using (MemoryStream stream = new MemoryStream(data)) {
				using (BinaryReader reader = new BinaryReader(stream)) {
					try {
						exchangeType = (ExchangeType)reader.ReadByte();
						marketType = (MarketType)reader.ReadByte();
						isPanicSelling = reader.ReadBoolean();
						symbol = reader.ReadString();
					} catch (Exception ex) { LandeRoUtils.MTLog(MTLogLevel.ERROR, ex.Message); return false; }
				}
			}
			return true;
		}
	}
}
