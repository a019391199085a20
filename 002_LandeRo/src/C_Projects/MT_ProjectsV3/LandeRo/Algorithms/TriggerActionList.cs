/*
 * Trigger action settings that carry only an enabled flag, so comparison is by that flag alone;
 * TriggerListSettings is a plain holder for an exclusion flag and a list of trigger types.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace LandeRo.Algorithms
{
    public class TriggerActionList : IComparable, IComparable<TriggerActionList>
    {
        public bool isEnabled;

        public static TriggerActionList FromJson(string json)
        {
            return JsonConvert.DeserializeObject<TriggerActionList>(json);
        }

        public int CompareTo(object obj)
        {
            var value = obj as TriggerActionList;
            if (value == null)
                return 1;

            return CompareTo(value);
        }
        public int CompareTo(TriggerActionList other)
        {
            return this.isEnabled.CompareTo(other.isEnabled);
        }
    }

    public sealed class TriggerListSettings
    {
        public bool isExclusionList;
        public List<LandeRo.Types.TriggerType> triggerTypes;
    }
}
