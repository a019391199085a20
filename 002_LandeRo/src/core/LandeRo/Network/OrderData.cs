using LandeRo.Structs;
using LandeRo.Triggers.Info;
using LandeRo.Types;
using LandeRo.Utils;
using System;
using System.Collections.Generic;
using System.IO;

namespace LandeRo.Network
{
	/// <summary>
	/// Ордер.
	/// </summary>
	public class OrderData : NetworkData
	{
		/// <summary>
		/// Тип рынка
		/// </summary>
		public MarketType marketType;

		/// <summary>
		/// Символ.
		/// </summary>
		public string symbol;

		/// <summary>
		/// ID ордера.
		/// </summary>
		public string orderId;

		/// <summary>
		/// clientOrderId родительского ордера.
		/// </summary>
		public string parentClientOrderId;

		/// <summary>
		/// Объявленный ID ордера.
		/// </summary>
		public string clientOrderId;

		/// <summary>
		/// Время создания.
		/// </summary>
		public long creationTime;

		/// <summary>
		/// Время создания на фьючах для неисполненных и время исполнения для исполненных.
		/// </summary>
		public long transactTime;

		/// <summary>
		/// Цена ордера.
		/// </summary>
		public decimal price;

		/// <summary>
		/// Средняя цена выполнения.
		/// </summary>
		public decimal avgPrice;

		/// <summary>
		/// Цена стоп-ордера.
		/// </summary>
		public decimal stopPrice;

		/// <summary>
		/// Объем ордера.
		/// </summary>
		public decimal qty;

		/// <summary>
		/// Исполненный объем.
		/// </summary>
		public decimal executedQty;

		/// <summary>
		/// Комиссия, не конвертированная в USDT.
		/// </summary>
		public decimal commission;

		/// <summary>
		/// Валюта комиссии.
		/// </summary>
		public string commissionAsset;

		/// <summary>
		/// Статус ордера.
		/// </summary>
		public OrderStatus status;

		/// <summary>
		/// Cрок действия ордера.
		/// </summary>
		public TimeInForce timeInForce;

		/// <summary>
		/// Тип ордера.
		/// </summary>
		public OrderType orderType;

		/// <summary>
		/// Обработан ли ордер в эмуляторе.
		/// </summary>
		public TPSLStatus tpslStatus;

		/// <summary>
		/// Сторона ордера (BUY/SELL).
		/// </summary>
		public OrderSideType side;

		/// <summary>
		/// Сторона позиции (LONG/SHORT).
		/// </summary>
		public PositionSide positionSide;

		/// <summary>
		/// Является ли ордер стоп-лоссом.
		/// </summary>
		public bool isStopLoss;

		/// <summary>
		/// Является ли ордер тейк-профитом.
		/// </summary>
		public bool isTakeProfit;

		/// <summary>
		/// Настройки ордера.
		/// </summary>
		public OrderSettings orderSettings;

		/// <summary>
		/// Настройки тейк-профита.
		/// </summary>
		public TakeProfitSettings takeProfitSettings;

		/// <summary>
		/// Настройки стоп-лосса.
		/// </summary>
		public StopLossSettings stopLossSettings;

		/// <summary>
		/// Комиссия, конвертированная в USDT.
		/// </summary>
		public double commissionUSDT;

		/// <summary>
		/// Цена, на которой нарисовать ордер на графике.
		/// </summary>
		public double graphPrice;

		/// <summary>
		/// Цена, на которой был купленный предмет.
		/// </summary>
		public double entryPoint;

		/// <summary>
		/// Объем, по которому был куплен предмет.
		/// </summary>
		public double entryVolume;

		/// <summary>
		/// Исполненный объем, конвертированный в USDT.
		/// </summary>
		public double executedQtyUSDT;

		/// <summary>
		/// Часть объема, которая была исполнена в последний раз. Обнуляется при запросе деталей ордера.
		/// </summary>
		public decimal lastExecutedQty;

		/// <summary>
		/// ID группы, в которой был создан ордер.
		/// </summary>
		public ushort groupID;

		public OrderInfoData info;

		/// <summary>
		/// Признак того, что ордер был создан в эмуляторе.
		/// </summary>
		public bool isEmulated;

