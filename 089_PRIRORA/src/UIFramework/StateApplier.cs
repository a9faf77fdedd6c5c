using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Threading;
using PRIRORA.UtilsLib.Platform;

using PRIRORA.Severity;

namespace UIFramework
{
    /// <summary>
    /// Collects pending states per state type and hands only the latest one of each type to the callback on the dispatcher.
    /// </summary>
    class StateApplier : IDisposable
    {
        /// <summary>
        /// stateReady is called whenever a pending state is ready to be applied
        /// </summary>
        public delegate void StateReadyCallback( Type stateType, int id, object state );  //called when a state is ready to be applied

        private class PendingState
        {
            private readonly int id;
            private readonly object state;

            public PendingState( int id, object state )
            {
                this.id = id;
                this.state = state;
            }

            public int Id => id;
            public object State => state;
        }

        Dispatcher dispatcher;                         //dispatcher we'll use to apply the pending states
        bool disposed;                                 //has .Dispose() been called on this class yet?
        readonly Dictionary<Type, PendingState> pendingStates = null;    //contains the latest pending state of each state type
        Action<object, object> dispatcherCallback;                //pre-allocated callback/delegate for our dispatcher
        StateReadyCallback stateReady;                              //callback to the parent class when their state is ready

        /// <summary>
        /// Takes a callback into the parent class that will be called into whenever a state is ready to be applied.
        /// </summary>
        public StateApplier( StateReadyCallback stateReady, int capacity = 2)
        {
            this.stateReady = stateReady;
            this.pendingStates = new Dictionary<Type, PendingState>( capacity );
            this.dispatcherCallback = DispatcherCallback;
            this.dispatcher = Application.Current.Dispatcher;
        }

        #region POINTERS
        static readonly SeverityTraceSource trace = new SeverityTraceSource("StateApplier", SourceLevels.Information, !ProcessUtil.IsInDesignMode);
        #endregion

        #region PROPERTIES

        public Dispatcher TargetDispatcher
        {
            get { return dispatcher; }
        }

        
        /// <summary>
        /// Later ApplyState calls use this dispatcher for both the thread check and the queueing;
        /// calls queued earlier stay on the old one.
        /// </summary>
        public void SetDispatcher(Dispatcher dispatcher)
        {
            this.dispatcher = dispatcher;
        }
        #endregion

        #region INTERFACE

        public bool ApplyState<T>(T state, int id, bool lowPriority, bool forceAsync = false) where T : class
        {
            Type stateType = typeof(T);
            lock ( this.pendingStates )
            {
                if ( this.disposed )
                    return false;

                // Runs synchronously when already on the target dispatcher thread, unless
                // forceAsync asks for a queued delivery. This path drops any pending state of
                // the same type, so a queued older state cannot arrive later.
                if ( !forceAsync && TargetDispatcher.CheckAccess() )
                {
                    this.pendingStates.Remove( stateType );
                    stateReady(stateType, id, state);
                    return true;
                }

                // A dispatcher call is queued only when no state of this type is pending or the
                // pending one has a different id. Repeated updates for the same id just replace
                // the stored state, so the one queued call delivers the newest state.
                bool needsInvoke = !this.pendingStates.ContainsKey( stateType ) || this.pendingStates[stateType].Id != id;       //if we're already waiting on a state, and its for the same id... don't invoke again
                // Always overwrites, so at most one state per type is held and earlier unapplied
                // states are dropped.
                this.pendingStates[stateType] = new PendingState( id, state );            //ok, nobody has requested anything but we are waiting on something different, or nobody has requested anything yet

                if ( needsInvoke ) //invoke is necessary
                {
                    // The queued call carries only the type and id, not the state. The state is
                    // read from the table when the call runs, so it gets whatever was stored last.
                    this.dispatcher.BeginInvoke(this.dispatcherCallback, lowPriority ? DispatcherPriority.ApplicationIdle : DispatcherPriority.Normal, stateType, id );
                }
            }
            return true;
        }

        #endregion

        #region HELPER METHODS
        void DispatcherCallback(object stateTypeArg, object idArg)
        {
            try
            {
                Type stateType = stateTypeArg as Type;
                int? id = idArg as int?;
                lock ( pendingStates )
                {
                    // Delivers only if the stored entry still has the id this call was queued
                    // with. When a newer id replaced it, a separate call was queued for that id,
                    // so this older call does nothing.
                    if ( pendingStates.TryGetValue( stateType, out PendingState pending ) && id.HasValue && pending != null && id.Value == pending.Id )
                    {
                        // Removed before the callback so an update from inside the callback queues
                        // a fresh dispatcher call instead of being treated as already pending.
                        pendingStates.Remove( stateType );
                        stateReady(stateType, pending.Id, pending.State);
                    }
                }
            }
            catch ( Exception ex )
            {
                trace.TraceEvent( TraceEventType.Error, 0, string.Format( "DispatcherCallback: Encountered exception {0}", ex ) );
                // Errors are logged first, then rethrown only when the process is set to terminate
                // on unhandled exceptions; otherwise they are swallowed.
                if ( PRIRORA.UtilsLib.ProcessUtil.UnhandledExceptionsTerminateProcess )
                    throw;
            }
        }
        #endregion //HELPER METHODS

        #region IDisposable Members


        /// <summary>
        /// The StateApplier implements the IDisposable pattern, use this as the disposal entry point.
        /// </summary>
        public void Dispose( )
        {
            Dispose( true );
            GC.SuppressFinalize( this );
        }

        /// <summary>
        /// Releases the callbacks and the pending states.
        /// </summary>
        /// <remarks>
        /// The cleanup only runs once (it handles not running twice in the case of incorrect dispose usage.)
        /// </remarks>
        void Dispose( bool disposing )
        {
            if ( disposing && !this.disposed ) //take care of our cleanup first ourselves
            {
                // Cleared under the same lock as ApplyState and DispatcherCallback so no delivery
                // runs halfway through teardown.
                lock ( this.pendingStates )
                {
                    this.dispatcherCallback = null;
                    this.stateReady = null;
                    this.pendingStates.Clear();
                    this.disposed = true;
                }
            }
        }

        #endregion
    }
}
