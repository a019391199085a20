/*
 * Holds regular-expression fragments for recognizing typed commands and key-value settings in chat
 * text. Each command pattern starts with ^# and tolerates doubled letters and shortened words. A
 * letter followed by + must appear at least once, and a letter followed by * may be dropped. Words
 * are joined by runs of non-word characters or underscores. The remaining fragments are unanchored
 * keys and values, meant to be combined, mainly through PatternNumber, into key-then-number
 * matches inside a semicolon-separated list.
 */
namespace TorviNex.Utils
{
    public class Patterns
    {
        /// <summary>
        /// For example, "#core status", "#coore_stat" and "#core-st" all match, but "#core" alone
        /// does not, because the separator and "st" are required.
        /// </summary>
        public const string CORE_STATUS = "^#c+o+r+e+(\\W|_)+s+t+a*t*u*s*";
        public const string EDIT_ALGORITHM = "^#e+d+i+t+(\\W|_)+a+l+g*o*r*i*t*h*m*";
        /// <summary>
        /// Patterns are anchored only at the start, so any text matching this pattern also matches
        /// CORE_RESTART. Telling the two apart needs this longer pattern to be tried first.
        /// </summary>
        public const string CORE_RESTART_NO_UPDATE = "^#c+o*r*e*(\\W|_)+r+e*s*t*a*r*t*(\\W|_)+n+o*(\\W|_)+u+p*d*a*t*e*";
        public const string CORE_RESTART = "^#c+o*r*e*(\\W|_)+r+e*s*t*a*r*t*";
        public const string CORE_SHUTDUWN = "^#c+o*r*e*(\\W|_)+s+h+u*t*d*u*w*n*";
        public const string SIGNAL_CHANNELS = "^#s+i*g*n*a*l*(\\W|_)+c+h+a*n*e*l*s*";
        public const string ADD_ORDER = "^#a+d*d*(\\W|_)+o+r+d*e*r*";
        public const string ADD_PROFILE = "^#a+d*d*(\\W|_)+p+r+o*f*i*l*e";
        public const string CANCEL_ORDER = "^#c+a*n*c*e*l*(\\W|_)+o+r+d*e*r*";
        public const string CHANGE_DEFAULT_PROFILES = "^#c+h*a*n*g*e*(\\W|_)+d+e*f*a*u*l*t*(\\W|_)+p+r*o*f*i*l*e*s*";
        public const string CHANGE_TELEGRAM_ENABLED = "^#c+h*a*n*g*e*(\\W|_)+t+e*l*e*g*r*a*m*(\\W|_)+e+n*a*b*l*e*d*";
        public const string CHANGE_NOTIFICATION = "^#c+h*a*n*g*e*(\\W|_)+n+o+t*i*f*i*c*a*t*i*o*n*";
        public const string CLOSE_POSITION = "^#c+l*o*s*e*(\\W|_)+p+o+s+i*t*i*o*n*s*";
        public const string GET_ORDERS_LIST = "^#g+e*t*(\\W|_)+o+r*r*d*e*r*s*(\\W|_)+l+i*s*t*";
        public const string GET_REPORTS = "^#g+e*t*(\\W|_)+r+e+p+o*r*t*s*";
        public const string GET_BALANCE = "^#g+e+t+(\\W|_)+b+a+l+a*n*c*e*";
        public const string TRANSFER_BALANCE = "^#t+r+a*n*s*f*e*r*(\\W|_)+b*a*l*a*n*c*e*";
        public const string GET_POSITIONS = "^#g+e*t*(\\W|_)+p+o+s+i*t*i*o*n*s*";
        public const string PANIC_SELL = "^#p+a*n*i*c*(\\W|_)+s+e+l+";
        public const string STOP_ALL_ALGORITHMS = "^#s+t+o+p+(\\W|_)+a+l*(\\W|_)+a+l*g*o*r*i*t*h*m*";
        public const string START_ALL_ALGORITHMS = "^#s+t+a+r+t+(\\W|_)+a+l*(\\W|_)+a+l*g*o*r*i*t*h*m*";
        public const string MODIFY_LEVERAGE = "^#m+o+d+i*f*y*(\\W|_)+l+e+v+e*r*a*g*e*";
        public const string MODIFY_MARGIN = "^#m+o+d+i*f*y*(\\W|_)+m+a+r+g*i*n*";
        public const string EDIT_PROFILE = "^#e+d+i+t+(\\W|_)+p+r+o*f*i*l*e*";
        public const string REMOVE_PROFILE = "^#r+e+m+o*v*e*(\\W|_)+p+r+o*f*i*l*e*";
        public const string TRADE_PAIRS = "^#t+r+a*d*e*(\\W|_)+p+a+i+r+s*";
        /// <summary>
        /// A single t+ still matches "#settings", because + absorbs the doubled letter.
        /// </summary>
        public const string SETTINGS = "^#s+e+t+i+n+g+s*";
        public const string ALERT = "^#a+l+e+r+t+";
        public const string ALGORITHM_MANAGMENT = "^#a+l+g+o+r*i*t*h*m*(\\W|_)+m+a+n+a*g*m*e*n*t*";

