/*
 * Holds one profiling snapshot of an algorithm and turns it into binary and back. The snapshot
 * covers market counts, mark-price, price-step, buffer, 24h volume and trigger values, plus
 * per-symbol filter results and moving-average comparisons. Serialize writes the scalar fields in
 * a fixed sequence, then a count and the fields of each FilterData, then a count and the fields of
 * each AveragesProfilingData. Deserialize reads the same sequence and refills both lists. Nested
 * entries are written inline without a length prefix, so their field order is part of the wire
 * format.
 */
using System;
using System.IO;
using System.Collections.Generic;
using LandeRo.Types;
using LandeRo.Utils;

namespace LandeRo.Network
{
	public class AlgorithmProfilingData : NetworkData
	{
        /// <summary>
        /// Sent as the first byte of the message.
        /// </summary>
        public enum ProfilingType : byte
        {
            UNKNOWN = 0,
            SHOT = 1,
            AVERAGES = 2,
            DEPTH_SHOT = 3
        }

		public ProfilingType profilingType;

		public long algorithmID;
		public string algorithmName;
		public string algorithmInfo;

		public long coreTime;

		public bool useActiveMarkets;
		public int activeMarkets;
		public int maxActiveMarkets;
		public int ignoreFirstActiveMarkets;

		public bool isValid;

		public bool useMarkPrice;

		public float markPrice;
		public float minMarkPrice;
		public float maxMarkPrice;

		public bool usePriceStep;

		public float priceStep;
		public float minPriceStep;
		public float maxPriceStep;

		public double price;

        public float buffer;
		public double minBufferPrice;
		public double maxBufferPrice;

		public double distancePrice;

		public bool useQav24h;
		public double qav24hMin;
		public double qav24hMax;
		public double lastQav24h;

		public double quoteAssetVolume;
		public double volumeBuffer;

		public float triggerDistance;

		/// <summary>
		/// These readonly lists are cleared and refilled by Deserialize rather than replaced, so
		/// references held elsewhere see the new contents.
		/// </summary>
		public readonly List<FilterData> filterData = new List<FilterData>();
		public readonly List<AveragesProfilingData> averagesProfilingData = new List<AveragesProfilingData>();

		public bool isSorted;

		public string lastLogMessage;
		/// <summary>
		/// lastLogType is not part of the serialized data, so it keeps its local value across a
		/// round trip.
		/// </summary>
		public MTLogLevel lastLogType;

		public AlgorithmProfilingData()
		{
		}

		public override byte[] Serialize()
		{
			using var stream = new MemoryStream();
			using var writer = new BinaryWriter(stream);

			try
			{
				writer.Write((byte)profilingType);

				writer.Write(algorithmID);
				writer.Write(algorithmName ?? "");
				writer.Write(algorithmInfo ?? "");

				writer.Write(coreTime);

				writer.Write(useActiveMarkets);
				writer.Write(activeMarkets);
				writer.Write(maxActiveMarkets);
				writer.Write(ignoreFirstActiveMarkets);

				writer.Write(isValid);

				writer.Write(useMarkPrice);
				// The wire order is value, max, min, not the declaration order; Deserialize reads
				// in the same order, so both sides must change together.
				writer.Write(markPrice);
				writer.Write(maxMarkPrice);
				writer.Write(minMarkPrice);

				writer.Write(usePriceStep);
				writer.Write(priceStep);
				writer.Write(maxPriceStep);
				writer.Write(minPriceStep);

				writer.Write(price);

                // buffer is a float while the buffer price bounds are doubles, so the record mixes
                // 4-byte and 8-byte values here.
                writer.Write(buffer);
				writer.Write(minBufferPrice);
				writer.Write(maxBufferPrice);

				writer.Write(distancePrice);

				writer.Write(useQav24h);
				writer.Write(qav24hMin);
				writer.Write(qav24hMax);
				writer.Write(lastQav24h);

				writer.Write(quoteAssetVolume);
				writer.Write(volumeBuffer);

				writer.Write(triggerDistance);

				writer.Write(isSorted);

				writer.Write(lastLogMessage ?? "");

				int count = filterData.Count;

				writer.Write(count);

				// Each filter is six inline values (a string, an Int32, a bool and three floats)
				// with no length prefix, so adding a field shifts every later offset.
				foreach (var d in filterData)
				{
					writer.Write(d.symbol ?? "");
					writer.Write(d.timeFrame);
					writer.Write(d.isDeltaRelative);
					writer.Write(d.min);
					writer.Write(d.max);
					writer.Write(d.lastDelta);
				}

				count = averagesProfilingData.Count;

				writer.Write(count);

				foreach (var d in averagesProfilingData)
				{
					// The wire order puts avgDelta before triggerDistance, unlike the declaration
					// order of AveragesProfilingData.
					writer.Write(d.longAvgTimeFrame);
					writer.Write(d.longAvgValue);
					writer.Write(d.shortAvgTimeframe);
					writer.Write(d.shortAvgValue);
					writer.Write(d.avgDelta);
					writer.Write(d.triggerDistance);
				}

				writer.Flush();
			}
			catch (Exception e)
			{
				LandeRoUtils.MTLog(MTLogLevel.ERROR, e.Message);
				// A write failure is logged and turned into null.
				return null;
			}

			return stream.ToArray();
		}

