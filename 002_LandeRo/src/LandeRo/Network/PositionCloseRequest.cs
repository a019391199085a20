/*
 * Holds two request messages that each carry a nested PositionData. ResetTPSLRequest sends an
 * exchange byte, the position, and take-profit and stop-loss settings, with each nested block
 * written as an int length followed by its own bytes. PositionCloseRequest sends an exchange byte,
 * an order-type byte, a double percentage and the position in the same way. Each Deserialize reads
 * its fields in the order they were written and builds new nested objects before filling them,
 * logging any failure and returning false.
 */
using LandeRo.Types;
using LandeRo.Utils;
using System;
using System.IO;
using LandeRo.Structs;

namespace LandeRo.Network {
	public class ResetTPSLRequest: NetworkData {
		public ExchangeType exchangeType;
		public PositionData positionData;
		public TakeProfitSettings takeProfitSettings;
		public StopLossSettings stopLossSettings;

		public override byte[] Serialize() {
			using (MemoryStream stream = new MemoryStream()) {
				using (BinaryWriter writer = new BinaryWriter(stream)) {
					try {
						writer.Write((byte)exchangeType);
						
						// positionData has to be set; a null here throws inside the try, is
						// logged, and makes Serialize return null.
						byte[] positionDataBinary = positionData.Serialize();
						writer.Write(positionDataBinary.Length);
						writer.Write(positionDataBinary);

						var tkByteData = takeProfitSettings.Serialize();
						writer.Write(tkByteData.Length);
						writer.Write(tkByteData);
						var slByteData = stopLossSettings.Serialize();
						writer.Write(slByteData.Length);
						writer.Write(slByteData);

						writer.Flush();
					} catch (Exception ex) { LandeRoUtils.MTLog(MTLogLevel.ERROR, ex.Message); return null; }
				}
				return stream.ToArray();
			}
		}

		public override bool Deserialize(byte[] data) {
			using (MemoryStream stream = new MemoryStream(data)) {
				using (BinaryReader reader = new BinaryReader(stream)) {
					try {
						exchangeType = (ExchangeType)reader.ReadByte();

						int length = reader.ReadInt32();
						// A new instance is created for each nested object, so values already on
						// this request are replaced, not merged.
						positionData = new PositionData();
						positionData.Deserialize(reader.ReadBytes(length));

						length = reader.ReadInt32();
						takeProfitSettings = new TakeProfitSettings();
						takeProfitSettings.Deserialize(reader.ReadBytes(length));

						length = reader.ReadInt32();
						stopLossSettings = new StopLossSettings();
						stopLossSettings.Deserialize(reader.ReadBytes(length));
					} catch (Exception ex) { LandeRoUtils.MTLog(MTLogLevel.ERROR, ex.Message); return false; }
				}
			}
			return true;
		}
	}

	public class PositionCloseRequest : NetworkData {
		//= def start
		public ExchangeType exchangeType;
		public OrderType orderType;
		public double percentage;
		public PositionData positionData;
		//= def end

		//push mark

		public override byte[] Serialize() {
			using (MemoryStream stream = new MemoryStream()) {
				using (BinaryWriter writer = new BinaryWriter(stream)) {
					try {
						writer.Write((byte)exchangeType);
						writer.Write((byte)orderType);
						// percentage is a double here, eight bytes on the wire, and is read back
						// with ReadDouble.
						writer.Write(percentage);
						byte[] positionDataBinary = positionData.Serialize();
						writer.Write(positionDataBinary.Length);
						writer.Write(positionDataBinary);
						writer.Flush();
					} catch (Exception ex) { LandeRoUtils.MTLog(MTLogLevel.ERROR, ex.Message); return null; }
				}
				return stream.ToArray();
			}
		}

		public override bool Deserialize(byte[] data) {
			using (MemoryStream stream = new MemoryStream(data)) {
				using (BinaryReader reader = new BinaryReader(stream)) {
					try {
						exchangeType = (ExchangeType)reader.ReadByte();
						orderType = (OrderType)reader.ReadByte();
						percentage = reader.ReadDouble();
						// The length is read first so that ReadBytes takes exactly the position's
						// bytes.
						int length = reader.ReadInt32();
						positionData = new PositionData();
						positionData.Deserialize(reader.ReadBytes(length));
					} catch (Exception ex) { LandeRoUtils.MTLog(MTLogLevel.ERROR, ex.Message); return false; }
				}
			}
			return true;
		}
	}
}
