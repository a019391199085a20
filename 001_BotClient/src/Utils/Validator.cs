using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Numerics;
using System.Text.RegularExpressions;
using TorviNex.Commands.Managers;
using TorviNex.Types;
using TorviNex.Types.Enums;
using LandeRo.Types;

namespace TorviNex.Utils
{
    /// <summary>
    /// Reads the values a user sends: button data, typed answers and the "#command; key: value; ..." text commands.
    /// </summary>
    public static class Validator
    {
        private const string PROFILES = "p+r+o+f+i*l*e*s*";
        private const string SYMBOLS = "(s+y+m+b*o*l*s*|p+a+i+r+s*|a+s+s+e+t+s*)";
        private const string LIST_VALUE = "[^;]+";

        private static readonly (string Pattern, CommandType Command)[] CommandPatterns =
        {
            (Patterns.CORE_STATUS, CommandType.CORE_STATUS),
            (Patterns.EDIT_ALGORITHM, CommandType.EDIT_ALGORITHMS_PARAMETERS),
            (Patterns.CORE_RESTART_NO_UPDATE, CommandType.CORE_RESTART_NO_UPDATE),
            (Patterns.CORE_RESTART, CommandType.CORE_RESTART),
            (Patterns.CORE_SHUTDUWN, CommandType.CORE_SHUTDOWN),
            (Patterns.SIGNAL_CHANNELS, CommandType.SIGNAL_CHANNELS),
            (Patterns.ADD_ORDER, CommandType.ADD_ORDER),
            (Patterns.ADD_PROFILE, CommandType.ADD_PROFILE),
            (Patterns.CANCEL_ORDER, CommandType.CANCEL_ORDER),
            (Patterns.CHANGE_DEFAULT_PROFILES, CommandType.CHANGE_DEFAULT_PROFILES),
            (Patterns.CHANGE_TELEGRAM_ENABLED, CommandType.CHANGE_TELEGRAM_ENABLED),
            (Patterns.CHANGE_NOTIFICATION, CommandType.CHANGE_NOTIFICATION),
            (Patterns.CLOSE_POSITION, CommandType.CLOSE_POSITIONS),
            (Patterns.GET_ORDERS_LIST, CommandType.GET_ORDERS_LIST),
            (Patterns.GET_REPORTS, CommandType.GET_REPORTS),
            (Patterns.GET_BALANCE, CommandType.GET_BALANCE),
            (Patterns.TRANSFER_BALANCE, CommandType.TRANSFER_BALANCE),
            (Patterns.GET_POSITIONS, CommandType.GET_POSITIONS),
            (Patterns.PANIC_SELL, CommandType.PANIC_SELL),
            (Patterns.STOP_ALL_ALGORITHMS, CommandType.STOP_ALL_ALGORITHM),
            (Patterns.START_ALL_ALGORITHMS, CommandType.START_ALL_ALGORITHM),
            (Patterns.MODIFY_LEVERAGE, CommandType.MODIFY_LEVERAGE),
            (Patterns.MODIFY_MARGIN, CommandType.MODIFY_MARGIN),
            (Patterns.EDIT_PROFILE, CommandType.EDIT_PROFILE),
            (Patterns.REMOVE_PROFILE, CommandType.REMOVE_PROFILE),
            (Patterns.TRADE_PAIRS, CommandType.TRADE_PAIRS),
            (Patterns.SETTINGS, CommandType.SETTINGS),
            (Patterns.ALERT, CommandType.ALERT),
            (Patterns.ALGORITHM_MANAGMENT, CommandType.ALGORITHM_MANAGEMENT),
        };

        private static readonly (string Pattern, MarketType Market)[] MarketPatterns =
        {
            (Patterns.SPOT, MarketType.SPOT),
            (Patterns.MARGIN, MarketType.MARGIN),
            (Patterns.FUTURES, MarketType.FUTURES),
            (Patterns.DELIVERY, MarketType.DELIVERY),
        };

        private static readonly (string Pattern, OrderSideType Side)[] SidePatterns =
        {
            (Patterns.BUY, OrderSideType.BUY),
            (Patterns.SELL, OrderSideType.SELL),
        };

        private static readonly (string Pattern, ClientOrderType Order)[] ClientOrderPatterns =
        {
            (Patterns.POST_ONLY, ClientOrderType.POST_ONLY),
            (Patterns.STOP_LIMIT, ClientOrderType.STOP_LIMIT),
            (Patterns.STOP_MARKET, ClientOrderType.STOP_MARKET),
            (Patterns.LIMIT, ClientOrderType.LIMIT),
            (Patterns.MARKET, ClientOrderType.MARKET),
        };

