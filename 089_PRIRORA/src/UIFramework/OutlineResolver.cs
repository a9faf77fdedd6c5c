/*
 * Passes state objects, keyed by their generic type argument, to a resolver callback on the
 * application's UI dispatcher. Calls on that thread run the resolver at once unless forceAsync is
 * set. Calls from other threads keep only the newest state per type and queue one dispatcher call
 * to deliver it. A shared dictionary is both the pending store and the lock.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;

namespace UIFramework
{
    internal class OutlineResolver : IDisposable
    {
        public delegate void AspectResolver(Type stateType, object state);

        private static readonly Dispatcher uiDispatcher = Application.Current.Dispatcher;

        private bool disposed;

        /// <summary>
        /// Newest undelivered state per type; every access to it, the resolver and the callback
        /// happens under a lock on this instance.
        /// </summary>
        private readonly Dictionary<Type, object> pendingStates;

        private Action<object> dispatchCallback;

        private AspectResolver resolver;

        public OutlineResolver(AspectResolver callback, int capacity = 2)
        {
            resolver = callback;
            pendingStates = new Dictionary<Type, object>(capacity);
            dispatchCallback = DispatchPending;
        }

        public static Dispatcher ToggleToolbox => uiDispatcher;

        public bool PublishDirectory<TState>(TState state, bool forceAsync = false)
            where TState : class
        {
            Dictionary<Type, object> syncRoot;
            Type stateType = typeof(TState);
            bool isNew;
            lock ((syncRoot = pendingStates))
            {
                if (resolver == null)
                    return false;
                if (!forceAsync && ToggleToolbox.CheckAccess())
                {
                    // Drops any queued older state so the pending dispatcher call finds nothing
                    // and does not deliver stale data after this one.
                    pendingStates.Remove(stateType);
                    resolver(stateType, state);
                    return true;
                }
                // Only the first publish for a type queues a call: two background publishes of
                // type A before the UI runs give one call, which delivers the second state.
                isNew = !pendingStates.ContainsKey(stateType);
                pendingStates[stateType] = state;
                if (isNew)
                    uiDispatcher.BeginInvoke(dispatchCallback, DispatcherPriority.Normal, stateType);
            }
            return true;
        }

        private void DispatchPending(object stateTypeObject)
        {
            Type stateType = stateTypeObject as Type;
            object state;
            lock (pendingStates)
            {
                // No entry means a synchronous publish or Dispose already took it.
                if (!pendingStates.TryGetValue(stateType, out state))
                    return;
                pendingStates.Remove(stateType);
                resolver?.Invoke(stateType, state);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!disposing || disposed)
                return;
            lock (pendingStates)
            {
                // After this, PublishDirectory returns false.
                dispatchCallback = null;
                resolver = null;
                pendingStates.Clear();
            }
            disposed = true;
        }
    }
}
