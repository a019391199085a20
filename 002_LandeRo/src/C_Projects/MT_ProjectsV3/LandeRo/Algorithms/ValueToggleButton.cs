/*
 * Generic value with an on/off flag, loadable from JSON. The constructor takes the value first,
 * yet ordering checks the flag first (false before true) and only then the value. Null or a
 * foreign object makes CompareTo return 1.
 */
using System;
using Newtonsoft.Json;

namespace LandeRo.Algorithms
{
    public class ValueToggleButton<T> : IComparable, IComparable<ValueToggleButton<T>> where T : IComparable
    {
        public T value;
        public bool toggle;

        public ValueToggleButton(T value, bool toggle)
        {
            this.value = value;
            this.toggle = toggle;
        }

        public static ValueToggleButton<T> FromJson(string json)
        {
            return JsonConvert.DeserializeObject<ValueToggleButton<T>>(json);
        }

        public int CompareTo(object obj)
        {
            var value = obj as ValueToggleButton<T>;
            if (value == null)
                return 1;

            return CompareTo(value);
        }
        public int CompareTo(ValueToggleButton<T> other)
        {
            var v = this.toggle.CompareTo(other.toggle); if (v != 0) return v;
            return this.value.CompareTo(other.value);
        }
    }
}