        private static readonly (string Pattern, OrderType Order)[] OrderPatterns =
        {
            (Patterns.POST_ONLY, OrderType.POST_ONLY),
            (Patterns.STOP_LIMIT, OrderType.STOP_LIMIT),
            (Patterns.STOP_MARKET, OrderType.STOP_MARKET),
            (Patterns.LIMIT_MARKER, OrderType.LIMIT_MAKER),
            (Patterns.LIMIT, OrderType.LIMIT),
            (Patterns.MARKET, OrderType.MARKET),
        };

        private static readonly (string Pattern, MarginType Margin)[] MarginPatterns =
        {
            (Patterns.CROSS, MarginType.CROSS),
            (Patterns.ISOLATED, MarginType.ISOLATED),
        };

        #region Values

        /// <summary>
        /// An enum member by its name (any case; numbers are no names), or a number or bool in invariant notation ("," is read as ".").
        /// </summary>
        public static bool TryParse<T>(this string text, out T value) where T : struct
        {
            value = default;
            if (string.IsNullOrWhiteSpace(text))
                return false;

            text = text.Trim();
            if (typeof(T).IsEnum)
            {
                string name = Enum.GetNames(typeof(T)).FirstOrDefault(x => string.Equals(x, text, StringComparison.OrdinalIgnoreCase));
                if (name == null)
                    return false;

                value = (T)Enum.Parse(typeof(T), name);
                return true;
            }

            TypeConverter converter = TypeDescriptor.GetConverter(typeof(T));
            text = text.Replace(',', '.');
            if (!converter.IsValid(text))
                return false;

            value = (T)converter.ConvertFromInvariantString(text);
            return true;
        }

        /// <summary>
        /// A number in invariant notation ("," is read as "."); with <paramref name="positiveOnly"/> it must be above zero.
        /// </summary>
        public static bool TryParse<T>(this string text, out T value, bool positiveOnly) where T : struct, INumber<T>
        {
            if (T.TryParse(text?.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out value)
                && (!positiveOnly || value > T.Zero))
                return true;

            value = T.Zero;
            return false;
        }

        public static bool TryParse(string text, out decimal value, bool positiveOnly)
        {
            return TryParse<decimal>(text, out value, positiveOnly);
        }

        /// <summary>
        /// The order type of a stop loss: the ones its buttons offer.
        /// </summary>
        public static bool TryParseSL(string text, out OrderType orderType)
        {
            return TryParse(text, out orderType)
                && orderType is OrderType.MARKET or OrderType.LIMIT or OrderType.STOP_LIMIT;
        }

        /// <summary>
        /// An IP address or a host name.
        /// </summary>
        public static bool TryParseAddres(string text)
        {
            return IPAddress.TryParse(text, out _) || Uri.CheckHostName(text) == UriHostNameType.Dns;
        }

        /// <summary>
        /// Sets the range of a <see cref="DateTimeRange"/> button (local time, up to now).
        /// </summary>
        public static bool TrySetDateTime(string text, ref DateTimeOffset start, ref DateTimeOffset end)
        {
            if (!TryParse(text, out DateTimeRange range))
                return false;

            DateTimeOffset now = DateTimeOffset.Now;
            DateTimeOffset today = new(now.Date, now.Offset);
            DateTimeOffset thisMonth = today.AddDays(1 - today.Day);

            (start, end) = range switch
            {
                DateTimeRange.TODAY => (today, now),
                DateTimeRange.LAST_3_DAYS => (today.AddDays(-2), now),
                DateTimeRange.THIS_MONTH => (thisMonth, now),
                DateTimeRange.LAST_MONTH => (thisMonth.AddMonths(-1), thisMonth),
                _ => (start, end)
            };
            return true;
        }

        #endregion

        #region Text commands

        public static bool TryRegexParse(string text, out CommandType commandType)
        {
            foreach (var (pattern, command) in CommandPatterns)
            {
                if (Regex.IsMatch(text, pattern, RegexOptions.IgnoreCase))
                {
                    commandType = command;
                    return true;
                }
            }

            commandType = default;
            return false;
        }

        /// <summary>
        /// The profiles of "profiles: name1, name2" (or "all").
        /// </summary>
        public static bool TryRegexParse(string text, ProfileManager profileManager, bool isSameExchange, out SelectedProfiles profiles)
        {
            profiles = new SelectedProfiles();
            if (!TryMatchValue(text, PROFILES, LIST_VALUE, out string names))
                return false;

            profiles.AddList(names.Trim(), profileManager.Profiles, out _, out _, isSameExchange);
            return profiles.profiles.Count > 0;
        }

