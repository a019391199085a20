/*
 * Holds one trade report and turns it into bytes and back, using a fixed field order that
 * Serialize and Deserialize must keep identical. Scalars are written directly, and the nested
 * order info and metrics are embedded as blobs with a 32-bit length prefix. The deltas map is
 * written as a count followed by, for each entry, a 16-bit key, a 16-bit length and the MarkerData
 * bytes. Serialize returns null on any failure, while Deserialize logs the error and returns
 * false.
 */
using LandeRo.Structs;
using LandeRo.Types;
using LandeRo.Utils;
using System;
using System.Collections.Generic;
using System.IO;

namespace LandeRo.Network
{
    public class ReportData : NetworkData
    {
        public Int64 id;
        public Int64 reportOpenTime;
        public Int64 reportTime;
        public ExchangeType exchangeType;
        public MarketType marketType;
        public string symbol;
        public double priceOpen;
        public double priceClose;
        public double qty;
        public double executedQty; // filled Qty;
        public double profit;
        public float profitPercentage;
        public OrderSideType orderSideType;
        public double commissionUSDT;
        public double profitUSDT;
        public double totalUSDT;
        public double executedQtyUSDT;
        public bool isDeleted;
        public OrderInfoData orderInfo;
        public float priceDelta;
        public bool isEmulated;
        public ReportClosedByType closedBy;
        /// <summary>
        /// Initialised here so Serialize can write its count even when empty. Deserialize adds into
        /// this map without clearing it.
        /// </summary>
        public Dictionary<MarkerEventType, MarkerData> deltas = new Dictionary<MarkerEventType, MarkerData>();
        public double depthVolume;
        public double distanceAtOrder;
        public AlgorithmMetricsData metrics;

        public override byte[] Serialize()
        {
            using MemoryStream m = new MemoryStream();
            using BinaryWriter writer = new BinaryWriter(m);
            try
            {
                writer.Write(id);
                writer.Write(reportOpenTime);
                writer.Write(reportTime);
                // Exchange, market and closedBy are written as single bytes, while orderSideType
                // uses 16 bits. The reader must use the same widths.
                writer.Write((byte)exchangeType);
                writer.Write((byte)marketType);
                // A null symbol is written as empty and comes back as an empty string.
                writer.Write(symbol ?? "");
                writer.Write(priceOpen);
                writer.Write(priceClose);
                writer.Write(qty);
                writer.Write(executedQty);
                writer.Write(profit);
                writer.Write(profitPercentage);
                writer.Write((Int16)orderSideType);
                writer.Write(commissionUSDT);
                writer.Write(profitUSDT);
                writer.Write(totalUSDT);
                writer.Write(executedQtyUSDT);
                writer.Write(isDeleted);
                // orderInfo and metrics are serialized through their own methods, so both must
                // hold a value before Serialize is called.
                byte[] serializedOrderData = orderInfo.Serialize();
                writer.Write(serializedOrderData.Length);
                writer.Write(serializedOrderData);
                writer.Write(priceDelta);
                writer.Write(isEmulated);
                writer.Write((byte)closedBy);
                writer.Write(deltas.Count);
                foreach (var item in deltas)
                {
                    // Each delta record length is a 16-bit value, unlike the 32-bit lengths used
                    // for orderInfo and metrics.
                    writer.Write((Int16)item.Key);
                    byte[] d = item.Value.Serialize();
                    writer.Write((Int16)d.Length);
                    writer.Write(d);
                }
                writer.Write(depthVolume);
                writer.Write(distanceAtOrder);
                byte[] serializedMetrics = metrics.Serialize();
                writer.Write(serializedMetrics.Length);
                writer.Write(serializedMetrics);

                writer.Flush();
                return m.ToArray();
            }
            catch (Exception e)
            {
                LandeRoUtils.MTLog(MTLogLevel.ERROR, e.Message);
                return null;
            }
        }

        /// <summary>
        /// Reads in exactly the order Serialize wrote. A short or mismatched buffer throws and
        /// returns false, and fields already read keep their new values.
        /// </summary>
        public override bool Deserialize(byte[] data)
        {
            using MemoryStream m = new MemoryStream(data);
            using BinaryReader reader = new BinaryReader(m);
            try
            {
                id = reader.ReadInt64();
                reportOpenTime = reader.ReadInt64();
                reportTime = reader.ReadInt64();
                exchangeType = (ExchangeType)reader.ReadByte();
                marketType = (MarketType)reader.ReadByte();
                symbol = reader.ReadString();
                priceOpen = reader.ReadDouble();
                priceClose = reader.ReadDouble();
                qty = reader.ReadDouble();
                executedQty = reader.ReadDouble();
                profit = reader.ReadDouble();
                profitPercentage = reader.ReadSingle();
                orderSideType = (OrderSideType)reader.ReadInt16();
                commissionUSDT = reader.ReadDouble();
                profitUSDT = reader.ReadDouble();
                totalUSDT = reader.ReadDouble();
                executedQtyUSDT = reader.ReadDouble();
                isDeleted = reader.ReadBoolean();
                int orderInfoLenght = reader.ReadInt32();
                byte[] orderInfoData = reader.ReadBytes(orderInfoLenght);
                // Fills the existing orderInfo instead of assigning a new one. Metrics is handled
                // the same way below.
                orderInfo.Deserialize(orderInfoData);
                priceDelta = reader.ReadSingle();
                isEmulated = reader.ReadBoolean();
                closedBy = (ReportClosedByType)reader.ReadByte();
                int deltasCount = reader.ReadInt32();
                for (int i = 0; i < deltasCount; ++i)
                {
                    MarkerEventType key = (MarkerEventType)reader.ReadInt16();
                    Int16 dataLength = reader.ReadInt16();
                    byte[] recData = reader.ReadBytes(dataLength);
                    MarkerData d = new MarkerData();
                    d.Deserialize(recData);
                    // A key already present, including one left from an earlier read, is
                    // overwritten.
                    deltas[key] = d;
                }
                depthVolume = reader.ReadDouble();
                distanceAtOrder = reader.ReadDouble();
                int metricsDataLenght = reader.ReadInt32();
                byte[] metricsData = reader.ReadBytes(metricsDataLenght);
                metrics.Deserialize(metricsData);
                return true;
            }
            catch (Exception e)
            {
                LandeRoUtils.MTLog(MTLogLevel.ERROR, e.Message);
                return false;
            }
        }
    }
}
