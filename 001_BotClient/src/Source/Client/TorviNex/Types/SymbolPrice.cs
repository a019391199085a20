/*
 * Pairs a symbol string with a decimal price; both stay settable.
 */
namespace TorviNex.Types;
public sealed class SymbolPrice {
  public SymbolPrice(string symbol, decimal price) {
    Symbol = symbol;
    Price = price;
  }

  public string Symbol {
    get; set;
  }
  public decimal Price {
    get; set;
  }
}
