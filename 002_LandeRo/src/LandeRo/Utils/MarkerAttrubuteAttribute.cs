using System;
using LandeRo.Network;
using LandeRo.Types;

namespace LandeRo.Utils
{
    // Describes a MarkerType member: the type of its value and, for time-framed markers, what is measured over which time frame.
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class MarkerAttrubuteAttribute : Attribute
    {
        public readonly MarkerValueFieldType FieldType;
        public readonly MarkerType MarkerType;
        public readonly MarkerValueType? ValueType;
        public readonly TimeFrameType? TimeFrameType;
        public readonly int TimeFrameValue;

        public MarkerAttrubuteAttribute(MarkerValueFieldType fieldType)
        {
            FieldType = fieldType;
        }

        public MarkerAttrubuteAttribute(MarkerValueFieldType fieldType, MarkerType markerType)
        {
            FieldType = fieldType;
            MarkerType = markerType;
        }

        public MarkerAttrubuteAttribute(MarkerValueFieldType fieldType, MarkerValueType valueType, TimeFrameType timeFrameType, int timeFrameValue)
        {
            FieldType = fieldType;
            ValueType = valueType;
            TimeFrameType = timeFrameType;
            TimeFrameValue = timeFrameValue;
        }
    }
}
