/*
 * Tracks in-flight archive requests with an atomically updated counter and a cancellation flag.
 * Both are volatile, so reads from other threads see current values.
 */
using System.Threading;

namespace LandeRo.DataFile
{
    public class ArchiveRequestMonitor
    {
        private volatile int _activeRequests;

        public int ActiveRequests => _activeRequests;

        private volatile bool _cancelled;
        public bool Cancelled
        {
            get => _cancelled;
            set => _cancelled = value;
        }

        /// <summary>
        /// Cancellation is sticky: only the Cancelled setter can turn it off again.
        /// </summary>
        public void CancellRequests()
        {
            _cancelled = true;
        }

        
        public void IncreaseActiveRequests()
        {
            Interlocked.Increment(ref _activeRequests);
        }

        public void DecreaseActiveRequests()
        {
            // The counter has no lower bound, so a decrement without a matching increment drives
            // it below zero.
            Interlocked.Decrement(ref _activeRequests);
        }
    }
}