        public static bool TryRegexParse(string text, out MarketType marketType)
        {
            return TryRegexParse(text, out marketType, Patterns.MARKET);
        }

        public static bool TryRegexParse(string text, out MarketType marketType, string pattern)
        {
            return TrySelect(text, pattern, MarketPatterns, out marketType);
        }

        public static bool TryRegexParse(string text, out OrderSideType orderSideType)
        {
            return TrySelect(text, Patterns.SIDE, SidePatterns, out orderSideType);
        }

        public static bool TryRegexParse(string text, out ClientOrderType clientOrderType)
        {
            return TrySelect(text, Patterns.ORDER_TYPE, ClientOrderPatterns, out clientOrderType);
        }

        public static bool TryRegexParse(string text, out OrderType orderType)
        {
            return TrySelect(text, Patterns.ORDER_TYPE, OrderPatterns, out orderType);
        }

        public static bool TryRegexParse(string text, out MarginType marginType)
        {
            return TrySelect(text, Patterns.MARGIN_TYPE, MarginPatterns, out marginType);
        }

        /// <summary>
        /// The upper-case symbols of "symbols: btcusdt, ethusdt"; null if there are none.
        /// </summary>
        public static bool TryRegexParse(string text, out IEnumerable<string> symbols)
        {
            symbols = null;
            if (!TryMatchValue(text, SYMBOLS, LIST_VALUE, out string value))
                return false;

            string[] items = value.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (items.Length == 0)
                return false;

            symbols = items.Select(x => x.ToUpperInvariant()).ToList();
            return true;
        }

        /// <summary>
        /// The number after the key <paramref name="pattern"/> (see <see cref="Patterns.PatternNumber"/>).
        /// </summary>
        public static bool TryRegexParse<T>(string pattern, string text, out T value) where T : struct, INumber<T>
        {
            Match match = Regex.Match(text, Patterns.PatternNumber(pattern), RegexOptions.IgnoreCase);
            if (match.Success)
                return TryParse(Regex.Match(match.Value, Patterns.NUMBER).Value, out value, false);

            value = T.Zero;
            return false;
        }

        /// <summary>
        /// Whether the key <paramref name="pattern"/> is given; its value is true unless a "false" word follows it.
        /// </summary>
        public static bool TryRegexParse(string pattern, string text, out bool value)
        {
            if (TryMatchSegment(text, $"{pattern}({Patterns.SEPARATOR}((?<true>{Patterns.BOOL_TRUE})|(?<false>{Patterns.BOOL_FALSE})))?", out Match match))
            {
                value = !match.Groups["false"].Success;
                return true;
            }

            value = false;
            return false;
        }

        #endregion

        #region Regular expressions

        public static bool TryRegexParse(string pattern, string text)
        {
            return Regex.IsMatch(text, pattern, RegexOptions.IgnoreCase);
        }

        public static bool TryRegexParse(this string pattern, string text, out MatchCollection matches)
        {
            matches = Regex.Matches(text, pattern, RegexOptions.IgnoreCase);
            return matches.Count > 0;
        }

        public static bool TryRegexParse(string pattern, string text, out Match match)
        {
            match = Regex.Match(text, pattern, RegexOptions.IgnoreCase);
            return match.Success;
        }

        #endregion

        private static bool TrySelect<T>(string text, string key, (string Pattern, T Value)[] values, out T result)
        {
            foreach (var (pattern, value) in values)
            {
                if (TryMatchValue(text, key, pattern, out _))
                {
                    result = value;
                    return true;
                }
            }

            result = default;
            return false;
        }

        private static bool TryMatchValue(string text, string key, string valuePattern, out string value)
        {
            value = null;
            if (!TryMatchSegment(text, $"{key}{Patterns.SEPARATOR}(?<value>{valuePattern})", out Match match))
                return false;

            value = match.Groups["value"].Value;
            return true;
        }

        // Text commands are "#command; key: value; key: value": a key is looked for at the start of a segment.
        private static bool TryMatchSegment(string text, string pattern, out Match match)
        {
            foreach (string segment in text.Split(';'))
            {
                match = Regex.Match(segment, $"^\\s*{pattern}", RegexOptions.IgnoreCase);
                if (match.Success)
                    return true;
            }

            match = null;
            return false;
        }
    }
}
