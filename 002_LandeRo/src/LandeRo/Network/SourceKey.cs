using System;
using LandeRo.Types;

namespace LandeRo.Network
{
	/// <summary>
	/// Immutable struct that is used to uniquely identify a remote data source
	/// </summary>
	public readonly struct SourceKey
	{
		/// <summary>
		/// Network message type enum value - received in the WAMP requests (subscribe, unsubscribe) in the ARG field.  
		///
		/// </summary>
		public readonly byte messageType;

		/// <summary>
		/// Market type enum value - received in the WAMP requests (subscribe, unsubscribe) in the MARKET field
		///
		/// </summary>
		public readonly byte marketType;

		/// <summary>
		/// Instrument symbol - received in the WAMP requests (subscribe, unsubscribe) in the TOPIC field after "."
		/// Left trimmed only, it will contain subscription flags if any have been specified.
		/// </summary>
		public readonly string symbol;

		/// <summary>
		/// Additional optional subscription parameter (in WAMP requests - PARAM field)
		/// </summary>
		public readonly long arg;

		/// <summary>
		/// Computed once in the constructor; default(SourceKey) leaves it 0, which matches what the
		/// constructor yields for all-zero fields and a null symbol.
		/// </summary>
		private readonly int _hash;


		/// <summary>
		/// Obtains a source key based upon the information received in the wamp request
		/// </summary>
		/// <param name="messageType">NetworkMessageType </param>
		/// <param name="marketType">Types.MarketType</param>
		/// <param name="symbol">Symbol</param>
		/// <param name="arg">optional param</param>
		public static SourceKey GetSourceKey(byte messageType, byte marketType, string symbol, long arg)
		{
			return new SourceKey(messageType, marketType, symbol, arg);
		}


		/// <summary>
		/// A unique subscription is defined by the data source - message type, market type and symbol - and possibly some optional argument
		/// </summary>
		private SourceKey(byte messageType, byte marketType, string symbol, long arg)
		{
			this.messageType  = messageType;
			this.marketType   = marketType;
			this.symbol       = symbol;
			this.arg          = arg;

			// + binds tighter than ^, so this is (messageType * 33) ^ marketType; e.g. messageType
			// 2, marketType 1 gives 66 ^ 1 = 67. Shifts may overflow and wrap, which only scatters
			// the hash.
			var h             = (this.messageType << 5) + this.messageType ^ marketType;
			h                 = ((h << 5) + h) ^ (symbol?.GetHashCode() ?? 0);
			this._hash        = ((h << 5) + h) ^ arg.GetHashCode();
		}

		public override int GetHashCode()
		{
			return this._hash;
		}

		public override bool Equals(object that)
		{
			if (that == null) return false;

			return that is SourceKey key && 
			       this.messageType == key.messageType &&
			       this.marketType  == key.marketType  &&
			       this.symbol      == key.symbol      &&
			       this.arg         == key.arg;
		}
		
		public bool Equals(SourceKey obj)
		{
			return  this.messageType == obj.messageType &&
			        this.marketType  == obj.marketType  &&
			        this.symbol      == obj.symbol      &&
			        this.arg         == obj.arg;
		}


		public static bool operator ==(SourceKey a, SourceKey b) => a.Equals(b);
		public static bool operator !=(SourceKey a, SourceKey b) => !a.Equals(b);

		public override string ToString()
		{
			// Values with no matching enum member print as plain numbers.
			return $"[{(NetworkMessageType) this.messageType}, {(LandeRo.Types.MarketType) this.marketType}, '{this.symbol}', {this.arg}]";
		}
	}
}
