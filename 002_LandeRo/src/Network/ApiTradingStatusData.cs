/*
 * Groups indicator readings under a name, keeping every reading added for that name in a list,
 * with an update time alongside.
 */
using System.Collections.Generic;

namespace LandeRo.Network
{
    public class ApiTradingStatusData
    {
        public long updateTime;

        private Dictionary<string, List<IndicatorData>> indicators;

        public ApiTradingStatusData()
        {
            indicators = new Dictionary<string, List<IndicatorData>>();
        }

        /// <summary>
        /// Empty names and null readings are refused with false. Past that guard it always appends,
        /// so an existing reading for the name is never replaced.
        /// </summary>
        public bool AddOrUpdate(string name, IndicatorData indicatorData)
        {
            if (string.IsNullOrEmpty(name) || indicatorData == null)
            {
                return false;
            }

            if (!indicators.ContainsKey(name))
            {
                indicators.Add(name, new List<IndicatorData>());
            }

            indicators[name].Add(indicatorData);
            
            return true;
        }

        public bool TryGet(string name, out List<IndicatorData> result)
        {
            // On a miss the caller gets a new empty list. On a hit it gets the stored list itself,
            // so changes to it alter this object. A null name throws from ContainsKey.
            result = new List<IndicatorData>();
            
            if (!indicators.ContainsKey(name))
            {
                return false;
            }

            result = indicators[name];
            
            return true;
        }
    }

    public class IndicatorData
    {
        public string indicator;
        public double value;

        public double triggerValue;
        public long plannedRecoverTime;

        public bool isLocked;
    }
}
