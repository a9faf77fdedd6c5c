/*
 * Coalesces state values by type and passes them to a callback on a WPF dispatcher thread.
 * UnregisterPane applies a value at once when called on the dispatcher thread. Otherwise it stores
 * the latest value and id for that type and posts CloneProject, which applies the pending entry
 * only if its id still matches. A lock on recentState guards pending entries between callers and
 * the dispatcher.
 */
using PRIRORA.Severity;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;

namespace UIFramework
{
    internal class MethodResolver : IDisposable
    {
        private static readonly SeverityTraceSource TraceSource =
            new SeverityTraceSource( "StateApplier", System.Diagnostics.SourceLevels.Information, !PRIRORA.UtilsLib.Platform.ProcessUtil.IsInDesignMode );

        public delegate void VectorSettings( Type stateType, int id, object state );

        /// <summary>
        /// capacity is only the initial size of the pending-entry dictionary. The dispatcher starts
        /// as the application's and can be replaced through ResolveRegistry.
        /// </summary>
        public MethodResolver(VectorSettings onStateApplied, int capacity = 2)
        {
            this.applyState = onStateApplied;
            this.recentState = new Dictionary<Type, StoreDesigner>( capacity );

            this.DispatcherCallback = CloneProject;

            this.backingField = Application.Current.Dispatcher;
        }

        public Dispatcher ResolveGroup {
            get { return this.backingField; }
        }

        public void ResolveRegistry(Dispatcher newValue)
        {
            backingField = newValue;
        }


        public bool UnregisterPane<TArg>(TArg value, int id, bool postponeApplication, bool noApplyOnProps = false)
            where TArg : class
        {
            bool type = false;

            Type argType = typeof(TArg);

            lock ( this.recentState )
            {
                if ( this.applyState == null )
                    return false;

                // Applying directly drops any pending entry for the type, so a queued callback
                // cannot later apply an older value.
                if ( !noApplyOnProps && this.ResolveGroup.CheckAccess() )
                {
                    this.recentState.Remove( argType );
                    this.applyState( argType, id, value );
                    return true;
                }

                // A post is needed only when nothing is pending or the id changed. For example,
                // two background calls with id 5 post once and the callback applies the second
                // value. Calls with id 5 then id 6 post twice, and the first callback, seeing id
                // 6, does nothing.
                type = !this.recentState.ContainsKey(argType) || (this.recentState[argType].Id != id);

                this.recentState[argType] = new StoreDesigner(id, value);

                if ( type )
                {
#pragma warning disable CA2012
                    // ApplicationIdle defers the apply until the dispatcher has no higher-priority
                    // work.
                    this.backingField.BeginInvoke( this.DispatcherCallback, postponeApplication ? DispatcherPriority.ApplicationIdle : DispatcherPriority.Normal, argType, id );
#pragma warning restore CA2012
                }
            }
            return true;
        }


        private void CloneProject(object obj, object uid)
        {
            try
            {
                Type type = obj as Type;
                int? id = uid as int?;

                lock ( this.recentState )
                {
                    // The id check makes a stale callback a no-op, leaving the newer entry for its
                    // own callback.
                    if ( this.recentState.TryGetValue( type, out var state ) && id.HasValue && state != null && id.Value == state.Id)
                    {
                        this.recentState.Remove( type );
                        this.applyState( type, state.Id, state.State );
                    }
                }
            }
            catch ( Exception ex )
            {
                ((System.Diagnostics.TraceSource)TraceSource).TraceEvent( System.Diagnostics.TraceEventType.Error, 0, $"DispatcherCallback: Encountered exception {ex}" );

                // Errors are always traced, and they propagate only when unhandled exceptions are
                // set to terminate the process.
                if ( PRIRORA.UtilsLib.ProcessUtil.UnhandledExceptionsTerminateProcess )
                    throw;
            }
        }
        public void Dispose()
        {
            Dispose( true );
            GC.SuppressFinalize( this );
        }
        private void Dispose(bool disposing)
        {
            if ( disposing && !wasDisposed )
            {
                lock ( this.recentState )
                {
                    // Afterwards UnregisterPane returns false, and an already queued callback
                    // finds no pending entry.
                    this.DispatcherCallback = null;
                    this.applyState = null;
                    this.recentState.Clear();
                }
                wasDisposed = true;
            }
        }
        /// <summary>
        /// Immutable pair of the id and value waiting to be applied for one type.
        /// </summary>
        private class StoreDesigner
        {
            private readonly int id;
            private readonly object state;

            public StoreDesigner(int id, object state)
            {
                this.id = id;
                this.state = state;
            }

            public int Id {
                get { return this.id; }
            }
            public object State {
                get { return this.state; }
            }
        }


        private Action<object, object> DispatcherCallback;

        private readonly Dictionary<Type, StoreDesigner> recentState;

        private VectorSettings applyState;

        private bool wasDisposed;

        private Dispatcher backingField;
    }
}