		/// <summary>
		/// Признак того, что в историю ордер помещен архивны.
		/// </summary>
		public bool isArchived;

		/// <summary>
		/// Объем стакана, по которому срабатывает ордер.
		/// </summary>
		public double depthVolume;

		public double distanceAtOrder;

		/// <summary>
		/// Промежуток времени, ограниченный временем исполнения ордера. Ищется в истории дельт.
		/// </summary>
		public MarkerData fillDeltas;

		/// <summary>
		/// Промежуток времени, ограниченный временем срабатывания ордера. Ищется в истории дельт.
		/// </summary>
		public MarkerData triggerDeltas;

		/// <summary>
		/// Промежуток времени, ограниченный временем исполнения ордера. Ищется в истории дельт BTCUSDT.
		/// </summary>
		public MarkerData fillBTCDeltas;

		/// <summary>
		/// Промежуток времени, ограниченный временем срабатывания ордера. Ищется в истории дельт BTCUSDT.
		/// </summary>
		public MarkerData triggerBTCDeltas;

		/// <summary>
		/// Share of qty executed, rounded to 2 places with midpoints away from zero. For example,
		/// 0.5 of 2 gives 25.00 and 1 of 3 gives 33.33. Zero qty returns 0 instead of dividing; an
		/// overflow is logged and also gives 0.
		/// </summary>
		public decimal FilledPercent
		{
			get
			{
				try
				{
					return qty == 0 ? 0m : Math.Round(this.executedQty / this.qty * 100, 2, MidpointRounding.AwayFromZero);
				}
				catch (Exception e)
				{
					LandeRoUtils.MTLog(MTLogLevel.ERROR, $"Failed to get FilletdPercent: {executedQty}, {qty}, {e}");
					return 0m;
				}
			}
		}

		/// <summary>
		/// Аналог Available из Бирже.
		/// </summary>
		public decimal TotalAllocated
		{
			get
			{
				// Unfilled remainder: 10 ordered with 4 executed gives 6. The result is not
				// clamped, so executedQty above qty gives a negative value.
				return this.qty - this.executedQty;
			}
		}

		/// <summary>
		/// Реальный ордер или ТП/ПС?
		/// </summary>
		public bool IsVirtualOrder
		{
			// OrderCountData leaves orders with this status out of its long and short counts.
			get { return this.tpslStatus == TPSLStatus.VIRTUAL; }
		}

		public bool IsManualOrder
		{
			get { return this.info.IsManualOrder; }
		}

		public bool IsAlgoOrder
		{
			get { return this.info.IsAlgoOrder; }
		}

		public bool IsTPSLOrder => isTakeProfit || isStopLoss;

		/// <summary>
		/// Общая комиссия.
		/// </summary>
		public decimal totalCommission;

		/// <summary>
		/// Валюта общей комиссии.
		/// </summary>
		public string totalCommissionAsset;

		public List<TriggerInfo> triggerInfos;

		/// <summary>
		/// Монета1 / монета2 * количество монета2.
		/// </summary>
		public uint estimatedValueUSDT;

		/// <summary>
		/// Strings start empty rather than null; totalCommissionAsset is not set here and stays
		/// null.
		/// </summary>
		public OrderData()
		{
			this.symbol = "";
			this.orderId = "";
			this.clientOrderId = "";
			this.parentClientOrderId = "";
			this.commissionAsset = "";
			this.orderSettings.joinKey = "";
		}

