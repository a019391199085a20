/*
 * Settings for a set of average crossover checks: one main check described by its own period and
 * threshold fields, plus an optional list of extra checks. GetParameters flattens these into the
 * list the caller runs. CompareTo orders whole settings objects field by field and ends with the
 * extra list.
 */
using System;
using System.Collections.Generic;
using LandeRo.Types;
using LandeRo.Utils;

namespace LandeRo.Algorithms
{
    public class AverageParameters : IComparable, IComparable<AverageParameters>
    {
        public float orderPriceDistance = -0.5f;
        public bool additionalParametersIsEnabled;        

        public TimeFrame longPeriod = TimeFrame.MIN1;
        public TimeFrame shortPeriod = TimeFrame.SEC10;
        public float triggerDistance = -3f;

        public List<AverageParameter> additionalParameters = new List<AverageParameter>();

        /// <summary>
        /// Builds a new list on each call. The main entry is a fresh, always enabled
        /// AverageParameter, so state set on it is lost on the next call. Extra entries are added
        /// by reference and keep their state, and they appear only when
        /// additionalParametersIsEnabled is set and each one is itself enabled.
        /// </summary>
        public List<AverageParameter> GetParameters()
        {
            var l = new List<AverageParameter>();

            // NOTE: основной параметр
            l.Add(new AverageParameter()
            {
                isEnabled = true,
                longPeriod = this.longPeriod,
                shortPeriod = this.shortPeriod,
                triggerDistance = this.triggerDistance
            });

            // NOTE: дополнительные параметры
            if (additionalParametersIsEnabled)
                foreach (var p in additionalParameters)
                {
                    if (p.isEnabled)
                        l.Add(p);
                }

            return l;
        }

        public int CompareTo(object obj)
        {
            var value = obj as AverageParameters;
            if (value == null)
                return -1;

            return CompareTo(value);
        }
        public int CompareTo(AverageParameters other)
        {
            var v = this.orderPriceDistance.CompareTo(other.orderPriceDistance); if (v != 0) return v;
            v = this.longPeriod.CompareTo(other.longPeriod); if (v != 0) return v;
            v = this.shortPeriod.CompareTo(other.shortPeriod); if (v != 0) return v;
            v = this.triggerDistance.CompareTo(other.triggerDistance); if (v != 0) return v;
            v = this.additionalParametersIsEnabled.CompareTo(other.additionalParametersIsEnabled); if (v != 0) return v;
            return LandeRo.Utils.CollectionComparer.CompareLists(this.additionalParameters, other.additionalParameters);
        }
    }
}
