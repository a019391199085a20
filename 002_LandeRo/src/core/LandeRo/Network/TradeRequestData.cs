/*
 * Encodes and decodes a trade request as a binary message. A command byte comes first. For
 * GetTrades, GetTradesBatch, GetData and Cancel it is followed by the exchange and market bytes,
 * the symbol, a Write7BEInt32 subrange count with a From/To pair per subrange, the visibility
 * window, the priority and minTradeId. Serialize and Deserialize must keep this field order
 * exactly. Any other command makes Serialize log and return null, and makes Deserialize store a
 * message in DeserializeError and return false. requestId is never written or read.
 */
using LandeRo.Structs;
using LandeRo.Types;
using LandeRo.Utils;
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace LandeRo.Network
{
	public class TradeRequestData : NetworkData
	{
		public TradeRequestCommand command;
		public ExchangeType exchangeType;
		public MarketType marketType;
		public string symbol;
		public LongRange range;
		public long visibleFromTime; // Source visibility constraints
		public long visibleToTime; // Source visibility constraints
		public byte priority; // Priorities: 100 is default value; from 0 to 127 have lower priority (when server sends trades, lower priority trades can be missed), 128-255 - higher priorities
		public long minTradeId; // Smallest trade id to include in trades list (only if not zero)
		public int requestId; // Not serialized! Server side field: unique request id in the current connection. Used during trades subscription
		public string DeserializeError;

		public TradeRequestData()
		{
			// Same default as the full constructor uses when no priority is passed; Deserialize
			// overwrites it from the wire.
			priority = 100;
		}

		public TradeRequestData(TradeRequestCommand reqCommand, ExchangeType exchangeType, MarketType marketType, string symbol, LongRange range,
			long visFrom = 0, long visTo = 0, byte? priority = null, long minTradeId = 0)
		{
			// The constructor rejects a null symbol and a null or empty range, but Deserialize
			// does not apply these checks and can build an empty range.
			if(symbol == null) throw new ArgumentNullException(nameof(symbol));
			if(range == null) throw new ArgumentNullException(nameof(range));
			if(range.IsEmpty) throw new ArgumentException($"{nameof(range)} is empty");

			command = reqCommand;
			this.exchangeType = exchangeType;
			this.marketType = marketType;
			this.symbol = symbol;
			this.range = range;
			this.visibleFromTime = visFrom;
			this.visibleToTime = visTo;
			// A null priority falls back to 100, matching the parameterless constructor.
			if(priority != null)
				this.priority = priority.Value;
			else
				this.priority = 100;
			this.minTradeId = minTradeId;
		}

		public override byte[] Serialize()
		{
			using(MemoryStream ms = new MemoryStream())
			using(BinaryWriter bw = new BinaryWriter(ms))
			{
				try
				{
					// The command is written first so the reader can pick the layout that follows
					// from it.
					bw.Write((byte)command);

					switch(command)
					{
						case TradeRequestCommand.GetTrades:
						case TradeRequestCommand.GetTradesBatch:
						case TradeRequestCommand.GetData:
						case TradeRequestCommand.Cancel:
							bw.Write((byte)exchangeType);
							bw.Write((byte)marketType);
							bw.Write(symbol);
							// The count goes before the pairs; a range of two subranges writes 2
							// and then four Int64 values, From, To, From, To, which is 32 bytes.
							bw.Write7BEInt32(range.Count);
							foreach(var curRange in range)
							{
								bw.Write(curRange.From);
								bw.Write(curRange.To);
							}
							bw.Write(visibleFromTime);
							bw.Write(visibleToTime);
							bw.Write(priority);
							bw.Write(minTradeId);
							break;
						default:
							// An unsupported command is logged and yields null instead of
							// throwing.
							MTLogger.Error($"TRDS-E {command} ({(byte)command})");
							return null;
					}

					bw.Flush();
					return ms.ToArray();
				}
				catch(Exception ex)
				{
					// Any write failure, such as a null symbol or range, is logged and yields
					// null.
					MTLogger.Error(ex, "TRDS-F");
					return null;
				}
			}
		}

		public static bool TryDeserialize(in NetworkMessage message, out TradeRequestData request)
		{
			// The instance is assigned before deserializing, so the out value is never null and a
			// caller can read DeserializeError after a false result.
			request = new TradeRequestData();
			return request.Deserialize(message.messageBody);
		}

		public override bool Deserialize(byte[] data)
		{
			using(MemoryStream ms = new MemoryStream(data))
			using(BinaryReader br = new BinaryReader(ms))
			{
				try
				{
					command = (TradeRequestCommand)br.ReadByte();

					int rangesCount;

					switch(command)
					{
						case TradeRequestCommand.GetTrades:
						case TradeRequestCommand.GetTradesBatch:
						case TradeRequestCommand.GetData:
						case TradeRequestCommand.Cancel:
							exchangeType = (ExchangeType)br.ReadByte();
							marketType = (MarketType)br.ReadByte();
							symbol = br.ReadString();

							rangesCount = br.Read7BEInt32();
							// One subrange uses the two-value constructor, more than one goes
							// through a Subrange array, and zero or a negative count gives an
							// empty range.
							if(rangesCount == 1)
							{
								range = new LongRange(br.ReadInt64(), br.ReadInt64());
							}
							else if(rangesCount > 1)
							{
								// Each subrange takes 16 bytes, so a count larger than the
								// remaining bytes divided by 16 cannot be satisfied; with 40 bytes
								// left at most 2 fit. Throwing here avoids allocating an array
								// sized by an unchecked count.
								if(rangesCount > (ms.Length - ms.Position) / (2 * sizeof(long)))
									throw new EndOfStreamException();

								LongRange.Subrange[] ranges = new LongRange.Subrange[rangesCount];
								for(int i = 0; i < rangesCount; ++i)
								{
									ranges[i] = new LongRange.Subrange(br.ReadInt64(), br.ReadInt64());
								}

								range = new LongRange(ranges);
							}
							else range = new LongRange(Array.Empty<LongRange.Subrange>());

							visibleFromTime = br.ReadInt64();
							visibleToTime = br.ReadInt64();
							priority = br.ReadByte();
							minTradeId = br.ReadInt64();
							break;
						default:
							DeserializeError = $"TRDD-E {command} ({(byte)command})";
							return false;
					}

					return true;
				}
				catch(Exception ex)
				{
					// Fields read before the failure keep their new values.
					DeserializeError = ex.ToString();
					return false;
				}
			}
		}
	}
}
