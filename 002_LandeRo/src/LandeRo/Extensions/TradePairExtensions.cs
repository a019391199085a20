/*
 * Parses a comma-separated symbol string into a list of trimmed, lower-cased symbols.
 */
using System.Collections.Generic;

namespace LandeRo.Extensions
{
    public static class TradePairExtensions
    {
        public static List<string> GetSymbolList(this string symbols)
        {
            var result = new List<string>();
            if (string.IsNullOrEmpty(symbols))
                return result;
            
            // Blank entries are dropped, so " BTCUSDT, ,ethusdt," gives ["btcusdt", "ethusdt"].
            // Null or empty input gives an empty list.
            var parts = symbols.Split(',');
            for (var index = 0; index < parts.Length; index++)
            {
                var symbol = parts[index].Trim();
                if (string.IsNullOrEmpty(symbol))
                    continue;
                
                result.Add(symbol.ToLower());
            }
            return result;
        }
    }
}
