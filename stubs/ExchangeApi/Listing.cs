// Stand-in for the exchanges' public REST endpoints: one symbol of a market in exchanges.json.
namespace ExchangeApi;

public record Listing(string Symbol, string Base, string Quote, decimal Price);
