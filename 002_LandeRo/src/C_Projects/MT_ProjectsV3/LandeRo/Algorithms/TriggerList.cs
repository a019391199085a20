/*
 * Keyed, switchable list of trigger descriptions that can be loaded from JSON and ordered against
 * another list. The comparison treats the entries as a multiset, so the same triggers in a
 * different order compare as equal.
 */
using System;
using System.Collections.Generic;
using LandeRo.Utils;
using Newtonsoft.Json;

namespace LandeRo.Algorithms
{
    public class TriggerList : IComparable, IComparable<TriggerList>
    {
        public bool isEnabled;
        public string triggerKey = String.Empty;
        private List<LandeRo.Triggers.Info.TriggerInfo> _values;

        public List<LandeRo.Triggers.Info.TriggerInfo> Values => _values;
        public int Count => _values.Count;
        public LandeRo.Triggers.Info.TriggerInfo this[int index] => _values[index];

        public TriggerList()
        {
            _values = new List<LandeRo.Triggers.Info.TriggerInfo>();
        }

        public void Add(LandeRo.Triggers.Info.TriggerInfo item)
        {
            _values.Add(item);
        }
        public void Remove(LandeRo.Triggers.Info.TriggerInfo item)
        {
            _values.Remove(item);
        }

        public static TriggerList FromJson(string json)
        {
            return JsonConvert.DeserializeObject<TriggerList>(json);
        }

        public int CompareTo(object obj)
        {
            if (obj == null)
                return 1;
            if (obj is TriggerList)
                return CompareTo((TriggerList)obj);
            return 1;
        }

        /// <summary>
        /// Checks the enabled flag, then triggerKey, then count, so lists of different lengths
        /// never reach the element pass.
        /// </summary>
        public int CompareTo(TriggerList other)
        {
            if (this.isEnabled != other.isEnabled)
                return this.isEnabled.CompareTo(other.isEnabled);
            if (this.triggerKey.CompareTo(other.triggerKey) != 0)
                return this.triggerKey.CompareTo(other.triggerKey);
            if (this.Count != other.Count)
                return this.Count.CompareTo(other.Count);

            // Works on sorted copies, so the caller's lists are left untouched. Each entry of this
            // list is removed together with the first entry in the other copy that compares as 0.
            // Example: [A,B] against [B,A] matches A, then B, ends with both copies empty, and
            // gives 0.
            var copy = new List<LandeRo.Triggers.Info.TriggerInfo>(this.Values);
            var otherCopy = new List<LandeRo.Triggers.Info.TriggerInfo>(other.Values);
            copy.Sort((a, b) => a.CompareTo(b));
            otherCopy.Sort((a, b) => a.CompareTo(b));
            while (copy.Count > 0 && otherCopy.Count > 0)
            {
                var trigger = copy[0];
                bool found = false;
                foreach (var otherTrigger in otherCopy)
                {
                    if (trigger.CompareTo(otherTrigger) == 0)
                    {
                        found = true;
                        otherCopy.Remove(otherTrigger);
                        break;
                    }
                }

                // An unmatched entry is ranked against the smallest remaining entry of the other
                // copy, and that comparison decides the result.
                if (!found)
                    return trigger.CompareTo(otherCopy[0]);
                
                // NOTE: убираем обработанный элемент
                copy.Remove(trigger);
            }

            return copy.Count.CompareTo(otherCopy.Count);
        }
    }
}
