using System;
using System.Collections.Concurrent;
using System.Threading;

namespace LandeRo.Utils
{
    public static class Executor
    {
        // The longest due time a System.Threading.Timer accepts; longer delays are waited out in steps.
        private static readonly TimeSpan MaxTimerDelay = TimeSpan.FromMilliseconds(uint.MaxValue - 1);

        // Keeps pending timers reachable until they run or are cancelled.
        private static readonly ConcurrentDictionary<ScheduledAction, byte> _pending = new();

        public static IScheduledAction ScheduleAfter(Action action, TimeSpan delay, string name)
        {
            var scheduledAction = new ScheduledAction(action, name);
            _pending.TryAdd(scheduledAction, 0);
            scheduledAction.Start(delay > TimeSpan.Zero ? delay : TimeSpan.Zero);
            return scheduledAction;
        }

        private sealed class ScheduledAction : IScheduledAction
        {
            private readonly Action _action;
            private readonly string _name;
            private readonly Timer _timer;
            private readonly object _lock = new();

            private TimeSpan _remaining;
            private bool _isFinished;

            public ScheduledAction(Action action, string name)
            {
                _action = action;
                _name = name;
                _timer = new Timer(OnTimer);
            }

            public void Start(TimeSpan delay)
            {
                lock (_lock)
                {
                    if (!_isFinished) Arm(delay);
                }
            }

            public void Cancel()
            {
                lock (_lock)
                {
                    if (_isFinished) return;
                    Finish();
                }
            }

            private void Arm(TimeSpan delay)
            {
                var step = delay > MaxTimerDelay ? MaxTimerDelay : delay;
                _remaining = delay - step;
                _timer.Change(step, Timeout.InfiniteTimeSpan);
            }

            private void Finish()
            {
                _isFinished = true;
                _timer.Dispose();
                _pending.TryRemove(this, out _);
            }

            private void OnTimer(object state)
            {
                lock (_lock)
                {
                    if (_isFinished) return;

                    if (_remaining > TimeSpan.Zero)
                    {
                        Arm(_remaining);
                        return;
                    }

                    Finish();
                }

                try
                {
                    _action?.Invoke();
                }
                catch (Exception e)
                {
                    MTLogger.Error(e, $"Scheduled action '{_name}' failed with exception", _name);
                }
            }
        }
    }
}
