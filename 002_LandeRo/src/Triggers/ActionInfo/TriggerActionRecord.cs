/*
 * A named, switchable trigger that holds its filter list and its action list. The copy constructor
 * uses CopyFrom, which copies the scalar fields. It also builds new lists filled with each
 * element's Clone result, so the copy and the source never share a list object. A null source
 * throws.
 */
using LandeRo.Triggers.Info;
using System.Collections.Generic;

namespace LandeRo.Triggers.ActionInfo
{
    public class TriggerActionRecord
    {
        public long id;
        public bool isEnabled;
        public string name;
        public List<TriggerInfoFilter> filters = new List<TriggerInfoFilter>();
        public List<TriggerActionInfo> actions = new List<TriggerActionInfo>();

        public TriggerActionRecord()
        {

        }

        public TriggerActionRecord(TriggerActionRecord other)
        {
            CopyFrom(other);
        }

        internal void CopyFrom(TriggerActionRecord other)
        {
            id = other.id;
            isEnabled = other.isEnabled;
            name = other.name;

            filters = new List<TriggerInfoFilter>();
            foreach (var filter in other.filters)
            {
                filters.Add((TriggerInfoFilter)filter.Clone());
            }

            actions = new List<TriggerActionInfo>();
            foreach (var action in other.actions)
            {
                actions.Add((TriggerActionInfo)action.Clone());
            }
        }
    }
}