        /// <summary>
        /// Matches the start of the text, or a semicolon followed by any number of spaces, so a key
        /// can be the first item or can follow an earlier one.
        /// </summary>
        public const string FIRST = "(^|;( |)*)";
        /// <summary>
        /// Accepts trailing % or ; characters, and with none of them it matches the empty string.
        /// </summary>
        public const string LAST = "((%|;)*|$)";
        /// <summary>
        /// Matches "20", "0.5" or "0,5". A sign or a leading separator such as ".5" is not part of
        /// the match.
        /// </summary>
        public const string NUMBER = "\\d+((\\,|\\.)\\d+|)";
        public const string SEPARATOR = "(\\W|_)+";

        /// <summary>
        /// These alternatives are not grouped, so when this fragment is embedded in a larger
        /// pattern, each | splits the whole pattern unless the caller wraps it in parentheses.
        /// </summary>
        public const string BOOL_TRUE = "1|t+r+u+e+|o+k+|d+a+|y+e+s+";
        public const string BOOL_FALSE = "0|f+a+l+s+e+|n+o+|o+f+f+";

        public const string FROM = "f+r+o+m+";
        public const string TO = "t+o+";
        public const string MARKET = "m+a*r*k*e*t*";
        public const string MARKER = "m+a*r*k*e*r*";
        public const string SPOT = "s+p*o*t*";
        public const string MARGIN = "m+a*r*g*i*n*";
        /// <summary>
        /// Also accepts the "usdt m" or "usdt-m" form. DELIVERY likewise takes "quarterly" or "coin
        /// m" forms.
        /// </summary>
        public const string FUTURES = "(f+u*t*r*e*s*|u+s*d*t*(\\W|_)+m*)";
        public const string DELIVERY = "(d+e*l*i*v*e*r*y*|q+u*a*r*t*e*r*l*y*|c+o*i*n*(\\W|_)+m*)";
        public const string SIDE = "s+i*d*e*";
        public const string BUY = "b+u*y*";
        /// <summary>
        /// A lone "s" matches SELL, SIDE, SPOT and STOP alike, so these short keys rely on context
        /// to tell them apart.
        /// </summary>
        public const string SELL = "s+e*l*";
        public const string AMOUNT = "a+m+o+u+n+t+";
        public const string ORDER_TYPE = "o+r*d*e*r*(\\W|_)+t+y*p*e*";
        public const string STOP = "s+t*o*p*";
        public const string LIMIT = "l+i*m*i*t*";
        public const string POST_ONLY = "p+o*s*t*(\\W|_)+o+n*l*y*";
        public const string STOP_LIMIT = "s+t*o*p*(\\W|_)+l+i*m*i*t*";
        public const string STOP_MARKET = "s+t*o*p*(\\W|_)+m+a*r*k*e*t*";
        public const string LIMIT_MARKER = "l+i*m*i*t*(\\W|_)+m+a*r*k*e*r*";
        public const string MARGIN_TYPE = "m+a*r*g*i*n*(\\W|_)+t+y*p*e*";
        public const string CROSS = "c+r*o*s*";
        public const string ISOLATED = "i+s*o*l*a*t*e*d*";
        public const string STOP_LOSS = "s+t*o*p*(\\W|_)+l+o*s*";
        public const string TAKE_PROFIT = "t+a*k*e*(\\W|_)+p+r*o*f*i*t*";
        public const string LEVERAGE = "l+e*v*e*r*a*g*e*";
        /// <summary>
        /// This is a prefix of the three TP_AUTO_PRICE_DOWN_* keys below, and STOP_LOSS is likewise
        /// a prefix of the SL_* keys.
        /// </summary>
        public const string TP_AUTO_PRICE_DOWN = "t+a*k*e*(\\W|_)+p+r*o*f*i*t*(\\W|_)+a+u*t*o*(\\W|_)+p+r*i*c*e*(\\W|_)+d+o*w*n*";
        public const string PERCENTAGE = "p+e*r*c*e*n*t*a*g*e*";
        public const string STOP_PRICE_PERCENTAGE = "s+t*o*p*(\\W|_)+p+r*i*c*e*(\\W|_)+p+e*r*c*e*n*t*a*g*e*";
        public const string ORDER_SIZE = "o+r+d+e*r*(\\W|_)+s+i*z*e*";
        public const string PRICE = "p+r*i*c*e";

