using System;

namespace LandeRo.Utils
{
    // Average of the last `capacity` values; warmed up once that many values were added.
    public class AverageDouble
    {
        private readonly double[] _values;

        private double _sum;
        private int _count;
        private int _index;

        public AverageDouble(int capacity)
        {
            if (capacity <= 0)
            {
                throw new ArgumentException($"{nameof(capacity)} = {capacity}");
            }

            _values = new double[capacity];
        }

        public bool IsInitialized => _count > 0;

        public bool IsWarmupReady => _count == _values.Length;

        public double Value => _count > 0 ? _sum / _count : 0;

        public void AddValue(double value)
        {
            if (_count == _values.Length)
            {
                _sum -= _values[_index];
            }
            else
            {
                _count++;
            }

            _values[_index] = value;
            _sum += value;

            _index = (_index + 1) % _values.Length;
        }
    }
}
