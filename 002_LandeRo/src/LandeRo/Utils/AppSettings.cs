using System.Globalization;

namespace LandeRo.Utils
{
    public static class AppSettings
    {
        // "true"/"false" in any case, or an integer (non-zero = true).
        public static bool TryParseBool(string value, out bool result)
        {
            if (bool.TryParse(value, out result)) return true;

            if (long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var number))
            {
                result = number != 0;
                return true;
            }

            result = false;
            return false;
        }
    }
}
