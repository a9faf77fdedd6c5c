/*
 * Delivers the latest state object for each state type to a callback on a WPF dispatcher thread.
 * QueueState applies a state at once when already on that thread, unless queuing is forced.
 * Otherwise it stores the newest entry per type and posts DispatcherCallback, which applies the
 * entry only if its id still matches the one posted. Queuing, dispatch and Dispose all lock the
 * same dictionary.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace UIFramework
{   internal class StateApplier : IDisposable
    {   public delegate void ApplyStateCallback ( Type stateType, int id, object state );

        public StateApplier(ApplyStateCallback callback, int capacity = 2)
        {   _callback = callback;
            _pendingStates = new Dictionary<Type, StateEntry> ( capacity );
            _dispatcherCallback = DispatcherCallback;
            // Requires a running Application at construction; SetDispatcher can later redirect
            // posts elsewhere.
            _dispatcher = Application.Current.Dispatcher;
        }

        private static readonly SeverityTraceSource srcTrace = new SeverityTraceSource ( "StateApplier" );

        private void DispatcherCallback(object stateType, object stateId)
        {   try
            {   Type type = stateType as Type;
                int? id = stateId as int?;

                lock(_pendingStates)
                {   StateEntry dictEntry;

                    // A post made for an older id finds a newer entry and does nothing. For
                    // example, if ids 1 and 2 are queued before dispatch, the first post sees 2 !=
                    // 1 and skips, and the second post applies id 2.
                    if (_pendingStates.TryGetValue(type, out dictEntry) && 
                        id != null &&                                      // Entry still there, and it's the most current   
                        dictEntry != null && id.Value == dictEntry.Id)     // entry for this type
                    {   _pendingStates.Remove ( type );
                        // Runs inside the lock, so a QueueState call made by the callback on this
                        // thread applies directly without waiting.
                        _callback ( type, dictEntry.Id, dictEntry.State );
                    }
                }
            }
            catch (Exception ex)
            {   srcTrace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"DispatcherCallback: Encountered exception {ex}");
                // Exceptions are only logged unless the process is set to terminate on unhandled
                // exceptions.
                if (ProcessUtil.UnhandledExceptionsTerminateProcess) throw;
            }
        }

        public void SetDispatcher(Dispatcher target)
        {   _dispatcher = target;
        }

        private class StateEntry
        {   public StateEntry(int id, object state)
            {   _id = id;
                _state = state;
            }

            public int Id => _id;
            public object State => _state;

            private readonly int _id;
            private readonly object _state;
        }

        public Dispatcher Dispatcher => _dispatcher;

        public bool QueueState<TState> ( TState state, int id, bool low, bool forceQueue = false ) where TState : class
        {   Type key = typeof ( TState );

            lock(_pendingStates)
            {   if (_callback == null) return false;

                if (!forceQueue && Dispatcher.CheckAccess())
                {   _pendingStates.Remove ( key );
                    _callback.Invoke ( key, id, state );
                    return true;
                }

                // A pending entry with the same id already has a post in flight, so only its state
                // is replaced. Queuing id 5 twice gives one post, which applies the second state.
                bool needsDispatch = !(_pendingStates.ContainsKey(key) && _pendingStates[key].Id == id);

                _pendingStates[key] = new StateEntry(id, state);

                if (needsDispatch)
                        _dispatcher.BeginInvoke ( _dispatcherCallback, low ? DispatcherPriority.ApplicationIdle : DispatcherPriority.Normal,
                                                            key, id );
            }

            return true;
        }

        public void Dispose()
        {   Dispose ( true );

            GC.SuppressFinalize ( this );
        }

        private void Dispose(bool disposing)
        {   if (disposing && !_disposed)
            {   lock(_pendingStates)
                {   _dispatcherCallback = null;
                    _callback = null;
                    _pendingStates.Clear();
                }

                _disposed = true;
            }
        }

        private Dispatcher _dispatcher;
        private bool _disposed;
        private readonly Dictionary < Type, StateEntry > _pendingStates;
        private Action < object, object > _dispatcherCallback;
        private ApplyStateCallback _callback;
    }
}