		/// <summary>
		/// A null source leaves the defaults from the parameterless constructor.
		/// </summary>
		public OrderData(OrderData sourceOrder) : this()
		{
			if (sourceOrder == null)
			{
				return;
			}

			this.marketType = sourceOrder.marketType;
			this.isStopLoss = sourceOrder.isStopLoss;
			this.isTakeProfit = sourceOrder.isTakeProfit;

			this.symbol = sourceOrder.symbol;
			this.orderId = sourceOrder.orderId;
			this.parentClientOrderId = sourceOrder.parentClientOrderId;
			this.clientOrderId = sourceOrder.clientOrderId;
			this.creationTime = sourceOrder.creationTime;
			this.transactTime = sourceOrder.transactTime;
			this.price = sourceOrder.price;
			this.stopPrice = sourceOrder.stopPrice;
			this.avgPrice = sourceOrder.avgPrice;
			this.qty = sourceOrder.qty;
			this.executedQty = sourceOrder.executedQty;

			this.commission = sourceOrder.commission;
			this.commissionAsset = sourceOrder.commissionAsset;

			this.totalCommission = sourceOrder.totalCommission;
			this.totalCommissionAsset = sourceOrder.totalCommissionAsset;

			this.status = sourceOrder.status;
			this.timeInForce = sourceOrder.timeInForce;
			this.orderType = sourceOrder.orderType;
			this.tpslStatus = sourceOrder.tpslStatus;
			this.side = sourceOrder.side;
			this.positionSide = sourceOrder.positionSide;

			this.orderSettings = sourceOrder.orderSettings;
			this.takeProfitSettings = sourceOrder.takeProfitSettings;
			this.stopLossSettings = sourceOrder.stopLossSettings;

			this.commissionUSDT = sourceOrder.commissionUSDT;
			this.graphPrice = sourceOrder.graphPrice;
			this.entryPoint = sourceOrder.entryPoint;
			this.entryVolume = sourceOrder.entryVolume;
			this.executedQtyUSDT = sourceOrder.executedQtyUSDT;
			this.lastExecutedQty = sourceOrder.lastExecutedQty;
			this.groupID = sourceOrder.groupID;
			this.info = sourceOrder.info;
			this.isEmulated = sourceOrder.isEmulated;
			this.estimatedValueUSDT = sourceOrder.estimatedValueUSDT;

			this.fillDeltas = sourceOrder.fillDeltas;
			this.triggerDeltas = sourceOrder.triggerDeltas;
			this.fillBTCDeltas = sourceOrder.fillBTCDeltas;
			this.triggerBTCDeltas = sourceOrder.triggerBTCDeltas;

			this.depthVolume = sourceOrder.depthVolume;
			this.distanceAtOrder = sourceOrder.distanceAtOrder;

			// The list instance is shared, not copied: a trigger info added through either order
			// shows in both. A null source list leaves this one null until AddTriggerInfo.
			this.triggerInfos = sourceOrder.triggerInfos;
		}

		/// <summary>
		/// Field order must match Deserialize exactly, and failure returns null. Only fields
		/// written below travel; others such as lastExecutedQty, depthVolume, the delta markers and
		/// triggerInfos are not part of the payload.
		/// </summary>
		public override byte[] Serialize()
		{
			using (MemoryStream ms = new MemoryStream())
			using (BinaryWriter writer = new BinaryWriter(ms))
			{
				try
				{
					writer.Write((byte)this.marketType);
					writer.Write(this.symbol ?? "");
					writer.Write(this.orderId ?? "");
					writer.Write(this.parentClientOrderId ?? "");
					writer.Write(this.clientOrderId ?? "");
					writer.Write(this.creationTime);
					writer.Write(this.transactTime);
					// Each decimal takes 16 bytes and must be read back with ReadDecimal, not as a
					// double.
					writer.Write(this.price);
					writer.Write(this.avgPrice);
					writer.Write(this.stopPrice);
					writer.Write(this.qty);
					writer.Write(this.executedQty);

					writer.Write(this.commission);
					writer.Write(this.commissionAsset ?? "");

					writer.Write((byte)this.status);
					writer.Write((byte)this.timeInForce);
					writer.Write((byte)this.orderType);
					writer.Write((byte)this.tpslStatus);
					// side alone goes out as Int16, two bytes, and is read back with ReadInt16.
					// Every other enum here is one byte.
					writer.Write((short)this.side);
					writer.Write((byte)this.positionSide);

					writer.Write(this.isStopLoss);
					writer.Write(this.isTakeProfit);

					byte[] d;

					// Each nested blob is prefixed with its Int32 length so the reader takes
					// exactly that many bytes and the fields after it stay aligned.
					d = this.orderSettings.Serialize();
					writer.Write(d.Length);
					writer.Write(d);

					d = this.takeProfitSettings.Serialize();
					writer.Write(d.Length);
					writer.Write(d);

					d = this.stopLossSettings.Serialize();
					writer.Write(d.Length);
					writer.Write(d);

					writer.Write(this.commissionUSDT);
					writer.Write(this.graphPrice);
					writer.Write(this.entryPoint);
					writer.Write(this.entryVolume);
					writer.Write(this.executedQtyUSDT);
					// Two bytes, matched by ReadUInt16 on the read side.
					writer.Write(this.groupID);

					d = this.info.Serialize();
					writer.Write(d.Length);
					writer.Write(d);

					writer.Write(this.isEmulated);
					writer.Flush();

					return ms.ToArray();
				}
				catch (Exception e)
				{
					LandeRoUtils.MTLog(MTLogLevel.ERROR, e.Message);
					return null;
				}
			}
		}

