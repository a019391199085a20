/*
 * On/off flag paired with a double, loadable from JSON. Instances order by the flag first, false
 * before true, and only then by the number, so any disabled value sorts before any enabled one.
 * Null or a foreign object makes CompareTo return 1.
 */
using System;
using Newtonsoft.Json;

namespace LandeRo.Algorithms
{
    public class ToggleDoubleValue : IComparable, IComparable<ToggleDoubleValue>
    {
        public bool toggle;
        public double value;

        public ToggleDoubleValue(bool toggle, double value)
        {
            this.toggle = toggle;
            this.value = value;
        }

        public static ToggleDoubleValue FromJson(string json)
        {
            return JsonConvert.DeserializeObject<ToggleDoubleValue>(json);
        }

        public int CompareTo(object obj)
        {
            var value = obj as ToggleDoubleValue;
            if (value == null)
                return 1;

            return CompareTo(value);
        }
        public int CompareTo(ToggleDoubleValue other)
        {
            var v = this.toggle.CompareTo(other.toggle); if (v != 0) return v;
            return this.value.CompareTo(other.value);
        }
    }
}
