/*
 * Encodes a request to split the order named by clOrderId into count parts with a percentage,
 * together with take-profit and stop-loss settings. The fixed fields go first, then each settings
 * block as an int length plus its bytes. Deserialize mirrors that order and passes each block to
 * the settings' own Deserialize. Failures are logged and reported as null or false.
 */
using LandeRo.Structs;
using LandeRo.Types;
using LandeRo.Utils;
using System;
using System.IO;

namespace LandeRo.Network {
	public class OrderSplitRequestData : NetworkData {
		/// <summary>
		/// Inputs shorter than this many bytes are rejected before reading starts.
		/// </summary>
		private const int _dataLength = 37;

		//= def start
		public ExchangeType exchangeType;
		public MarketType marketType;
		public byte count;
		public float percentage;
		public string clOrderId;
		public TakeProfitSettings takeProfitSettings;
		public StopLossSettings stopLossSettings;
		//= def end

		//push mark

		public override byte[] Serialize() {
			using (MemoryStream stream = new MemoryStream()) {
				using (BinaryWriter writer = new BinaryWriter(stream)) {
					try {
						writer.Write((byte)exchangeType);
						writer.Write((byte)marketType);
						writer.Write(count);
						// percentage is a float, so it takes four bytes on the wire and is read
						// back with ReadSingle.
						writer.Write(percentage);
						writer.Write(clOrderId??"");

						byte[] tkByteData = takeProfitSettings.Serialize();
						// The length prefix bounds the bytes handed to each settings block, so one
						// block's parser only sees its own array and not the next block's bytes.
						writer.Write(tkByteData.Length);
						writer.Write(tkByteData);
						byte[] slByteData = stopLossSettings.Serialize();
						writer.Write(slByteData.Length);
						writer.Write(slByteData);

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
						count = reader.ReadByte();
						percentage = reader.ReadSingle();
						clOrderId = reader.ReadString();

						int tkByteLength = reader.ReadInt32();
						byte[] tkByteData = reader.ReadBytes(tkByteLength);
						takeProfitSettings.Deserialize(tkByteData);
						int slByteLength = reader.ReadInt32();
						byte[] slByteData = reader.ReadBytes(slByteLength);
						stopLossSettings.Deserialize(slByteData);
					} catch (Exception ex) { LandeRoUtils.MTLog(MTLogLevel.ERROR, ex.Message); return false; }
				}
			}
			return true;
		}
	}
}
