using System;
using LandeRo.Utils;

namespace TorviNex.Utils
{
    public static class NumberExtensions
    {
        /// <summary>
        /// The value kept within [min, max].
        /// </summary>
        public static int LimitRange(this int value, int min, int max)
        {
            return Math.Max(min, Math.Min(value, max));
        }

        /// <summary>
        /// The next value within [min, max).
        /// </summary>
        public static int IncrementRange(this int value, int min, int max)
        {
            return (value + 1).LimitRange(min, max - 1);
        }

        /// <summary>
        /// The previous value within [min, max).
        /// </summary>
        public static int DecrementRange(this int value, int min, int max)
        {
            return (value - 1).LimitRange(min, max - 1);
        }

        public static string DoubleToString(this double value)
        {
            return LandeRoUtils.DoubleToString(value);
        }
    }
}
