/*
 * Bundles exchange, market type and quote as public mutable fields.
 */
using LandeRo.Types;

namespace TorviNex.Types;
public sealed class TradePairFilterData {
  public ExchangeType ExchangeType;
  public MarketType MarketType;
  public string Quote;
}
