/*
 * Asks for notifications for one exchange. The whole payload is the exchange type as a single
 * byte. Deserialize rejects shorter input before it reads anything.
 */
using LandeRo.Types;
using LandeRo.Utils;
using System;
using System.IO;

namespace LandeRo.Network
{
	/// <summary>
	/// Запрос нотификации.
	/// </summary>
	public class NotificationRequestData : NetworkData
	{
		/// <summary>
		/// Size of the one exchange-type byte that Deserialize requires.
		/// </summary>
		private const int _dataLength = 1;
		public ExchangeType exchangeType;

		public override byte[] Serialize()
		{
			using (MemoryStream m = new MemoryStream())
			using (BinaryWriter writer = new BinaryWriter(m))
			{
				try
				{
					writer.Write((byte)exchangeType);

					writer.Flush();
					return m.ToArray();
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
			// Empty input returns false straight away, without logging.
			if (data.Length < _dataLength)
			{
				return false;
			}

			using (MemoryStream m = new MemoryStream(data))
			using (BinaryReader reader = new BinaryReader(m))
			{
				try
				{
					exchangeType = (ExchangeType)reader.ReadByte();
				}
				catch (Exception e)
				{
					LandeRoUtils.MTLog(MTLogLevel.ERROR, e.Message);
					return false;
				}
			}

			return true;
		}
	}
}
