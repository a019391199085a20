/*
 * Checks one pair of moving averages for a crossover. The owner first wires in price sources with
 * Init. For each side, a Marker, if one is given, takes precedence over an AverageDouble.
 * AddPriceAverage feeds prices only into the AverageDouble sources. UpdateAvgDelta stores the
 * relative gap, short divided by long minus one. IsTriggered tests that stored gap against
 * triggerDistance, read as a percent, so UpdateAvgDelta must run before IsTriggered to get a fresh
 * result.
 */
using System;
using LandeRo.Types;
using LandeRo.Utils;
using LandeRo.Network;

namespace LandeRo.Algorithms
{
    public class AverageParameter : IComparable, IComparable<AverageParameter>
    {
        public bool isEnabled;
        public TimeFrame longPeriod;
        public TimeFrame shortPeriod;
        /// <summary>
        /// Signed percent threshold: a positive value fires when the short average is above the
        /// long one by more than this, a negative value fires when it is below by more, and zero
        /// always fires.
        /// </summary>
        public float triggerDistance;

        private double _avgDelta;
        private Marker _longAvgPriceMarker;
        private Marker _shortAvgPriceMarker;
        private AverageDouble _shortPeriodPriceAverage;
        private AverageDouble _longPeriodPriceAverage;

        public double AvgDelta => _avgDelta;

        /// <summary>
        /// Returns the Marker value if one was wired in, otherwise the AverageDouble value,
        /// otherwise 0 when neither source exists.
        /// </summary>
        public double LongAvgValue
        {
            get
            {
                if (_longAvgPriceMarker == null)
                {
                    if (_longPeriodPriceAverage == null) return 0;

                    return _longPeriodPriceAverage.Value;
                }
                return _longAvgPriceMarker.DoubleValue;
            }
        }

        public double ShortAvgValue
        {
            get
            {
                if (_shortAvgPriceMarker == null)
                {
                    if (_shortPeriodPriceAverage == null) return 0;

                    return _shortPeriodPriceAverage.Value;
                }

                return _shortAvgPriceMarker.DoubleValue;
            }
        }

        public AverageParameter()
        {
            this.isEnabled = true;
            this.longPeriod = TimeFrame.MIN1;
            this.shortPeriod = TimeFrame.SEC10;
            this.triggerDistance = -3f;
        }

        /// <summary>
        /// Clears only the stored gap, so with a nonzero threshold IsTriggered reports false until
        /// the next UpdateAvgDelta; the price sources stay attached.
        /// </summary>
        public void Reset()
        {
            _avgDelta = 0;
        }

        /// <summary>
        /// A source that is absent counts as ready, so with no sources at all this returns true; an
        /// attached AverageDouble must be both initialized and warmed up.
        /// </summary>
        public bool IsInitialized()
        {
            // NOTE: учитываем, что средняя может не быть инициализирована вообще! Т.е. _XXXXXPriceMarker может быть null
            if ((_longAvgPriceMarker != null && !_longAvgPriceMarker.IsInitialized) ||
                (_longPeriodPriceAverage != null && (!_longPeriodPriceAverage.IsInitialized || !_longPeriodPriceAverage.IsWarmupReady)) ||
                (_shortAvgPriceMarker != null && !_shortAvgPriceMarker.IsInitialized) ||
                (_shortPeriodPriceAverage != null && (!_shortPeriodPriceAverage.IsInitialized || !_shortPeriodPriceAverage.IsWarmupReady))
                )
                return false;

            return true;
        }

        /// <summary>
        /// Replaces all four sources at once, so any argument left out clears the previously
        /// attached source to null.
        /// </summary>
        public void Init(Marker longAvgPriceMarker = null, AverageDouble longPeriodPriceAverage = null, Marker shortAvgPriceMarker = null, AverageDouble shortPeriodPriceAverage = null)
        {
            this._longAvgPriceMarker = longAvgPriceMarker;
            this._shortAvgPriceMarker = shortAvgPriceMarker;

            this._shortPeriodPriceAverage = shortPeriodPriceAverage; // NOTE: если параметры были созданы, то тут будет ссылка, если нет - то null
            this._longPeriodPriceAverage = longPeriodPriceAverage;
        }

        public void UpdateAvgDelta(out double shortAvg, out double longAvg, out double avgDelta)
        {
            shortAvg = ShortAvgValue;
            longAvg = LongAvgValue;

            // Example: short 96 and long 100 give 0.96 - 1 = -0.04, a 4% drop below the long
            // average.
            _avgDelta = (shortAvg / longAvg) - 1;

            avgDelta = _avgDelta;
        }

        public void AddPriceAverage(double price)
        {
            _shortPeriodPriceAverage?.AddValue(price);
            _longPeriodPriceAverage?.AddValue(price);
        }

        public bool IsTriggered(out double shortAvg, out double longAvg, out double avgDelta)
        {
            shortAvg = ShortAvgValue;
            longAvg = LongAvgValue;
            avgDelta = _avgDelta;

            // A triggerDistance of -3 becomes -0.03, so a stored gap of -0.04 fires and a gap of
            // -0.02 does not; positive thresholds mirror this above the long average.
            if ((triggerDistance > 0 && _avgDelta > triggerDistance * 0.01f) ||
                (triggerDistance < 0 && _avgDelta < triggerDistance * 0.01f) ||
                triggerDistance == 0)
                return true;

            return false;
        }
        /// <summary>
        /// Periods come out as the integer values of their TimeFrame members.
        /// </summary>
        public void GetProfilingData(out int longPeriod, out double longAvgValue, out int shortPeriod, out double shortAvgValue, out float triggerDistance, out double avgValue)
        {
            longPeriod = (int)this.longPeriod;
            longAvgValue = LongAvgValue;
            shortPeriod = (int)this.shortPeriod;
            shortAvgValue = ShortAvgValue;
            triggerDistance = this.triggerDistance;
            avgValue = _avgDelta;
        }

        /// <summary>
        /// For null or anything that is not an AverageParameter this returns -1, placing this
        /// instance first.
        /// </summary>
        public int CompareTo(object obj)
        {
            var value = obj as AverageParameter;
            if (value == null)
                return -1;

            return CompareTo(value);
        }
        /// <summary>
        /// Orders by settings only: enabled flag (false first), long period, short period, then
        /// threshold. Attached sources and the stored gap are ignored, so instances with equal
        /// settings compare as 0 whatever their live state.
        /// </summary>
        public int CompareTo(AverageParameter other)
        {
            var v = this.isEnabled.CompareTo(other.isEnabled); if (v != 0) return v;
            v = this.longPeriod.CompareTo(other.longPeriod); if (v != 0) return v;
            v = this.shortPeriod.CompareTo(other.shortPeriod); if (v != 0) return v;
            return this.triggerDistance.CompareTo(other.triggerDistance);
        }
    }
}