		public override bool Deserialize(byte[] data)
		{
			using var stream = new MemoryStream(data);
			using var reader = new BinaryReader(stream);

			try
			{
				profilingType = (ProfilingType)reader.ReadByte();

				algorithmID = reader.ReadInt64();
				algorithmName = reader.ReadString();
				algorithmInfo = reader.ReadString();

				coreTime = reader.ReadInt64();

				useActiveMarkets = reader.ReadBoolean();
				activeMarkets = reader.ReadInt32();
				maxActiveMarkets = reader.ReadInt32();
				ignoreFirstActiveMarkets = reader.ReadInt32();

				isValid = reader.ReadBoolean();

				useMarkPrice = reader.ReadBoolean();
				markPrice = reader.ReadSingle();
				maxMarkPrice = reader.ReadSingle();
				minMarkPrice = reader.ReadSingle();

				usePriceStep = reader.ReadBoolean();
				priceStep = reader.ReadSingle();
				maxPriceStep = reader.ReadSingle();
				minPriceStep = reader.ReadSingle();

				price = reader.ReadDouble();

                buffer = reader.ReadSingle();
				minBufferPrice = reader.ReadDouble();
				maxBufferPrice = reader.ReadDouble();

				distancePrice = reader.ReadDouble();

				useQav24h = reader.ReadBoolean();
				qav24hMin = reader.ReadDouble();
				qav24hMax = reader.ReadDouble();
				lastQav24h = reader.ReadDouble();

				quoteAssetVolume = reader.ReadDouble();
				volumeBuffer = reader.ReadDouble();

				triggerDistance = reader.ReadSingle();

				isSorted = reader.ReadBoolean();

				lastLogMessage = reader.ReadString();

				int count = reader.ReadInt32();

				// Clearing happens only after the count is read; if reading fails midway, the list
				// holds just the entries added before the failure.
				filterData.Clear();

				for (int n = 0; n < count; ++n)
				{
					// Object initializers run in textual order, so these reads consume the stream
					// in the order Serialize wrote them.
					var filter = new FilterData
					{
						symbol = reader.ReadString(),
						timeFrame = reader.ReadInt32(),
						isDeltaRelative = reader.ReadBoolean(),
						min = reader.ReadSingle(),
						max = reader.ReadSingle(),
						lastDelta = reader.ReadSingle()
					};

					filterData.Add(filter);
				}

				count = reader.ReadInt32();

				averagesProfilingData.Clear();

				for (int n = 0; n < count; ++n)
				{
					// Same rule as for filters: the initializer order must match the write order
					// above.
					var avgAlg = new AveragesProfilingData
					{
						longAvgTimeFrame = reader.ReadInt32(),
						longAvgValue = reader.ReadDouble(),
						shortAvgTimeframe = reader.ReadInt32(),
						shortAvgValue = reader.ReadDouble(),
						avgDelta = reader.ReadDouble(),
						triggerDistance = reader.ReadSingle()
					};

					averagesProfilingData.Add(avgAlg);
				}
			}
			catch (Exception e)
			{
				LandeRoUtils.MTLog(MTLogLevel.ERROR, e.Message);
				return false;
			}

			return true;
		}

		public class FilterData
		{
			public string symbol = "";
			/// <summary>
			/// A new FilterData starts with a time frame of 60 until it is set.
			/// </summary>
			public int timeFrame = 60;
			public bool isDeltaRelative;
			public float min;
			public float max;
			public float lastDelta;
		}

		public class AveragesProfilingData
		{
			public int longAvgTimeFrame;
			public double longAvgValue;

			public int shortAvgTimeframe;
			public double shortAvgValue;

			public float triggerDistance;

			public double avgDelta;
		}
	}
}
