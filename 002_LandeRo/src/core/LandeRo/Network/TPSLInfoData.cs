/*
 * Encodes and decodes take-profit/stop-loss position records, singly or as a list, in a fixed
 * binary layout built with BinaryWriter and BinaryReader. TPSLInfoListData puts a 16-bit length
 * before each TPSLInfoData and calls its Serialize and Deserialize for the payload. TPSLInfoData
 * in turn nests the take-profit and stop-loss settings as blobs with a 32-bit length before each.
 * Nothing in the stream names a field, so reader and writer must keep exactly the same field
 * order.
 */
using System;
using System.Collections.Generic;

using LandeRo.Network;
using LandeRo.Structs;
using LandeRo.Types;
using LandeRo.Utils;

namespace LandeRo.Network
{
	public class TPSLInfoData : NetworkData
	{
		public long           id;
		public MarketType     marketType;
		public long           openTime;
		public string         symbol;
		public OrderSideType  side;
		public double         qty;
		public double         entryPrice;
		public TakeProfitSettings   takeProfitSettings;
		public StopLossSettings     stopLossSettings;
		
		public ExchangeType   requestExchangeType;
		
		public byte  tpslSplitCount;
		public float tpslSplitPercentage;

		public bool useJoinKey;
		public string joinKey;


		/// <summary>
		/// Overwrites identity, position, join key and both settings from source in place; fields
		/// not assigned here keep their current values on this instance.
		/// </summary>
		public void CopyFrom( TPSLInfoData source )
		{
			this.id         = source.id;
			this.marketType = source.marketType;
			this.openTime   = source.openTime;
			this.symbol     = source.symbol;
			this.side       = source.side;
			this.qty        = source.qty;
			this.entryPrice = source.entryPrice;
			this.useJoinKey = source.useJoinKey;
			this.joinKey    = source.joinKey;

			this.takeProfitSettings = source.takeProfitSettings;
			this.stopLossSettings   = source.stopLossSettings;
		}

		/// <summary>
		/// Writes in order: id (8 bytes), marketType (1), openTime (8), symbol as a length-prefixed
		/// string, side (2), qty and entryPrice (8 each), the two settings blobs each behind an
		/// Int32 length, requestExchangeType (1), tpslSplitCount (1) and tpslSplitPercentage (4);
		/// any exception is logged and the method returns null rather than a partial buffer.
		/// </summary>
		public override byte[] Serialize()
		{
			using ( var ms = new System.IO.MemoryStream() ) using ( var bw = new System.IO.BinaryWriter(ms) )
			{
				try
				{
					bw.Write( id );
					bw.Write( (byte)marketType );
					bw.Write( openTime );
					// A null symbol is written as an empty string, so a round trip yields ""
					// rather than null.
					bw.Write( symbol ?? "" );
					bw.Write( (short)side );
					bw.Write( qty );
					bw.Write( entryPrice );

					// The length prefix lets Deserialize cut exactly this many bytes for the
					// settings, whatever size their own encoding has.
					byte[] tpData = takeProfitSettings.Serialize();
					bw.Write( tpData.Length );
					bw.Write( tpData );

					byte[] slData = stopLossSettings.Serialize();
					bw.Write( slData.Length );
					bw.Write( slData );

					bw.Write( (byte)requestExchangeType );

					bw.Write( tpslSplitCount );
					bw.Write( tpslSplitPercentage );

					bw.Flush();
				}
				catch( Exception e )
				{
					LandeRoUtils.MTLog( MTLogLevel.ERROR, e.Message );
					return null;
				}

				return ms.ToArray();
			}
		}

		/// <summary>
		/// Reads in the order Serialize writes; reading past the end throws, which is logged and
		/// returns false, but fields read before the failure keep their new values.
		/// </summary>
		public override bool Deserialize( byte[] data )
		{
			using ( var ms = new System.IO.MemoryStream(data) ) using ( var br = new System.IO.BinaryReader(ms) )
			{
				try
				{
					id         = br.ReadInt64();
					marketType = (MarketType)br.ReadByte();
					openTime   = br.ReadInt64();
					symbol     = br.ReadString();
					side       = (OrderSideType)br.ReadInt16();
					qty        = br.ReadDouble();
					entryPrice = br.ReadDouble();

					int    num = br.ReadInt32();
					byte[] tpData = br.ReadBytes( num );
					takeProfitSettings.Deserialize( tpData );

					num = br.ReadInt32();
					byte[] slData = br.ReadBytes( num );
					stopLossSettings.Deserialize( slData );

					requestExchangeType = (ExchangeType)br.ReadByte();

					tpslSplitCount      = br.ReadByte();
					tpslSplitPercentage = br.ReadSingle();
				}
				catch( Exception e )
				{
					LandeRoUtils.MTLog( MTLogLevel.ERROR, e.Message );
					return false;
				}

				return true;
			}
		}
	}




	public class TPSLInfoListData : NetworkData
	{
		public bool            isUpdate;
		public List<TPSLInfoData> infoData;
		public ExchangeType    requestExchangeType;
		
		
		public TPSLInfoListData()
		{
			this.infoData = new List<TPSLInfoData>();
		}


		public override byte[] Serialize()
		{
			using ( var ms = new System.IO.MemoryStream() ) using ( var bw = new System.IO.BinaryWriter(ms) )
			{
				try
				{
					bw.Write( this.isUpdate );
					bw.Write( this.infoData.Count );

					for ( int i = 0; i < this.infoData.Count; i++ )
					{
						byte[] curData = this.infoData[i].Serialize();
						// The checked cast makes an entry longer than 32767 bytes throw
						// OverflowException instead of writing a wrapped negative length that
						// would throw the reader out of step.
						bw.Write( checked((short)curData.Length) );
						bw.Write( curData );
					}

					bw.Write( (byte)requestExchangeType );

					bw.Flush();
				}
				catch( Exception e )
				{
					LandeRoUtils.MTLog( MTLogLevel.ERROR, e.Message );
				}

				return ms.ToArray();
			}
		}

		public override bool Deserialize( byte[] data )
		{
			using ( var ms = new System.IO.MemoryStream(data) ) using ( var br = new System.IO.BinaryReader(ms) )
			{
				// Decoded entries are appended to infoData, which is not cleared first, so reusing
				// an instance keeps its earlier entries.
				if ( this.infoData == null )
				{
					this.infoData = new List<TPSLInfoData>();
				}
				
				try
				{
					this.isUpdate  = br.ReadBoolean();

					var count = br.ReadInt32();

					for ( int i = 0; i < count; i++ )
					{
						Int16 dataLength = br.ReadInt16();
						var unitData = br.ReadBytes( dataLength );

						TPSLInfoData curData = new TPSLInfoData();
						curData.Deserialize( unitData );
						this.infoData.Add( curData );
					}

					requestExchangeType = (ExchangeType)br.ReadByte();
				}
				catch( Exception e )
				{
					LandeRoUtils.MTLog( MTLogLevel.ERROR, e.Message );
					return false;
				}

				return true;
			}
		}
		
	}
}
