/*
 * Base contract for wire payloads: a subclass turns itself into bytes and fills itself back in
 * from bytes, reporting success as a bool.
 */
using System;

namespace LandeRo.Network
{
	public abstract class NetworkData
	{
		public abstract byte[] Serialize();
		public abstract bool Deserialize(byte[] data);

		protected void LogSerializeError(Exception e = null, string message = null)
		{
			// Prefixes the runtime type name. For OrderData with message "x" the text is
			// "OrderData serialization failed: x". A null or empty message adds nothing.
			MTLogger.Error(e, $"{GetType().Name} serialization failed" + (string.IsNullOrEmpty(message) ? "" : ": " + message));
		}

		protected void LogDeserializeError(Exception e = null, string message = null)
		{
			MTLogger.Error(e, $"{GetType().Name} deserialization failed" + (string.IsNullOrEmpty(message) ? "" : ": " + message));
		}
	}
}
