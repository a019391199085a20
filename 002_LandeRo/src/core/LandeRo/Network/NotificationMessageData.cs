/*
 * Carries a status notification: a code, a readable message, optional JSON, and a retryAfter
 * value. On the wire the code is a 32-bit int and both strings are length-prefixed. retryAfter
 * goes through the project's Write7BEInt64/Read7BEInt64 pair. Deserialize mirrors the write order
 * exactly.
 */
using LandeRo.Types;
using LandeRo.Utils;
using System;
using System.IO;

namespace LandeRo.Network
{
	public class NotificationMessageData : NetworkData
	{
		public NotificationCode notificationCode;
		public string msgString;
		public string jsonData;
		public long retryAfter;

		public bool IsOk
		{
			get { return notificationCode == NotificationCode.OK; }
		}

		/// <summary>
		/// The default code is OK, so a bare instance reports IsOk as true.
		/// </summary>
		public NotificationMessageData(NotificationCode code = NotificationCode.OK)
		{
			notificationCode = code;
			// Strings start out empty, so a new instance serializes and prints without null
			// handling.
			msgString = "";
			jsonData = "";
		}

		public override byte[] Serialize()
		{
			using (MemoryStream m = new MemoryStream())
			using (BinaryWriter writer = new BinaryWriter(m))
			{
				try
				{
					writer.Write((int)notificationCode);
					writer.Write(msgString ?? "");
					writer.Write(jsonData ?? "");
					writer.Write7BEInt64(retryAfter);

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
			using (MemoryStream m = new MemoryStream(data))
			using (BinaryReader reader = new BinaryReader(m))
			{
				try
				{
					notificationCode = (NotificationCode)reader.ReadInt32();
					msgString = reader.ReadString();
					jsonData = reader.ReadString();
					retryAfter = reader.Read7BEInt64();
				}
				catch (Exception e)
				{
					LandeRoUtils.MTLog(MTLogLevel.ERROR, e.Message);
					return false;
				}
			}

			return true;
		}

		public override string ToString()
		{
			// Empty parts are left out. JSON of 1000 characters or more is cut to its first 1000
			// characters plus "...", so a 1500-character payload prints as 1003 characters.
			string str = $"cause: {notificationCode}"
				+ (string.IsNullOrEmpty(msgString) ? "" : $", message: \"{msgString}\"")
				+ (string.IsNullOrEmpty(jsonData) ? "" : $", jsonData: \"{(jsonData.Length < 1000 ? jsonData : jsonData[..1000] + "...")}\"");

			return str;
		}
	}
}
