using System.Collections.Concurrent;
using LandeRo;
using LandeRo.Structs;
using LandeRo.Types;
using LandeRo.Utils;
using Newtonsoft.Json;
using Xunit;
using static LandeRo.Types.MarketType;

namespace TorviNex.Tests.LandeRo
{
    [Collection("TimeOffset")]
    public class BlackListTests
    {
        [Fact]
        public void FiltersHoldForTheirTimeWindowsAndExpiredOnesLeaveTheProfile()
        {
            var profile = new ProfileRecord("alpha");
            var now = TimeOffset.UtcNow;
            profile.Settings.BlackListQuotes = JsonConvert.SerializeObject(new[]
            {
                new FilterInfo { marketType = SPOT, asset = "usdt" },
                new FilterInfo { marketType = SPOT, asset = "btc", ToTimeStamp = now - 1000 },
            });
            profile.Settings.BlackListSymbols = JsonConvert.SerializeObject(new[] { new FilterInfo { marketType = FUTURES, asset = "ethusdt", FromTimeStamp = now + 1000, ToTimeStamp = now + 2000 } });

            var blackList = new ExchangeBlackList();
            var events = new BlockingCollection<string>();
            blackList.OnBlacklistItemAdd += (type, item) => events.Add($"+{type} {item.MarketType} {item.Asset}");
            blackList.OnBlacklistItemRemove += (type, item) => events.Add($"-{type} {item.MarketType} {item.Asset}");
            var saves = new BlockingCollection<string>();
            string Next(BlockingCollection<string> queue = null) => (queue ?? events).TryTake(out var e, 5000) ? e : "timeout";
            blackList.Init(profile.Settings, (change, saved) => profile.UpdateSettings(change, (changes, _) =>
            {
                saves.Add(string.Join(",", changes.Keys.OrderBy(k => k)));
                saved();
            }, true));

            // The expired quote is dropped and the lists are written back at once.
            Assert.Equal("BlackList.MarketTypes,BlackList.Quotes", Next(saves));
            Assert.Equal("[{\"asset\":\"usdt\",\"marketType\":1}]", profile.Settings.BlackListQuotes);
            Assert.Equal("+QUOTE SPOT usdt", Next());
            Assert.True(blackList.IsQuoteFiltered(SPOT, "usdt"));
            Assert.False(blackList.IsQuoteFiltered(FUTURES, "usdt") || blackList.IsQuoteFiltered(SPOT, "btc"));
            Assert.True(blackList.IsFiltered(SPOT, "usdt", "btcusdt"));

            // A window to come is announced when it opens and removed, with the profile saved, when it closes.
            Assert.False(blackList.IsSymbolFiltered(FUTURES, "ethusdt"));
            Assert.Equal("+SYMBOL FUTURES ethusdt", Next());
            Assert.True(SpinWait.SpinUntil(() => blackList.IsSymbolFiltered(FUTURES, "ethusdt"), 1000));
            Assert.Equal("-SYMBOL FUTURES ethusdt", Next());
            Assert.False(blackList.IsSymbolFiltered(FUTURES, "ethusdt"));
            Assert.Equal("BlackList.Symbols", Next(saves));
            Assert.Equal("[]", profile.Settings.BlackListSymbols);

            blackList.AddSymbolForTime(SPOT, "xrpusdt", TimeSpan.FromMilliseconds(300), updateProfileSettings: true);
            Assert.Equal("BlackList.Symbols", Next(saves));
            Assert.Contains("xrpusdt", profile.Settings.BlackListSymbols);
            Assert.Equal("+SYMBOL SPOT xrpusdt", Next());
            Assert.Equal("-SYMBOL SPOT xrpusdt", Next());
            Assert.Equal("BlackList.Symbols", Next(saves));
            Assert.Equal("[]", profile.Settings.BlackListSymbols);

            // A whole market outweighs its quotes and symbols.
            blackList.UpdateMarketType(MARGIN, true);
            Assert.Equal("+MARKET MARGIN ", Next());
            Assert.True(blackList.IsFiltered(MARGIN, "eth", "ethbtc") && blackList.IsSymbolFiltered(MARGIN, "ethbtc"));
            blackList.UpdateMarketType(MARGIN, false);
            Assert.Equal("-MARKET MARGIN ", Next());
            Assert.True(blackList.IsItemRemoveEventConfirmed(BlackListFilterType.MARKET, new BlackListAsset { MarketType = MARGIN }, MARGIN, "eth"));

            // Settings changed elsewhere replace the lists; a deleted key empties its list.
            profile.UpdateSettings(s => s.BlackListQuotes = JsonConvert.SerializeObject(new[] { new FilterInfo { marketType = SPOT, asset = "eth" } }), blackList.UpdateFilters, true);
            Assert.Equal(new[] { "+QUOTE SPOT eth", "-QUOTE SPOT usdt" }, new[] { Next(), Next() });
            Assert.False(blackList.IsQuoteFiltered(SPOT, "usdt"));
            Assert.Throws<JsonReaderException>(() => blackList.UpdateFilters(new Dictionary<string, string> { ["BlackList.Quotes"] = "{bad" }, new HashSet<string>()));
            blackList.UpdateFilters(new Dictionary<string, string>(), new HashSet<string> { "BlackList.Quotes" });
            Assert.False(blackList.IsQuoteFiltered(SPOT, "eth"));
            Assert.Equal("{}", blackList.ToString());

            // A saved window that is already open holds from the start.
            profile.Settings.BlackListSymbols = JsonConvert.SerializeObject(new[] { new FilterInfo { marketType = SPOT, asset = "btcusdt", FromTimeStamp = TimeOffset.UtcNow - 1000, ToTimeStamp = TimeOffset.UtcNow + 60000 } });
            var reloaded = new ExchangeBlackList();
            reloaded.Init(profile.Settings, (change, saved) => saved());
            Assert.True(SpinWait.SpinUntil(() => reloaded.IsSymbolFiltered(SPOT, "btcusdt"), 1000));
        }
    }
}
