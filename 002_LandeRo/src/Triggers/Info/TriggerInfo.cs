using System;
using LandeRo.Types;

namespace LandeRo.Triggers.Info
{
    public class TriggerInfo : IComparable<TriggerInfo>
    {
        public TriggerType type;
        public string key = string.Empty;

        public int CompareTo(TriggerInfo other)
        {
            if (other == null)
                return 1;

            var v = this.type.CompareTo(other.type); if (v != 0) return v;
            return string.CompareOrdinal(this.key, other.key);
        }
    }
}
