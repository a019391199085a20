using System.Threading;

namespace LandeRo.Utils
{
    public class AtomicBool
    {
        private int _value;

        public AtomicBool(bool value)
        {
            _value = value ? 1 : 0;
        }

        public bool Value
        {
            get => Volatile.Read(ref _value) != 0;
            set => Volatile.Write(ref _value, value ? 1 : 0);
        }

        // Returns true only for the caller that actually switched the value.
        public bool TryChangeTo(bool value)
        {
            var newValue = value ? 1 : 0;
            var oldValue = 1 - newValue;
            return Interlocked.CompareExchange(ref _value, newValue, oldValue) == oldValue;
        }

        public static implicit operator bool(AtomicBool atomicBool) => atomicBool.Value;
    }
}
