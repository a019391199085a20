// Stand-in for the exchanges' public REST endpoints: the Binance, ByBit and OKX market data (symbol lists
// and prices) that TorviNex.Exchanges reads, served under /<original host>/<original path> from exchanges.json.
// Start: dotnet run --project stubs/ExchangeApi -- --urls http://127.0.0.1:5100
// and point the bot at it with TORVINEX_EXCHANGE_API=http://127.0.0.1:5100
using System.Globalization;
using System.Text.Json;

namespace ExchangeApi;

public static class Program
{
    public static void Main(string[] args) => Build(args).Run();

    public static WebApplication Build(string[] args)
    {
        var app = WebApplication.CreateBuilder(args).Build();
        var data = LoadData();

        MapBinance(app, data["binance"]);
        MapByBit(app, data["bybit"]);
        MapOKX(app, data["okx"]);

        return app;
    }

    private static Dictionary<string, Dictionary<string, List<Listing>>> LoadData()
    {
        using var stream = typeof(Program).Assembly.GetManifestResourceStream("exchanges.json")!;
        var options = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            ReadCommentHandling = JsonCommentHandling.Skip
        };
        return JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, List<Listing>>>>(stream, options)!;
    }

    private static string Price(decimal price) => price.ToString(CultureInfo.InvariantCulture);

    // Binance: spot (api), USDT-margined (fapi) and coin-margined (dapi) futures.
    private static void MapBinance(WebApplication app, Dictionary<string, List<Listing>> markets)
    {
        var endPoints = new[]
        {
            (Market: "spot", Info: "/api.binance.com/api/v3/exchangeInfo", Price: "/api.binance.com/api/v1/ticker/price"),
            (Market: "linear", Info: "/fapi.binance.com/fapi/v1/exchangeInfo", Price: "/fapi.binance.com/fapi/v1/ticker/price"),
            (Market: "inverse", Info: "/dapi.binance.com/dapi/v1/exchangeInfo", Price: "/dapi.binance.com/dapi/v1/ticker/price")
        };

        foreach (var endPoint in endPoints)
        {
            var listings = markets[endPoint.Market];

            app.MapGet(endPoint.Info, () => Results.Json(new
            {
                symbols = listings.Select(x => new { symbol = x.Symbol, baseAsset = x.Base, quoteAsset = x.Quote })
            }));

            bool isInverse = endPoint.Market == "inverse";
            app.MapGet(endPoint.Price, (string? symbol) =>
            {
                var listing = listings.FirstOrDefault(x => x.Symbol == symbol);
                if (listing == null)
                    return Results.Json(new { code = -1121, msg = "Invalid symbol." }, statusCode: 400);

                var price = new { symbol = listing.Symbol, price = Price(listing.Price) };
                // dapi answers with a list even for one symbol
                return isInverse ? Results.Json(new[] { price }) : Results.Json(price);
            });
        }
    }

    // ByBit v5: categories spot and linear on one host.
    private static void MapByBit(WebApplication app, Dictionary<string, List<Listing>> markets)
    {
        var invalid = new { retCode = 10001, retMsg = "params error", result = new { } };

        app.MapGet("/api.bybit.com/v5/market/instruments-info", (string? category) =>
            category != null && markets.TryGetValue(category, out var listings)
                ? Results.Json(new
                {
                    result = new
                    {
                        list = listings.Select(x => new { symbol = x.Symbol, baseCoin = x.Base, quoteCoin = x.Quote })
                    }
                })
                : Results.Json(invalid));

        app.MapGet("/api.bybit.com/v5/market/tickers", (string? category, string? symbol) =>
        {
            var listing = category != null && markets.TryGetValue(category, out var listings)
                ? listings.FirstOrDefault(x => x.Symbol == symbol)
                : null;
            if (listing == null)
                return Results.Json(invalid);

            object ticker = category == "spot"
                ? new { symbol = listing.Symbol, lastPrice = Price(listing.Price) }
                : new { symbol = listing.Symbol, lastPrice = Price(listing.Price), markPrice = Price(listing.Price) };
            return Results.Json(new { result = new { list = new[] { ticker } } });
        });
    }

    // OKX v5: instType SPOT, SWAP (USDT-margined) and FUTURES (coin-margined).
    private static void MapOKX(WebApplication app, Dictionary<string, List<Listing>> markets)
    {
        var instTypes = new Dictionary<string, string>
        {
            { "SPOT", "spot" },
            { "SWAP", "linear" },
            { "FUTURES", "inverse" }
        };

        List<Listing>? Listings(string? instType) =>
            instType != null && instTypes.TryGetValue(instType, out var market) ? markets[market] : null;

        IResult Error(string code, string msg) => Results.Json(new { code, msg, data = Array.Empty<object>() });

        IResult Tickers(IEnumerable<Listing> listings) =>
            Results.Json(new { data = listings.Select(x => new { instId = x.Symbol, last = Price(x.Price) }) });

        app.MapGet("/www.okx.com/api/v5/public/instruments", (string? instType) =>
        {
            var listings = Listings(instType);
            if (listings == null)
                return Error("51000", "Parameter instType error");

            return Results.Json(new
            {
                data = listings.Select(x => instType switch
                {
                    "SPOT" => new { instId = x.Symbol, baseCcy = x.Base, quoteCcy = x.Quote, settleCcy = "", ctValCcy = "", ctType = "" },
                    "SWAP" => new { instId = x.Symbol, baseCcy = "", quoteCcy = "", settleCcy = x.Quote, ctValCcy = x.Base, ctType = "linear" },
                    _ => new { instId = x.Symbol, baseCcy = "", quoteCcy = "", settleCcy = x.Base, ctValCcy = x.Quote, ctType = "inverse" }
                })
            });
        });

        app.MapGet("/www.okx.com/api/v5/market/ticker", (string? instId) =>
        {
            var listing = markets.Values.SelectMany(x => x).FirstOrDefault(x => x.Symbol == instId);
            return listing == null ? Error("51001", "Instrument ID does not exist") : Tickers(new[] { listing });
        });

        app.MapGet("/www.okx.com/api/v5/market/tickers", (string? instType, string? uly) =>
        {
            var listings = Listings(instType);
            return listings == null
                ? Error("51000", "Parameter instType error")
                : Tickers(listings.Where(x => $"{x.Base}-{x.Quote}" == uly));
        });
    }
}
