/*
 * Describes one tradable symbol on one market and checks and rounds order prices and quantities
 * against that symbol's exchange filters before an order is placed. Filter limits come from a
 * server copy through Update or ClientUpdate, or from bytes through Deserialize. Serialize and
 * Deserialize use one fixed field order. The live ticker price sits in a small holder object and
 * feeds both the percent-price bands and PriceStepPercentage. MinNotionalFilter runs PriceFilter,
 * then LotSizeFilter, then its own notional check, and stops at the first failure; each step
 * reports through a shared NotificationMessageData.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using LandeRo.Types;
using LandeRo.Utils;

// ReSharper disable InconsistentNaming

namespace LandeRo.Network
{
    public class TradePairData : NetworkData
    {
        /// <summary>
        /// Written as a single byte by Serialize, so the enum values must fit in 0–255.
        /// </summary>
        public MarketType marketType;
        public string symbol;
        public SymbolStatusType status;

        public string baseAsset;
        public string quoteAsset;
        public string quoteName;
        public string marginAsset;

        // ReSharper disable once RedundantDefaultMemberInitializer
        public float contractSize = 0f;

        /// <summary>
        /// Reads and writes the price in _tickerPrice rather than a field of its own. PriceFilter
        /// uses it as the reference for the percent bands.
        /// </summary>
        public double TickerPrice
        {
            get => _tickerPrice.price;
            set => _tickerPrice.price = value;
        }

        /// <summary>
        /// Held in _tickerPrice next to the price. Serialize does not write it, so a deserialized
        /// copy keeps its own value.
        /// </summary>
        public long TickerEventTime
        {
            get => _tickerPrice.eventTime;
            set => _tickerPrice.eventTime = value;
        }

		#region Filters

		#region PriceFilter

		/// <summary>
		/// A zero minPrice or maxPrice turns that bound off in PriceFilter. A zero tickSize skips
		/// tick flooring.
		/// </summary>
		public double minPrice;
		public double maxPrice;
		public double tickSize;

		#endregion

		#region MinNotionalFilter

		/// <summary>
		/// MinNotionalFilter compares against minNotional alone. With minNotional at 0, that check
		/// passes for any non-negative product.
		/// </summary>
		public bool useMinNotional;
		public double minNotional;

		#endregion

		#region MaxNotionalFilter

		public bool useMaxNotional;
		public double maxNotional;

		#endregion

		#region PercentPriceFilter

		/// <summary>
		/// Percent-price bands as factors of the reference price. For example, 0.8 and 1.2 around a
		/// ticker of 100 reject prices at or below 80 and at or above 120. A zero factor turns its
		/// side off.
		/// </summary>
		public double multiplierDown;
		public double multiplierUp;
		/// <summary>
		/// Tick size as a fraction of the ticker price. For example, 0.01 / 100 = 0.0001. With a
		/// ticker of 0 the double division gives infinity.
		/// </summary>
		public float PriceStepPercentage => (float)(tickSize / _tickerPrice.price);

		#endregion

		#region MarketLotSizeFilter/LotSizeFilter

		/// <summary>
		/// minQty and the maximum chosen by MaxQty bound the quantity after step flooring.
		/// marketMaxQty applies to MARKET and STOP_MARKET orders. A zero value turns its bound off.
		/// </summary>
		public double minQty;
		public double maxQty;
		public double marketMaxQty;
		public double stepSize;

		#endregion

		#endregion

		/// <summary>
		/// Optional
		/// </summary>
		public byte icebergParts;

		/// <summary>
		/// Decimal places used by Math.Round after flooring or ceiling a quantity
		/// (stepSizePrecision) or a price (tickSizePrecision).
		/// </summary>
		public byte stepSizePrecision;
		public byte tickSizePrecision;

		public int searchWeight;

		/// <summary>
		/// True only when the status is TRADING and the permission bit for this pair's market type
		/// is set. Any market type other than the four listed is never tradable.
		/// </summary>
		public bool IsTradable =>
			status == SymbolStatusType.TRADING &&
			(
				marketType == MarketType.FUTURES && IsFuturesTradingAllowed() || //Futures
				marketType == MarketType.DELIVERY && IsDeliveryTradingAllowed() || //Futures Delivery
				marketType == MarketType.SPOT && IsSpotTradingAllowed() || //Spot
				marketType == MarketType.MARGIN && IsMarginTradingAllowed() //Margin
			);

		/// <summary>
		/// Copies every filter and descriptive field from another instance. marketType, symbol,
		/// flags, brackets and the ticker are left as they are, so live price data survives a
		/// refresh of the filters.
		/// </summary>
		public void Update(TradePairData newData)
		{
			status = newData.status;
			baseAsset = newData.baseAsset;
			quoteAsset = newData.quoteAsset;
			quoteName = newData.quoteName;

			marginAsset = newData.marginAsset;
			contractSize = newData.contractSize;

			minQty = newData.minQty;
			maxQty = newData.maxQty;
			marketMaxQty = newData.marketMaxQty;
			stepSize = newData.stepSize;

			minPrice = newData.minPrice;
			maxPrice = newData.maxPrice;
			tickSize = newData.tickSize;
			
			useMinNotional = newData.useMinNotional;
			minNotional = newData.minNotional;

			useMaxNotional = newData.useMaxNotional;
			maxNotional = newData.maxNotional;

			icebergParts = newData.icebergParts;

			stepSizePrecision = newData.stepSizePrecision;
			tickSizePrecision = newData.tickSizePrecision;

			multiplierDown = newData.multiplierDown;
			multiplierUp = newData.multiplierUp;
		}

		/// <summary>
		/// Stores the caller's dictionary itself, not a copy. Later changes made through either
		/// reference are seen by both.
		/// </summary>
		public void UpdateBrackets(Dictionary<short, double> bracketsSource)
        {
            brackets = bracketsSource;
        }

        public void UpdateBrackets(short leverage, double orderSize)
        {
            // TryAdd keeps the value already stored for a leverage, so a second call with the same
            // leverage has no effect.
            brackets.TryAdd(leverage, orderSize);
        }

        //Update properties, that sended by server only, for display purposes
        public void ClientUpdate(TradePairData newData)
        {
            // Copies the same fields as Update and also the ticker price. flags, marketType,
            // symbol and brackets stay unchanged.
            status = newData.status;
            baseAsset = newData.baseAsset;
            quoteAsset = newData.quoteAsset;
            quoteName = newData.quoteName;

            marginAsset = newData.marginAsset;
            contractSize = newData.contractSize;

            minQty = newData.minQty;
            maxQty = newData.maxQty;
            marketMaxQty = newData.marketMaxQty;
            stepSize = newData.stepSize;

            minPrice = newData.minPrice;
            maxPrice = newData.maxPrice;
            tickSize = newData.tickSize;
			
            useMinNotional = newData.useMinNotional;
            minNotional = newData.minNotional;

            useMaxNotional = newData.useMaxNotional;
            maxNotional = newData.maxNotional;

            // The only difference from Update: the client also takes the server's ticker price.
            _tickerPrice.price = newData.TickerPrice;
            icebergParts = newData.icebergParts;
            stepSizePrecision = newData.stepSizePrecision;
            tickSizePrecision = newData.tickSizePrecision;
            multiplierDown = newData.multiplierDown;
            multiplierUp = newData.multiplierUp;
        }

        #region Flags

        /// <summary>
        /// Bit set of permissions. Each accessor below tests one bit, and PackFlags builds the
        /// value.
        /// </summary>
        public short flags;

        public bool IcebergAllowed() => (flags & 0x0001) > 0;
        public bool IsSpotTradingAllowed() => (flags & 0x0004) > 0;
        public bool IsMarginTradingAllowed() => (flags & 0x0008) > 0;
        public bool IsFuturesTradingAllowed() => (flags & 0x0010) > 0;
        public bool IsDeliveryTradingAllowed() => (flags & 0x0020) > 0;

        /// <summary>
        /// Each option adds a distinct power of two, so addition works like a bitwise OR. For
        /// example, spot plus margin gives 0x0004 + 0x0008 = 0x000C, and both IsSpotTradingAllowed
        /// and IsMarginTradingAllowed then return true.
        /// </summary>
        public static short PackFlags(bool icebergAllowed = false, bool ocoAllowed = false,
            bool isSpotTradingAllowed = false, bool isMarginTradingAllowed = false,
            bool isFuturesTradingAllowed = false,
            bool isDeliveryTradingAllowed = false
        )
        {
            short result = 0;

            if (icebergAllowed)
                result += 0x0001;

            if (ocoAllowed)
                result += 0x0002;

            if (isSpotTradingAllowed)
                result += 0x0004;

            if (isMarginTradingAllowed)
                result += 0x0008;

            if (isFuturesTradingAllowed)
                result += 0x0010;

            if (isDeliveryTradingAllowed)
                result += 0x0020;

            return result;
        }

        #endregion

        public override int GetHashCode()
        {
            // Two instances with the same market type and symbol hash alike, whatever their filter
            // values.
            return HashCode.Combine(marketType, symbol);
        }

        public override string ToString()
        {
            return $"{marketType} {symbol}";
        }

        /// <summary>
        /// Writes fields in a fixed order that Deserialize reads back exactly. Adding, removing or
        /// reordering a field here needs the same change there. Null strings are written as empty
        /// strings. brackets, eventTime and searchWeight are not part of the format. On any
        /// exception the error is logged and null is returned.
        /// </summary>
        public override byte[] Serialize()
        {
            using var ms = new MemoryStream();
            using var writer = new BinaryWriter(ms);

            try
            {
                writer.Write((byte)marketType);
                // BinaryWriter prefixes each string with its length, which is how the reader finds
                // where the string ends.
                writer.Write(symbol ?? "");
                writer.Write((byte)status);

                writer.Write(baseAsset ?? "");
                writer.Write(quoteAsset ?? "");
                writer.Write(quoteName ?? "");

                writer.Write(marginAsset ?? "");
                writer.Write(contractSize);

                writer.Write(_tickerPrice.price);

                writer.Write(minQty);
                writer.Write(maxQty);
                writer.Write(marketMaxQty);
                writer.Write(stepSize);

                writer.Write(minPrice);
                writer.Write(maxPrice);
                writer.Write(tickSize);
                
                writer.Write(useMinNotional);
                writer.Write(minNotional);

                writer.Write(useMaxNotional);
                writer.Write(maxNotional);

                writer.Write(icebergParts);

                writer.Write(stepSizePrecision);
                writer.Write(tickSizePrecision);

                writer.Write(multiplierDown);
                writer.Write(multiplierUp);

                // flags goes last as an Int16, matching the ReadInt16 at the end of Deserialize.
                writer.Write(flags);
                writer.Flush();
            }
            catch (Exception e)
            {
                LandeRoUtils.MTLog(MTLogLevel.ERROR, e.Message);
                return null;
            }

            return ms.ToArray();
        }

        /// <summary>
        /// Overwrites this instance's fields in the order Serialize wrote them. If the data runs
        /// out or is malformed, the exception is logged and false is returned. Fields read before
        /// the failure keep their new values.
        /// </summary>
        public override bool Deserialize(byte[] data)
        {
            using var ms = new MemoryStream(data);
            using var reader = new BinaryReader(ms);
            try
            {
                marketType = (MarketType)reader.ReadByte();
                symbol = reader.ReadString();
                status = (SymbolStatusType)reader.ReadByte();
                baseAsset = reader.ReadString();
                quoteAsset = reader.ReadString();

                quoteName = reader.ReadString();

                marginAsset = reader.ReadString();
                contractSize = reader.ReadSingle();

                _tickerPrice.price = reader.ReadDouble();

                minQty = reader.ReadDouble();
                maxQty = reader.ReadDouble();
                marketMaxQty = reader.ReadDouble();
                stepSize = reader.ReadDouble();

                minPrice = reader.ReadDouble();
                maxPrice = reader.ReadDouble();
                tickSize = reader.ReadDouble();

                useMinNotional = reader.ReadBoolean();
                minNotional = reader.ReadDouble();

                useMaxNotional = reader.ReadBoolean();
                maxNotional = reader.ReadDouble();

                icebergParts = reader.ReadByte();

                stepSizePrecision = reader.ReadByte();
                tickSizePrecision = reader.ReadByte();

                multiplierDown = reader.ReadDouble();
                multiplierUp = reader.ReadDouble();

                flags = reader.ReadInt16();
            }
            catch (Exception e)
            {
                LandeRoUtils.MTLog(MTLogLevel.ERROR, e.Message);
                return false;
            }

            return true;
        }

		/// <summary>
		/// Check all filters
		/// </summary>
		public bool MinNotionalFilter(decimal price, ref decimal newPrice, decimal qty, ref decimal newQty, OrderSideType side, OrderType orderType, ref NotificationMessageData exchangeError, bool logError = true, decimal stopPrice = 0)
		{
			// Resets the code to OK first. A caller that passes the same error object to several
			// checks then sees only the result of this run.
			exchangeError.notificationCode = NotificationCode.OK;

			// Price is checked and tick-floored first. The floored newPrice is what the notional
			// check multiplies.
			if (!PriceFilter(price, side, ref newPrice, ref exchangeError, true, stopPrice))
			{
				return false;
			}

			if (!LotSizeFilter(qty, ref newQty, orderType, ref exchangeError, true))
			{
				return false;
			}

			// Uses the adjusted price and quantity. For example, 0.5 * 10 = 5 is below a
			// minNotional of 10 and fails with MIN_NOTIONAL.
			if (newPrice * newQty < (decimal)minNotional)
			{
				if (logError)
					LandeRoUtils.MTLog(MTLogLevel.ERROR, $"{symbol} MIN_NOTIONAL value is too low to be a valid order: {newPrice} * {newQty} < {this.minNotional}");

				exchangeError.notificationCode = NotificationCode.MIN_NOTIONAL;
				// Appends to msgString, while the other filters replace it.
				exchangeError.msgString += $"{symbol} MIN_NOTIONAL value is too low to be a valid order: {newPrice} * {newQty} < {this.minNotional}";
				return false;
			}

			return true;
		}

		/// <summary>
		/// Sets newPrice to price floored to the tick when tickSize is nonzero. It then checks the
		/// absolute bounds and the percent bands, and stops at the first failure with a matching
		/// notification code. Spot and margin pairs check both bands against the ticker for either
		/// side. Other market types check only the band that faces the order side, measured from
		/// stopPrice when it is positive.
		/// </summary>
		public bool PriceFilter(decimal price, OrderSideType side, ref decimal newPrice, ref NotificationMessageData exchangeError, bool logError = true, decimal stopPrice = 0)
		{
			// Ensures newPrice holds a value even when tickSize is 0 and no flooring takes place.
			newPrice = price;
			decimal currentPrice = (decimal)TickerPrice;

			if (tickSize != 0)
			{
				FormatPriceFloor(price, ref newPrice);
			}

			if (minPrice != 0 && newPrice < (decimal)minPrice)
			{
				if (logError)
					LandeRoUtils.MTLog(MTLogLevel.ERROR, $"PRICE_FILTER | {symbol} | price is too low: {LandeRoUtils.DecimalToString(newPrice)} | minPrice: {minPrice}");

				exchangeError.notificationCode = NotificationCode.PRICE_FILTER_MINPRICE;
				exchangeError.msgString = "price is too low";

				return false;
			}

			if (maxPrice != 0 && newPrice > (decimal)maxPrice)
			{
				if (logError)
					LandeRoUtils.MTLog(MTLogLevel.ERROR,
						$"PRICE_FILTER | {symbol} | price is too high: {LandeRoUtils.DecimalToString(newPrice)} | maxPrice: {maxPrice}");

				exchangeError.notificationCode = NotificationCode.PRICE_FILTER_MAXPRICE;
				exchangeError.msgString = "price is too high";

				return false;
			}

			// Spot and margin apply both bands to every order. For example, with a ticker of 100
			// and multiplierUp 1.05, a price of 105 or more fails.
			if (marketType == MarketType.SPOT || marketType == MarketType.MARGIN)
			{
				if (multiplierDown != 0 && newPrice <= currentPrice * (decimal)multiplierDown)
				{
					if (logError)
						LandeRoUtils.MTLog(MTLogLevel.ERROR,
							"PERCENT_PRICE | " +
							symbol + " | " +
							"filter failure: " +
							LandeRoUtils.DecimalToString(newPrice) + " <= " +
							LandeRoUtils.DecimalToString(currentPrice) + " * " +
							LandeRoUtils.DoubleToString(multiplierDown) + " (" +
							LandeRoUtils.DecimalToString(currentPrice * (decimal)multiplierDown) + ")"
							);

					exchangeError.notificationCode = NotificationCode.PERCENT_PRICE_MINPRICE;
					exchangeError.msgString = "PERCENT PRICE filter failure";

					return false;
				}

				if (multiplierUp != 0 && newPrice >= currentPrice * (decimal)multiplierUp)
				{
					if (logError)
						LandeRoUtils.MTLog(MTLogLevel.ERROR,
							"PERCENT_PRICE | " +
							symbol + " | " +
							"filter failure: " +
							LandeRoUtils.DecimalToString(newPrice) + " >= " +
							LandeRoUtils.DecimalToString(currentPrice) + " * " +
							LandeRoUtils.DoubleToString(multiplierUp) + " (" +
							LandeRoUtils.DecimalToString(currentPrice * (decimal)multiplierUp) + ")"
							);

					exchangeError.notificationCode = NotificationCode.PERCENT_PRICE_MAXPRICE;
					exchangeError.msgString = "PERCENT PRICE filter failure";

					return false;
				}
			}
			else
			{
				// Buy orders meet only the upper band. For example, with stopPrice 200 and
				// multiplierUp 1.1, a price of 220 or more fails, whatever the ticker.
				if (side == OrderSideType.BUY && multiplierUp != 0)
				{
					decimal referencePrice = stopPrice > 0 ? stopPrice : currentPrice;

					if (newPrice >= referencePrice * (decimal)multiplierUp)
					{
						if (logError)
							LandeRoUtils.MTLog(MTLogLevel.ERROR,
								"PERCENT_PRICE | " +
								symbol + " | " +
								"filter failure: " +
								LandeRoUtils.DecimalToString(newPrice) + " >= " +
								LandeRoUtils.DecimalToString(currentPrice) + " * " +
								LandeRoUtils.DoubleToString(multiplierUp) + " (" +
								LandeRoUtils.DecimalToString(currentPrice * (decimal)multiplierUp) + ")"
								);

						exchangeError.notificationCode = NotificationCode.PERCENT_PRICE_MAXPRICE;
						exchangeError.msgString = "PERCENT PRICE filter failure";

						return false;
					}
				}

				// Sell orders meet only the lower band, measured from the same reference as buy
				// orders.
				if (side == OrderSideType.SELL && multiplierDown != 0)
				{
					decimal referencePrice = stopPrice > 0 ? stopPrice : currentPrice;

					if (newPrice <= referencePrice * (decimal)multiplierDown)
					{
						if (logError)
							LandeRoUtils.MTLog(MTLogLevel.ERROR,
								"PERCENT_PRICE | " +
								symbol + " | " +
								"filter failure: " +
								LandeRoUtils.DecimalToString(newPrice) + " <= " +
								LandeRoUtils.DecimalToString(currentPrice) + " * " +
								LandeRoUtils.DoubleToString(multiplierDown) + " (" +
								LandeRoUtils.DecimalToString(currentPrice * (decimal)multiplierDown) + ")"
								);

						exchangeError.notificationCode = NotificationCode.PERCENT_PRICE_MINPRICE;
						exchangeError.msgString = "PERCENT PRICE filter failure";

						return false;
					}
				}
			}

			return true;
		}

		// Market orders have a limit of their own.
		private double MaxQty(OrderType orderType) => orderType is OrderType.MARKET or OrderType.STOP_MARKET ? marketMaxQty : maxQty;

		/// <summary>
		/// Floors qty to stepSize when stepSize is nonzero and writes the result to newQty. It then
		/// rejects negatives and values outside the bounds. A zero quantity passes when minQty is
		/// 0.
		/// </summary>
		public bool LotSizeFilter(decimal qty, ref decimal newQty, OrderType orderType, ref NotificationMessageData exchangeError, bool logError = true)
		{
			newQty = qty;

			if (stepSize != 0)
			{
				FormatLotSizeFloor(qty, ref newQty);
			}

			// A negative quantity is reported with the same code as too small a quantity,
			// LOT_SIZE_MINQTY.
			if (newQty < 0)
			{
				if (logError)
					LandeRoUtils.MTLog(MTLogLevel.ERROR, $"LOT_SIZE | {symbol} | Quantity should be positive: {newQty}");

				exchangeError.notificationCode = NotificationCode.LOT_SIZE_MINQTY;
				exchangeError.msgString = "Quantity should be positive";

				return false;
			}

			if (minQty != 0 && (double)newQty < minQty)
			{
				if (logError)
					LandeRoUtils.MTLog(MTLogLevel.ERROR,
						$"LOT_SIZE | {symbol} | Quantity can't be lower than minQty: {newQty} < {minQty}");

				exchangeError.notificationCode = NotificationCode.LOT_SIZE_MINQTY;
				exchangeError.msgString = "Quantity can't be lower than minQty";

				return false;
			}

			// MARKET and STOP_MARKET orders take marketMaxQty. All other order types take maxQty.
			double maxQuantity = MaxQty(orderType);

			if (maxQuantity != 0 && (double)newQty > maxQuantity)
			{
				if (logError) 
					LandeRoUtils.MTLog(MTLogLevel.ERROR, $"LOT_SIZE | {symbol} | Quantity can't be greater than maxQty: {newQty} > {maxQuantity}");

				exchangeError.notificationCode = NotificationCode.LOT_SIZE_MAXQTY;
				exchangeError.msgString = "Quantity can't be greater than maxQty";

				return false;
			}

			return true;
		}

		public void FormatPriceFloor(decimal price, ref decimal newPrice)
        {
            // Removes the remainder modulo the tick. For example, 123.4567 with tickSize 0.01
            // gives 123.45, then rounding to tickSizePrecision places.
            newPrice = price - (price % (decimal)tickSize);
			newPrice = Math.Round(newPrice, tickSizePrecision);
		}

        /// <summary>
        /// Chooses whichever tick neighbour is nearer. For example, 123.456 with tick 0.01 has
        /// floor 123.45 and ceiling 123.46, and 0.004 &lt; 0.006 picks 123.46. Ties go to the
        /// ceiling. A price already on a tick keeps itself, because its floor distance is 0.
        /// </summary>
        public void FormatPriceRound(decimal price, ref decimal newPrice)
        {
            decimal _tickSize = (decimal)tickSize;
            
            decimal floorPrice = price - (price % _tickSize);
            floorPrice = Math.Round(floorPrice, tickSizePrecision);

            decimal ceilingPrice = price - (price % _tickSize) + _tickSize;
            ceilingPrice = Math.Round(ceilingPrice, tickSizePrecision);

            newPrice = Math.Abs(floorPrice - price) < Math.Abs(ceilingPrice - price) ? floorPrice : ceilingPrice;
        }

        public void FormatPriceCeiling(decimal price, ref decimal newPrice)
        {
            decimal _tickSize = (decimal)tickSize;

            decimal remainder = price % _tickSize;

            // Only a positive remainder steps up. A price already on a tick is kept. For example,
            // 123.451 becomes 123.451 + 0.01 − 0.001 = 123.46.
            if (remainder > 0)
            {
                newPrice = price + _tickSize - remainder;
            }
            else
            {
                newPrice = price;
            }

            newPrice = Math.Round(newPrice, tickSizePrecision);
        }

        public void FormatPriceRound(OrderSideType sideType, decimal price, ref decimal newPrice)
        {
            // Sell prices are rounded up to the next tick and all other sides down.
            if (sideType == OrderSideType.SELL)
            {
                FormatPriceCeiling(price, ref newPrice);
            }
            else
            {
                FormatPriceFloor(price, ref newPrice);
            }
        }

        public void FormatLotSizeFloor(decimal qty, ref decimal newQty)
        {
            // Same flooring as prices, on stepSize. For example, 1.2345 with step 0.01 gives 1.23.
            newQty = qty - (qty % (decimal)stepSize);
            newQty = Math.Round(newQty, stepSizePrecision);
        }

        public void FormatLotSizeCeiling(decimal qty, ref decimal newQty)
        {
            decimal remainder = qty % (decimal)stepSize;
            // Rounds up only when there is a positive remainder. For example, 1.231 with step 0.01
            // gives 1.24.
            newQty = remainder > 0 ? qty + (decimal)stepSize - remainder : qty;
            newQty = Math.Round(newQty, stepSizePrecision);
        }

        /// <summary>
        /// Produces the quantity to send. It first step-floors qty through LotSizeFilter, which
        /// writes into qty itself. A failing quantity is then clamped to minQty or to the order
        /// type's maximum. For OKX futures the result is further divided by contractSize, which
        /// must be nonzero here, because decimal division by zero throws.
        /// </summary>
        public void FormatQty(ExchangeType exchangeType, decimal qty, ref decimal newQty, OrderType orderType)
        {
	        var lotSizeFilterResult = new NotificationMessageData(NotificationCode.OK);
	        if (!LotSizeFilter(qty, ref qty, orderType, ref lotSizeFilterResult, true))
	        {
		        // Too small or negative quantities become minQty. Too large ones become the market
		        // or regular maximum.
		        if (lotSizeFilterResult.notificationCode is NotificationCode.MIN_NOTIONAL or NotificationCode.LOT_SIZE_MINQTY)
		        {
			        qty = (decimal)minQty;
		        }
		        else if (lotSizeFilterResult.notificationCode == NotificationCode.LOT_SIZE_MAXQTY)
		        {
			        qty = (decimal)MaxQty(orderType);
		        }
	        }

	        if (exchangeType == ExchangeType.OKX && marketType == MarketType.FUTURES)
	        {
		        // Exactly minQty is divided without flooring. For example, minQty 0.01 with
		        // contractSize 0.01 gives 1.
		        if (qty == (decimal)minQty)
		        {
			        newQty = (decimal)minQty / (decimal)contractSize;
			        return;
		        }
		        
		        // Other quantities become a whole number of contracts. For example, 0.057 with
		        // contractSize 0.01 gives floor(5.7) = 5.
		        newQty = Math.Floor(qty / (decimal)contractSize);
		        return;
	        }
	        
	        newQty = qty;
        }

        /// <summary>
        /// Holds the price and event time behind TickerPrice and TickerEventTime. ClientUpdate,
        /// Serialize and Deserialize touch only its price.
        /// </summary>
        private TickerPriceRef _tickerPrice = new TickerPriceRef();
        /// <summary>
        /// Maps a leverage value to an order size. It is filled through the UpdateBrackets
        /// overloads and is not serialized.
        /// </summary>
        public Dictionary<short, double> brackets = new Dictionary<short, double>();

        /// <summary>
        /// A single shared placeholder instance. Its ticker price is 1, so PriceStepPercentage and
        /// the percent bands have a nonzero reference on it.
        /// </summary>
        public static readonly TradePairData NullPair = new TradePairData()
        {
            symbol = "null",
            baseAsset = "null",
            quoteAsset = "null",
            _tickerPrice = new TickerPriceRef() { price = 1 },
        };

        /// <summary>
        /// The price and its event time, kept together in one object.
        /// </summary>
        public class TickerPriceRef
        {
            public double price;
            public long eventTime;
        }
    }
}
