/*
 * Holds one position's market, symbol, status, leverage, size, prices, PnL, margin and side, and
 * converts it to and from a fixed order of binary fields. UpdatePnlPosition recomputes PnL and ROE
 * in place from the mark price and returns the same instance for chaining. CopyFrom and the copy
 * constructor copy every field. Serialize and Deserialize must list the fields in the same order
 * and with the same widths.
 */
using LandeRo.Types;
using System;
using System.IO;
using LandeRo.Utils;

namespace LandeRo.Network {
	public class PositionData : NetworkData {
		public MarketType marketType;
		public string symbol;
		public PositionStatus positionStatus;
		public short leverage;
		public decimal positionAmount;
		public decimal entryPrice;
		public double unrealizedPNL;
		public double liquidationPrice;
		public MarginType marginType;
		public double ROE;
		public double markPrice;
		public decimal margin;
		public PositionSide positionSide;
		public bool IsOpen {
			// Any non-zero amount counts as open, negative sizes included.
			get { return positionAmount != decimal.Zero; }
		} 

		public PositionData() {}

		/// <summary>
		/// Recomputes the unrealized PnL and the ROE (in %, against the initial margin) from the mark price; the exchange's own figures stay when there is no mark price.
		/// </summary>
		public PositionData UpdatePnlPosition(ExchangeType exchangeType) {
			// Skipped unless both prices are positive and there is size. For example, amount 2,
			// entry 100, mark 110 and leverage 10 give PnL 2 × 10 = 20 and ROE 20 × 100 × 10 /
			// (100 × 2) = 100.00. The signed amount covers shorts: an amount of −2 with mark 90
			// also gives PnL 20.
			if (markPrice > 0 && entryPrice > 0 && positionAmount != 0) {
				unrealizedPNL = (double)positionAmount * (markPrice - (double)entryPrice);
				// Leverage below 1 is treated as 1, and the size is taken as absolute, so the sign
				// of ROE follows the PnL.
				ROE = Math.Round(unrealizedPNL * 100 * Math.Max((short)1, leverage) / ((double)entryPrice * Math.Abs((double)positionAmount)), 2);
			}
			return this;
		}

		public PositionData(PositionData positionData) {
			CopyFrom(positionData);
		}

		public void CopyFrom(PositionData positionData) {
			marketType = positionData.marketType;
			symbol = positionData.symbol;
			positionStatus = positionData.positionStatus;
			leverage = positionData.leverage;
			positionAmount = positionData.positionAmount;
			entryPrice = positionData.entryPrice;
			unrealizedPNL = positionData.unrealizedPNL;
			liquidationPrice = positionData.liquidationPrice;
			marginType = positionData.marginType;
			ROE = positionData.ROE;
			markPrice = positionData.markPrice;
			margin = positionData.margin;
			positionSide = positionData.positionSide;
		}

		public override byte[] Serialize() {
			using (MemoryStream stream = new MemoryStream()) {
				using (BinaryWriter writer = new BinaryWriter(stream)) {
					try {
						writer.Write((byte)marketType);
						// The symbol is lower-cased on the way out, so "ABC" comes back as "abc"
						// after a round trip.
						writer.Write((symbol??"").ToLower());
						writer.Write((byte)positionStatus);	
						// leverage is a short, written as two bytes to match the ReadInt16 in
						// Deserialize.
						writer.Write(leverage);
						writer.Write(positionAmount);
						writer.Write(entryPrice);
						writer.Write(unrealizedPNL);
						writer.Write(liquidationPrice);
						writer.Write((byte)marginType);
						writer.Write(ROE);
						writer.Write(markPrice);
						writer.Write(margin);
						writer.Write((byte)positionSide);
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
						marketType = (MarketType)reader.ReadByte();
						symbol = reader.ReadString();
						positionStatus = (PositionStatus) reader.ReadByte();
						leverage = reader.ReadInt16();
						positionAmount = reader.ReadDecimal();
						entryPrice = reader.ReadDecimal();
						unrealizedPNL = reader.ReadDouble();
						liquidationPrice = reader.ReadDouble();
						marginType = (MarginType)reader.ReadByte();
						ROE = reader.ReadDouble();
						markPrice = reader.ReadDouble();
						margin = reader.ReadDecimal();
						positionSide = (PositionSide)reader.ReadByte();
					} catch (Exception ex) { LandeRoUtils.MTLog(MTLogLevel.ERROR, ex.Message); return false; }
				}
			}
			return true;
		}
	}
}
