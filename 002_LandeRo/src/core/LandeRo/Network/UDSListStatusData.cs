/*
 * Carries a list status record: event time, symbol, list id, four status strings, client list id,
 * transaction time, then a count and ListObject entries of symbol, order id and client order id.
 * Serialize writes every string with null replaced by empty, and Deserialize reads fields back in
 * the same order after a minimum-length check.
 */
using LandeRo.Types;
using LandeRo.Utils;
using System;
using System.Collections.Generic;
using System.IO;

namespace LandeRo.Network
{
	/// <summary>
	/// Plain holder for one order inside the list; it is written and read only through
	/// UDSListStatusData.
	/// </summary>
	public class ListObject
	{
		public string symbol;
		public long orderID;
		public string clientOrderID;
	}

	public class UDSListStatusData : NetworkData
	{
		public const int dataLength = 42;

		public long eventTime;
		public string symbol;
		public int orderListID;
		public string contingencyType;
		public string listStatusType;
		public string listOrderStatus;
		public string listRejectReason;
		public string listClientOrderID;
		public long transactionTime;
		public List<ListObject> listObjects;

		/// <summary>
		/// The list starts non-null so Serialize can read its Count.
		/// </summary>
		public UDSListStatusData()
		{
			listObjects = new List<ListObject>();
		}

		public override byte[] Serialize()
		{
			using(MemoryStream ms = new MemoryStream())
			using(BinaryWriter bw = new BinaryWriter(ms))
			{
				try
				{
					bw.Write(eventTime);
					bw.Write(symbol ?? "");
					bw.Write(orderListID);
					bw.Write(contingencyType ?? "");
					bw.Write(listStatusType ?? "");
					bw.Write(listOrderStatus ?? "");
					bw.Write(listRejectReason ?? "");
					bw.Write(listClientOrderID ?? "");
					bw.Write(transactionTime);

					bw.Write(listObjects.Count);
					for(int i = 0; i < listObjects.Count; ++i)
					{
						bw.Write(listObjects[i].symbol ?? "");
						bw.Write(listObjects[i].orderID);
						bw.Write(listObjects[i].clientOrderID ?? "");
					}

					bw.Flush();
					return ms.ToArray();
				}
				catch(Exception ex)
				{
					LandeRoUtils.MTLog(MTLogLevel.ERROR, ex.Message);
					return null;
				}
			}
		}

		public override bool Deserialize(byte[] data)
		{
			// Arrays shorter than dataLength are refused before any read and without logging.
			if(data.Length < dataLength) return false;

			using(MemoryStream ms = new MemoryStream(data))
			using(BinaryReader br = new BinaryReader(ms))
			{
				try
				{
					eventTime = br.ReadInt64();
					symbol = br.ReadString();
					orderListID = br.ReadInt32();
					contingencyType = br.ReadString();
					listStatusType = br.ReadString();
					listOrderStatus = br.ReadString();
					listRejectReason = br.ReadString();
					listClientOrderID = br.ReadString();
					transactionTime = br.ReadInt64();

					int objectsCount = br.ReadInt32();
					// An entry is at least 10 bytes, from an empty symbol prefix, an 8-byte id and
					// an empty client id prefix, so 25 remaining bytes allow capacity 2. A
					// negative count makes the List constructor throw, which is caught and returns
					// false.
					listObjects = new List<ListObject>((int)Math.Min(objectsCount, (ms.Length - ms.Position) / (sizeof(byte) + sizeof(long) + sizeof(byte))));
					for(int i = 0; i < objectsCount; ++i)
						listObjects.Add(new ListObject() { symbol = br.ReadString(), orderID = br.ReadInt64(), clientOrderID = br.ReadString() });

					return true;
				}
				catch(Exception ex)
				{
					LandeRoUtils.MTLog(MTLogLevel.ERROR, ex.Message);
					return false;
				}
			}
		}
	}
}
