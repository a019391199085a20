/*
 * Signals or clears an event wait handle, returning the handle's own result, or false when the
 * handle has already been disposed.
 */
using System;
using System.Threading;

namespace LandeRo.Utils {
    public static class EventExtensions {

        public static bool SetSafe(this EventWaitHandle handle) {
            try {
                return handle.Set();
            } catch (ObjectDisposedException) { }
            return false;
        }

        public static bool ResetSafe(this EventWaitHandle handle) {
            try {
                return handle.Reset();
            } catch (ObjectDisposedException) { }
            return false;
        }
    }
}
