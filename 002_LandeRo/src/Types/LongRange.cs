using System.Collections;
using System.Collections.Generic;

namespace LandeRo.Types
{
    public class LongRange : IEnumerable<LongRange.Subrange>
    {
        public readonly struct Subrange
        {
            public long From { get; }
            public long To { get; }

            public Subrange(long from, long to)
            {
                From = from;
                To = to;
            }

            public override string ToString()
            {
                return $"[{From}, {To}]";
            }
        }

        private readonly Subrange[] _subranges;

        public int Count => _subranges.Length;

        public bool IsEmpty => _subranges.Length == 0;

        public LongRange(long from, long to)
        {
            _subranges = new[] { new Subrange(from, to) };
        }

        public LongRange(Subrange[] subranges)
        {
            _subranges = subranges;
        }

        public static implicit operator LongRange(long value)
        {
            return new LongRange(value, value);
        }

        public IEnumerator<Subrange> GetEnumerator()
        {
            return ((IEnumerable<Subrange>)_subranges).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
