using LandeRo.Types;
using LandeRo.Utils;
using System.Collections.Generic;

namespace LandeRo.Network
{
	/// <summary>
	/// Информация об активных ордрах на конкретном символе.
	/// </summary>
	public class OrderCountData
	{
		/// <summary>
		/// Тип рынка
		/// </summary>
		public MarketType marketType;

		/// <summary>
		/// Символ, по которому установлен счетчик ордеров.
		/// </summary>
		public string symbol;

		/// <summary>
		/// Общее количество коротких ордеров на данном инструменте.
		/// </summary>
		public int ShortCount { get; private set; }

		/// <summary>
		/// Общее количество длинных ордеров на данном инструменте.
		/// </summary>
		public int LongCount { get; private set; }

		/// <summary>
		/// Количество активных ТП и SL в эмуляторе.
		/// </summary>
		public int TpSlCount { get; private set; }

		/// <summary>
		/// Количество активных НЕ ТП и НЕ SL в эмуляторе.
		/// </summary>
		public int NonTpSlCount { get; private set; }

		// clientOrderId
		private HashSet<string> _orderCash = new HashSet<string>();

		public OrderCountData(MarketType marketType, string symbol)
		{
			this.marketType = marketType;
			this.symbol = symbol;
		}

		/// <summary>
		/// Counts an order once when first seen open and releases it once when seen closed, keyed
		/// by clientOrderId. Returns false for repeats, closures of untracked orders, and orders
		/// neither open nor closed.
		/// </summary>
		public bool TryUpdate(OrderData order)
		{
			if (LandeRoUtils.IsOpen(order) && _orderCash.Add(order.clientOrderId))
			{
				// increment counters
				if (order.IsVirtualOrder == false)
				{
					// Any side other than BUY counts as short. Virtual orders skip long and short
					// but still reach the TP/SL counters below.
					if (order.side == OrderSideType.BUY)
					{
						++LongCount;
					}
					else
					{
						++ShortCount;
					}
				}

				if (order.isStopLoss || order.isTakeProfit)
				{
					++TpSlCount;
				}
				else
				{
					++NonTpSlCount;
				}

				return true;
			}
			else if (LandeRoUtils.IsClosed(order) && _orderCash.Remove(order.clientOrderId))
			{
				if (order.IsVirtualOrder == false)
				{
					if (order.side == OrderSideType.BUY)
					{
						// Counters never drop below zero, even if closures outnumber openings.
						if (LongCount > 0)
						{
							--LongCount;
						}
					}
					else if (ShortCount > 0)
					{
						--ShortCount;
					}
				}

				if (order.isStopLoss || order.isTakeProfit)
				{
					if (TpSlCount > 0)
					{
						--TpSlCount;
					}
				}
				else if (NonTpSlCount > 0)
				{
					--NonTpSlCount;
				}

				return true;
			}

			return false;
		}
	}
}
