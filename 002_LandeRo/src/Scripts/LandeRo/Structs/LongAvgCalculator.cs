/*
 * Keeps a moving average of the last capacity long values in a ring buffer. The running sum is
 * always divided by capacity, even before that many values have been added. The sum moves to
 * decimal when it overflows long and back again once it fits.
 */
using System;

namespace LandeRo.Structs
{
    public class LongAvgCalculator
    {
        private readonly int _capacity;
        private readonly long[] _items;

        private long _sum;

        private decimal _bigSum;
        private bool _useBigSum;

        private long _avg;

        private int _index;

        /// <summary>
        /// Slots start at 0 when the array is allocated, so Clear runs only for a non-zero default.
        /// </summary>
        public LongAvgCalculator(int capacity, long defaultValue = 0)
        {
            if (capacity <= 0)
            {
                throw new ArgumentException($"{nameof(capacity)} = {capacity}");
            }

            _capacity = capacity;
            _items = new long[capacity];
            
            if (defaultValue != 0)
            {
                Clear(defaultValue);
            }
        }

        public long Average => _avg;

        public void Add(long value)
        {
            var index = _index;

            var oldValue = _items[index];
            _items[index] = value;

            var capacity = _capacity;

            if (!_useBigSum)
            {
                try
                {
                    // Only the change from the replaced slot is applied. For example, with
                    // capacity 4 and all zeros, Add(8) gives a sum of 8 and an average of 2;
                    // integer division truncates toward zero.
                    _sum = checked(_sum + (value - oldValue));

                    _avg = _sum / capacity;
                }
                catch (OverflowException)
                {
                    // _sum still holds the value from before the overflow, because the checked
                    // assignment threw before storing, so the decimal sum is built from it.
                    _bigSum = _sum + ((decimal)value - oldValue);
                    _useBigSum = true;

                    _avg = (long)(_bigSum / capacity);
                }
            }
            else
            {
                _bigSum += (decimal)value - oldValue;

                // The code returns to the long path as soon as the decimal sum fits back into
                // long.
                if (long.MinValue <= _bigSum && _bigSum <= long.MaxValue)
                {
                    _sum = (long)_bigSum;
                    _useBigSum = false;

                    _avg = _sum / capacity;
                }
                else
                {
                    _avg = (long)(_bigSum / capacity);
                }
            }

            // The write position wraps to 0 after the last slot, so the next Add overwrites the
            // oldest value.
            if ((index = checked(index + 1)) == capacity)
            {
                index = 0;
            }

            _index = index;
        }

        public void Clear(long defaultValue = 0)
        {
            var capacity = _capacity;

            for (var i = 0; i < capacity; i = checked(i + 1))
            {
                _items[i] = defaultValue;
            }
            
            try
            {
                _sum = checked(defaultValue * capacity);
                _useBigSum = false;
            }
            catch (OverflowException)
            {
                _bigSum = (decimal) defaultValue * capacity;
                _useBigSum = true;
            }

            // When every slot equals defaultValue, the average is exactly defaultValue, so it is
            // set directly without dividing.
            _avg = defaultValue;

            _index = 0;
        }
    }
}
