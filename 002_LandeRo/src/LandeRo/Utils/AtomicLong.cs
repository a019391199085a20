using System.Threading;

namespace LandeRo.Utils
{
    public class AtomicLong
    {
        private long _value;

        public AtomicLong(long value)
        {
            _value = value;
        }

        public long Value
        {
            get => Interlocked.Read(ref _value);
            set => Interlocked.Exchange(ref _value, value);
        }
    }
}
