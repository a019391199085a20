/*
 * Frames a payload with a 6-byte header: a type byte, a priority byte and a 32-bit request ID. The
 * raw body follows with no length prefix. Unpack treats everything after the header as the body,
 * so the total frame length sets the body size.
 */
using LandeRo.Types;
using LandeRo.Utils;
using System;
using System.IO;

namespace LandeRo.Network
{
	public struct NetworkMessage
	{
		private const int HEADER_SIZE = 6; // messageType + messagePriority + requestID = 1 + 1 + 4

		public NetworkMessageType messageType;
		public NetworkMessagePriority messagePriority;
		public int requestID;
		public byte[] messageBody;

		public byte[] Pack(int reqId = -1)
		{
			using (MemoryStream m = new MemoryStream())
			using (BinaryWriter writer = new BinaryWriter(m))
			{
				try
				{
					writer.Write((byte)messageType);
					writer.Write((byte)messagePriority);
					// A non-negative reqId replaces the stored requestID for this packing only.
					// The struct field itself is not changed.
					writer.Write(reqId >= 0 ? reqId : requestID);
					writer.Write(messageBody);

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

		public bool Unpack(byte[] data)
		{
			using (MemoryStream m = new MemoryStream(data))
			using (BinaryReader reader = new BinaryReader(m))
			{
				try
				{
					messageType = (NetworkMessageType)reader.ReadByte();
					messagePriority = (NetworkMessagePriority)reader.ReadByte();
					requestID = reader.ReadInt32();
					// The body length comes from the frame size, for example 10 bytes minus 6
					// gives a 4-byte body. Frames under 6 bytes throw earlier, at ReadInt32, and
					// return false.
					messageBody = reader.ReadBytes(data.Length - HEADER_SIZE);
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
