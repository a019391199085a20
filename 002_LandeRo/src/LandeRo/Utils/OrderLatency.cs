using System.Collections.Generic;

namespace LandeRo.Utils
{
    // Average order request time (ms) over the requests sent in the last LATENCY_WINDOW_MS.
    public class OrderLatency
    {
        private const long LATENCY_WINDOW_MS = 60 * 1000;

        private readonly Queue<(long RequestTime, long ElapsedMs)> _samples = new();
        private readonly object _lock = new();
        private long _sum;

        public double Latency
        {
            get
            {
                lock (_lock)
                {
                    return _samples.Count > 0 ? (double)_sum / _samples.Count : 0;
                }
            }
        }

        public void AddValue(long elapsedMs, long requestTime)
        {
            lock (_lock)
            {
                _samples.Enqueue((requestTime, elapsedMs));
                _sum += elapsedMs;

                while (_samples.Peek().RequestTime < requestTime - LATENCY_WINDOW_MS)
                {
                    _sum -= _samples.Dequeue().ElapsedMs;
                }
            }
        }
    }
}