        public const string TP_PERCENTAGE = "t+a*k*e*(\\W|_)+p+r*o*f*i*t*(\\W|_)+p+e*r*c*e*n*t*a*g*e*";
        public const string TP_AUTO_PRICE_DOWN_TIMER = "t+a*k*e*(\\W|_)+p+r*o*f*i*t*(\\W|_)+a+u*t*o*(\\W|_)+p+r*i*c*e*(\\W|_)+d+o*w*n*(\\W|_)+t+i*m*e*r*";
        public const string TP_AUTO_PRICE_DOWN_STEP = "t+a*k*e*(\\W|_)+p+r*o*f*i*t*(\\W|_)+a+u*t*o*(\\W|_)+p+r*i*c*e*(\\W|_)+d+o*w*n*(\\W|_)+s+t*e*p*";
        public const string TP_AUTO_PRICE_DOWN_LIMIT = "t+a*k*e*(\\W|_)+p+r*o*f*i*t*(\\W|_)+a+u*t*o*(\\W|_)+p+r*i*c*e*(\\W|_)+d+o*w*n*(\\W|_)+l+i*m*i*t*";
        public const string TP_IS_ICEBERG = "t+a*k*e*(\\W|_)+p+r*o*f*i*t*(\\W|_)+i+s+(\\W|_)+i+c+e+b*e*r*g*";

        public const string SL_PERCENTAGE = "s+t*o*p*(\\W|_)+l+o*s*(\\W|_)+p+e*r*c*e*n*t*a*g*e*";
        public const string SL_SPREAD = "s+t*o*p*(\\W|_)+l+o*s*(\\W|_)+s+p*r*e*a*d*";
        public const string SL_DELAY = "s+t*o*p*(\\W|_)+l+o*s*(\\W|_)+d+e*l*a*y*";
        public const string SL_TRAILING_SPREAD = "s+t*o*p*(\\W|_)+l+o*s*(\\W|_)+t+r*a*i*l*i*n*g*(\\W|_)+s*p*r*e*a*d*";

        /// <summary>
        /// Accepts either word order, such as "market from" or "from market". MARKET_TO does the
        /// same.
        /// </summary>
        public const string MARKET_FROM = "(m+a*r*k*e*t*(\\W|_)+f+r+o+m+|f+r+o+m+(\\W|_)+m+a*r*k*e*t*)";
        public const string MARKET_TO = "(m+a*r*k*e*t*(\\W|_)+t+o+|t+o+(\\W|_)+m+a*r*k*e*t*)";

        public const string CANCEL_ALL = "c+a*n*c*e*l*(\\W|_)+a+l+";
        /// <summary>
        /// Builds FIRST, key, separator, number, LAST. For PatternNumber(LEVERAGE) on "x; lev:
        /// 20;", FIRST takes "; ", "lev" satisfies l+e*v*, ": " is the separator, NUMBER takes "20"
        /// and LAST takes ";". Because the number must follow the key directly,
        /// PatternNumber(STOP_LOSS) does not match "stop loss percentage 5".
        /// </summary>
        public static string PatternNumber(string pattern)
        { return $"{FIRST}{pattern}{SEPARATOR}{NUMBER}{LAST}"; }
    }
}
