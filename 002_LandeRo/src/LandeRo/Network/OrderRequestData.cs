/*
 * Describes one order to place: exchange, market, side, symbol, ids, quantity and prices,
 * take-profit and stop-loss flags, and three nested settings blocks. Serialize writes the scalar
 * fields in declaration order and then each settings block as an int length followed by that
 * block's own bytes. Deserialize must read exactly the same sequence, so adding or reordering a
 * field means changing both methods together. The copy constructor copies each field, while
 * triggerInfos is assigned by reference and is not part of the byte layout.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LandeRo.Types;
using LandeRo.Structs;
using LandeRo.Utils;
using LandeRo.Triggers;
using LandeRo.Triggers.Info;

namespace LandeRo.Network {
	public class OrderRequestData : NetworkData {
		//= def start
		public ExchangeType exchangeType;
		public MarketType marketType;
		public OrderSideType orderSideType;
		public PositionSide positionSide;

		public string symbol;
		public string clientOrderId;
		public string parentClientOrderId;

		public decimal qty;
		public decimal price;
		public decimal stopPrice;

		public bool isStopLoss;
		public bool isTakeProfit;
		public TPSLStatus tpslStatus;
		
		public bool useReduceOnly;
		public bool useOrderSizeAutoAdjustment;
		/// <summary>
		/// Starts as true for new requests; Deserialize overwrites it with the value that was sent.
		/// </summary>
		public bool rejectOnPossibleLiquidaiton = true;
		public ushort groupID;

		public OrderSettings orderSettings;
		public TakeProfitSettings takeProfitSettings;
		public StopLossSettings stopLossSettings;

		public double depthVolume;

		public double distanceAtOrder;

		public List<TriggerInfo> triggerInfos;
		//= def end

		public OrderRequestData() {
			// Strings start empty rather than null, which matches what a round trip through
			// Serialize yields for unset ids.
			symbol = "";
			clientOrderId = "";
			parentClientOrderId = "";
			orderSettings.joinKey = "";
		}
		
		public OrderRequestData(OrderRequestData orderRequestData) {
			this.exchangeType = orderRequestData.exchangeType;
			this.marketType = orderRequestData.marketType;
			this.orderSideType = orderRequestData.orderSideType;
			this.positionSide = orderRequestData.positionSide;
			this.symbol = orderRequestData.symbol;
			this.clientOrderId = orderRequestData.clientOrderId;
			this.parentClientOrderId = orderRequestData.parentClientOrderId;
			this.qty = orderRequestData.qty;
			this.price = orderRequestData.price;
			this.stopPrice = orderRequestData.stopPrice;
			this.isStopLoss = orderRequestData.isStopLoss;
			this.isTakeProfit = orderRequestData.isTakeProfit;
			this.tpslStatus = orderRequestData.tpslStatus;
			this.useReduceOnly = orderRequestData.useReduceOnly;
			this.useOrderSizeAutoAdjustment = orderRequestData.useOrderSizeAutoAdjustment;
			this.rejectOnPossibleLiquidaiton = orderRequestData.rejectOnPossibleLiquidaiton;
			this.groupID = orderRequestData.groupID;
			this.orderSettings = orderRequestData.orderSettings;
			this.takeProfitSettings = orderRequestData.takeProfitSettings;
			this.stopLossSettings = orderRequestData.stopLossSettings;
			this.depthVolume = orderRequestData.depthVolume;
			this.distanceAtOrder = orderRequestData.distanceAtOrder;
			// If the source already has a list, both requests now hold that same list, so items
			// added to it through either request are seen by both.
			this.triggerInfos = orderRequestData.triggerInfos;
		}

		public override byte[] Serialize() {
			using (MemoryStream stream = new MemoryStream()) {
				using (BinaryWriter writer = new BinaryWriter(stream)) {
					try {
						writer.Write((byte)exchangeType);
						writer.Write((byte)marketType);
						// The side goes out as two bytes, unlike the one-byte enums around it, and
						// the ReadInt16 in Deserialize must stay in step with it.
						writer.Write((short)orderSideType);
						writer.Write((byte)positionSide);
						writer.Write(symbol??"");
						writer.Write(clientOrderId??"");
						writer.Write(parentClientOrderId??"");
						// Each decimal takes 16 bytes on the wire.
						writer.Write(qty);
						writer.Write(price);
						writer.Write(stopPrice);
						writer.Write(isStopLoss);
						writer.Write(isTakeProfit);
						writer.Write((byte)tpslStatus);
						writer.Write(useReduceOnly);
						writer.Write(useOrderSizeAutoAdjustment);
						writer.Write(rejectOnPossibleLiquidaiton);
						writer.Write(groupID);
						byte[] orderSettingsBinary = orderSettings.Serialize();
						// The int length prefix lets the reader take exactly this block's bytes
						// before passing them to the settings' own Deserialize.
						writer.Write(orderSettingsBinary.Length);
						writer.Write(orderSettingsBinary);
						byte[] takeProfitSettingsBinary = takeProfitSettings.Serialize();
						writer.Write(takeProfitSettingsBinary.Length);
						writer.Write(takeProfitSettingsBinary);
						byte[] stopLossSettingsBinary = stopLossSettings.Serialize();
						writer.Write(stopLossSettingsBinary.Length);
						writer.Write(stopLossSettingsBinary);
						writer.Flush();
					} catch(Exception ex) { LandeRoUtils.MTLog(MTLogLevel.ERROR, ex.Message); return null; }
				}
				return stream.ToArray();
			}
		}

		public override bool Deserialize(byte[] data) {
			// There is no minimum-length check here. Input that is too short makes a read throw,
			// which is logged and turned into false.
			using (MemoryStream stream = new MemoryStream(data)) {
				using (BinaryReader reader = new BinaryReader(stream)) {
					try {
						exchangeType = (ExchangeType)reader.ReadByte();
						marketType = (MarketType)reader.ReadByte();
						orderSideType = (OrderSideType)reader.ReadInt16();
						positionSide = (PositionSide)reader.ReadByte();
						symbol = reader.ReadString();
						clientOrderId = reader.ReadString();
						parentClientOrderId = reader.ReadString();
						qty = reader.ReadDecimal();
						price = reader.ReadDecimal();
						stopPrice = reader.ReadDecimal();
						isStopLoss = reader.ReadBoolean();
						isTakeProfit = reader.ReadBoolean();
						tpslStatus = (TPSLStatus)reader.ReadByte();
						useReduceOnly = reader.ReadBoolean();
						useOrderSizeAutoAdjustment = reader.ReadBoolean();
						rejectOnPossibleLiquidaiton = reader.ReadBoolean();
						groupID = reader.ReadUInt16();
						int orderSettignBinaryLength = reader.ReadInt32();
						byte[] orderSettignBinary = reader.ReadBytes(orderSettignBinaryLength);
						orderSettings.Deserialize(orderSettignBinary);
						int takeProfitSettingsBinaryLength = reader.ReadInt32();
						byte[] takeProfitSettingsBinary = reader.ReadBytes(takeProfitSettingsBinaryLength);
						takeProfitSettings.Deserialize(takeProfitSettingsBinary);
						int stopLossSettingsBinary = reader.ReadInt32();
						byte[] stopLossSettignBinary = reader.ReadBytes(stopLossSettingsBinary);
						stopLossSettings.Deserialize(stopLossSettignBinary);
					} catch(Exception ex) { LandeRoUtils.MTLog(MTLogLevel.ERROR, ex.Message); return false; }
				}
			}
			return true;
		}

		/// <summary>
		/// The list is created on first use, so triggerInfos stays null until an item is added.
		/// </summary>
		public void AddTriggerInfo(TriggerInfo item) {
			if (triggerInfos == null)
				triggerInfos = new List<TriggerInfo>();
			triggerInfos.Add(item);
		}
	}
}