		public override bool Deserialize(byte[] data)
		{
			// Deserializing into an existing order overwrites only the fields on the wire; all
			// others keep their current values.
			using (MemoryStream ms = new MemoryStream(data))
			using (BinaryReader reader = new BinaryReader(ms))
			{
				try
				{
					this.marketType = (MarketType)reader.ReadByte();
					this.symbol = reader.ReadString();
					this.orderId = reader.ReadString();
					this.parentClientOrderId = reader.ReadString();
					this.clientOrderId = reader.ReadString();
					this.creationTime = reader.ReadInt64();
					this.transactTime = reader.ReadInt64();
					this.price = reader.ReadDecimal();
					this.avgPrice = reader.ReadDecimal();
					this.stopPrice = reader.ReadDecimal();
					this.qty = reader.ReadDecimal();
					this.executedQty = reader.ReadDecimal();

					this.commission = reader.ReadDecimal();
					this.commissionAsset = reader.ReadString();

					this.status = (OrderStatus)reader.ReadByte();
					this.timeInForce = (TimeInForce)reader.ReadByte();
					this.orderType = (OrderType)reader.ReadByte();
					this.tpslStatus = (TPSLStatus)reader.ReadByte();
					this.side = (OrderSideType)reader.ReadInt16();
					this.positionSide = (PositionSide)reader.ReadByte();
					this.isStopLoss = reader.ReadBoolean();
					this.isTakeProfit = reader.ReadBoolean();

					int length;
					byte[] d;

					{ // OrderSettings
						// Reads exactly the declared length, so a nested blob can change size
						// without shifting later fields, as long as the prefix matches.
						length = reader.ReadInt32();
						d = reader.ReadBytes(length);
						this.orderSettings.Deserialize(d);
					}

					{ // TakeProfitSettings
						length = reader.ReadInt32();
						d = reader.ReadBytes(length);
						this.takeProfitSettings.Deserialize(d);
					}

					{ // StopLossSettings
						length = reader.ReadInt32();
						d = reader.ReadBytes(length);
						this.stopLossSettings.Deserialize(d);
					}

					this.commissionUSDT = reader.ReadDouble();
					this.graphPrice = reader.ReadDouble();
					this.entryPoint = reader.ReadDouble();
					this.entryVolume = reader.ReadDouble();
					this.executedQtyUSDT = reader.ReadDouble();
					this.groupID = reader.ReadUInt16();

					length = reader.ReadInt32();
					d = reader.ReadBytes(length);
					this.info.Deserialize(d);

					// isEmulated is the last field written, so it must stay the last field read.
					this.isEmulated = reader.ReadBoolean();
				}
				catch (Exception e)
				{
					LandeRoUtils.MTLog(MTLogLevel.ERROR, e.Message);
					return false;
				}
			}

			return true;
		}
		/// <summary>
		/// The list is created on first use, so triggerInfos stays null for orders that never got
		/// one.
		/// </summary>
		public void AddTriggerInfo(TriggerInfo triggerInfo)
		{
			if (this.triggerInfos == null)
				this.triggerInfos = new List<TriggerInfo>();

			this.triggerInfos?.Add(triggerInfo);
		}

		public void RemoveTriggerInfo(TriggerInfo triggerInfo)
		{
			// Does nothing when no list exists yet or the item is absent.
			triggerInfos?.Remove(triggerInfo);
		}
	}
}
