/*
 * On/off flag paired with a string, loadable from JSON. Ordering checks the flag first (false
 * before true), then the text with culture-aware String.Compare, under which a null value sorts
 * before any string, the empty one included. Null or a foreign object gives 1.
 */
using System;
using Newtonsoft.Json;

namespace LandeRo.Algorithms
{
    public class ToggleStringValue : IComparable, IComparable<ToggleStringValue>
    {
        public bool toggle;
        public string value;

        public ToggleStringValue(bool toggle, string value)
        {
            this.toggle = toggle;
            this.value = value;
        }

        public static ToggleStringValue FromJson(string json)
        {
            return JsonConvert.DeserializeObject<ToggleStringValue>(json);
        }

        public int CompareTo(object obj)
        {
            var value = obj as ToggleStringValue;
            if (value == null)
                return 1;

            return CompareTo(value);
        }
        public int CompareTo(ToggleStringValue other)
        {
            var v = this.toggle.CompareTo(other.toggle); if (v != 0) return v;
            return String.Compare(this.value, other.value);
        }
    }
}
