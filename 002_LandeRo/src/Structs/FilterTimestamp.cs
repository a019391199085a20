using LandeRo.Utils;
using Newtonsoft.Json;
using System;

namespace LandeRo.Structs
{
    [Serializable]
    public class FilterTimeStamp
    {
        /// <summary>
        /// С какого времени выводить, миллисекунды, UTC.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long FromTimeStamp
        {
            get { return _fromTimeStamp.Value; }
            set { _fromTimeStamp.Value = value; }
        }

        /// <summary>
        /// По какое время выводить, миллисекунды, UTC.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long ToTimeStamp
        {
            get { return _toTimeStamp.Value; }
            set { _toTimeStamp.Value = value; }
        }

        /// <summary>
        /// Есть ли ограничение на начальное время.
        /// </summary>
        [JsonIgnore]
        public bool HasFromTimeStamp => _fromTimeStamp.Value != 0;

        /// <summary>
        /// Есть ли ограничение на конечное время.
        /// </summary>
        [JsonIgnore]
        public bool HasToTimeStamp => _toTimeStamp.Value != 0;

        [JsonIgnore]
        private readonly AtomicLong _fromTimeStamp = new AtomicLong(0);

        [JsonIgnore]
        private readonly AtomicLong _toTimeStamp = new AtomicLong(0);
    }
}
