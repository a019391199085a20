/*
 * On/off flag paired with a generic min and max, loadable from JSON. Ordering checks the flag
 * first (false before true), then min, then max. For two enabled ranges, 1..5 sorts before 2..3
 * because min decides before max. Null or a foreign object gives 1.
 */
using System;
using Newtonsoft.Json;

namespace LandeRo.Algorithms
{
    public class ToggleMinMaxValue<T> : IComparable, IComparable<ToggleMinMaxValue<T>> where T : IComparable
    {
        public bool toggle;
        public T min;
        public T max;

        public ToggleMinMaxValue(bool toggle, T min, T max)
        {
            this.toggle = toggle;
            this.min = min;
            this.max = max;
        }

        public static ToggleMinMaxValue<T> FromJson(string json)
        {
            return JsonConvert.DeserializeObject<ToggleMinMaxValue<T>>(json);
        }

        public int CompareTo(object obj)
        {
            var value = obj as ToggleMinMaxValue<T>;
            if (value == null)
                return 1;

            return CompareTo(value);
        }
        public int CompareTo(ToggleMinMaxValue<T> other)
        {
            var v = this.toggle.CompareTo(other.toggle); if (v != 0) return v;
            v = this.min.CompareTo(other.min); if (v != 0) return v;
            return this.max.CompareTo(other.max);
        }
    }
}
