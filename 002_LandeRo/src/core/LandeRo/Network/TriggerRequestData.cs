/*
 * Carries a trigger action as an exchange byte, an action byte and a JSON text string that is
 * passed through unparsed. Errors go to the base class's LogSerializeError and
 * LogDeserializeError.
 */
using LandeRo.Types;
using System;
using System.IO;

namespace LandeRo.Network
{
	public class TriggerRequestData : NetworkData
	{
		/// <summary>
		/// Byte-backed values 0 to 7 in declared order; inserting or reordering members changes the
		/// meaning of stored and sent bytes.
		/// </summary>
		public enum ActionType: byte
		{
			UNKNOWN,        // Not used
			SAVE_ACTION,    // Add/Update action
			DELETE_ACTION,  // Remove action
			START_ACTION,   // Start stopped action
			STOP_ACTION,    // Stop running action
			START_ALL_ACTIONS,  // Start all stopped actions
			STOP_ALL_ACTIONS,   // Stop all running actions
			TRIGGER_SOURCE  // Trigger(Source, Return)
		}

		public ExchangeType exchangeType;
		public ActionType actionType;
		public string dataJson;

		public override byte[] Serialize()
		{
			using(MemoryStream ms = new MemoryStream())
			using(BinaryWriter bw = new BinaryWriter(ms))
			{
				try
				{
					bw.Write((byte)exchangeType);
					bw.Write((byte)actionType);
					// A null payload is sent as an empty string, so the receiver gets "" rather
					// than null.
					bw.Write(dataJson ?? string.Empty);

					bw.Flush();
					return ms.ToArray();
				}
				catch(Exception ex)
				{
					LogSerializeError(ex);
					return null;
				}
			}
		}

		public override bool Deserialize(byte[] data)
		{
			using(MemoryStream ms = new MemoryStream(data))
			using(BinaryReader br = new BinaryReader(ms))
			{
				try
				{
					exchangeType = (ExchangeType)br.ReadByte();
					actionType = (ActionType)br.ReadByte();
					// Any bytes after the string are ignored.
					dataJson = br.ReadString();

					return true;
				}
				catch(Exception ex)
				{
					LogDeserializeError(ex);
					return false;
				}
			}
		}
	}
}
