/*
 * Generic min/max pair that can be loaded from JSON, ordered by min then max, and tested for
 * membership of an open interval.
 */
using System;
using Newtonsoft.Json;

namespace LandeRo.Algorithms
{
    public class MinMaxValue<T> : IComparable, IComparable<MinMaxValue<T>> where T : IComparable
    {
        public T min;
        public T max;

        public MinMaxValue(T min, T max)
        {
            this.min = min;
            this.max = max;
        }

        public static MinMaxValue<T> FromJson(string json)
        {
            return JsonConvert.DeserializeObject<MinMaxValue<T>>(json);
        }

        public int CompareTo(object obj)
        {
            var value = obj as MinMaxValue<T>;
            if (value == null)
                return 1;

            return CompareTo(value);
        }
        public int CompareTo(MinMaxValue<T> other)
        {
            var v = this.min.CompareTo(other.min); if (v != 0) return v;
            return this.max.CompareTo(other.max);
        }

        /// <summary>
        /// Both ends are excluded: for min 1 and max 5, values 2 to 4 are inside but 1 and 5 are
        /// not. If min is not below max, nothing is inside.
        /// </summary>
        public bool Contains(T value)
        {
            return (value.CompareTo(min) > 0 && value.CompareTo(max) < 0);
        }
    }
}
