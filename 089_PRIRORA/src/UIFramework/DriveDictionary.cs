using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Threading;
using PRIRORA.UtilsLib.Platform;

namespace UIFramework
{
    /// <summary>
    /// Serves to store values of Driven Properties by concerned type and allow queued updates once a value changes.
    /// </summary>
    internal class DriveDictionary: IDisposable
    {
        /// <summary>
        /// Type signature of drives action to be passed to this class to be able to system-wide perform driving
        /// </summary>
        public delegate void DriveAction(Type stateType, int id, object state);

        #region static members
        private static readonly PRIRORA.Severity.SeverityTraceSource m_traceSource = new PRIRORA.Severity.SeverityTraceSource("StateApplier", SourceLevels.Information, !ProcessUtil.IsInDesignMode);
        #endregion

        #region members

        /// <summary>
        /// The dispatcher that is used to asynchronously allow last driven value to propagate to bound properties
        /// </summary>
        private System.Windows.Threading.Dispatcher m_blockDispatcher;

        /// <summary>
        /// Tells us whether Dispose method was called already at least once
        /// </summary>
        private bool m_blockDisposed = false;

        /// <summary>
        /// Internal dictionary. Key is type of new value.
        /// </summary>
        private readonly Dictionary<Type, IdStatePair> m_pendingStates;

        /// <summary>
        /// Method that will be System-wide and will allow to perform drives.
        /// </summary>
        private Action<object, object> action;

        /// <summary>
        /// The action that will drive states in application.
        /// </summary>
        private DriveAction m_executableAction;
        #endregion

        #region .ctor
        /// <summary>
        /// Captures the dispatcher of the current application, so Application.Current must exist
        /// when this is constructed; SetDispatcher can replace it later.
        /// </summary>
        public DriveDictionary(DriveAction action, int capacity = 2)
        {
            this.m_executableAction = action;
            m_pendingStates = new Dictionary<Type, IdStatePair>(capacity);
            this.action = new Action<object, object>(DispatcherCallback);
            m_blockDispatcher = Application.Current.Dispatcher; // We want to access in the same thread we created this class in, as we drive actions at clipped moments - when associated values are being updated
        }
        #endregion

        #region private methods

        /// <summary>
        /// Runs on the dispatcher thread with the type and id captured when the drive was queued.
        /// It drives only if the entry for that type still carries the same id, so a callback
        /// queued for an id that was later replaced, or already driven, does nothing.
        /// </summary>
        private void DispatcherCallback(object type, object id)
        {
            try
            {
                Type typeAsType = type as Type;
                int? idAsNullableInt = id as int?;

                // Same lock as Register, so a new state cannot be stored between the id check and
                // the removal.
                lock (m_pendingStates)
                {
                    IdStatePair pendingState;
                    // as-casts turn wrong argument types into null; a null type makes TryGetValue
                    // throw, and that lands in the catch below.
                    if (m_pendingStates.TryGetValue(typeAsType, out pendingState) && idAsNullableInt != null && pendingState != null && idAsNullableInt.Value == pendingState.Id)   // pendingState could be overwritten, in this case we should drive only the last one:)
                    {
                        // invalidate our validity checker
                        m_pendingStates.Remove(typeAsType);
                        // drive it
                        m_executableAction(typeAsType, pendingState.Id, pendingState.State);
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is always traced; it is rethrown only when the process is set to
                // terminate on unhandled exceptions, otherwise the dispatcher keeps running.
                m_traceSource.TraceEvent(TraceEventType.Error, 0, $"DispatcherCallback: Encountered exception {ex}");
                if (PRIRORA.UtilsLib.ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
        }

        #endregion

        #region public APIs
        /// <summary>
        /// The dispatcher that is used to asynchronously allow last driven value to propagate to bound properties
        /// </summary>
        public System.Windows.Threading.Dispatcher DriveDispatcher { get { return m_blockDispatcher; } }

        /// <summary>
        /// Serves to re-assign the dispatcher that is used to asynchronously allow last driven value to propagate to bound properties
        /// </summary>
        /// <param name="dispatcher"></param>
        public void SetDispatcher(System.Windows.Threading.Dispatcher dispatcher)
        {
            m_blockDispatcher = dispatcher;
        }

        /// <summary>
        /// APIs used by a driven properties to signal new Value
        /// </summary>
        /// <typeparam name="T">Type of new value</typeparam>
        /// <param name="id">System-wide ID of a new value</param>
        /// <param name="state">The value we are going to Drive</param>
        /// <param name="idlePriority">"true" to schedule a deferred drive with application-idle priority instead of normal priority</param>
        /// <param name="forceDeferred">"true" to always defer the drive through the dispatcher, even when called on the dispatcher's thread</param>
        /// <returns></returns>
        public bool Register<T>(T state, int id, bool idlePriority, bool forceDeferred = false) where T : class
        {
            // Pending states are keyed by the static type argument, so two states of the same T
            // share one slot and the later one replaces the earlier one.
            Type type = typeof(T);

            lock (m_pendingStates)
            {
                if (m_executableAction == null)
                    return false;

                // Perform synchronous drive if required
                if (forceDeferred == false && m_blockDispatcher.CheckAccess())
                {
                    m_pendingStates.Remove(type);
                    m_executableAction(type, id, state);
                    return true;
                }

                // "push" our data using pairs lvalType-state, lvalType-id
                bool dispatchInvoked = !m_pendingStates.ContainsKey(type) || m_pendingStates[type].Id != id;
                m_pendingStates[type] = new IdStatePair(id, state);

                // Trigger delayed drive if it was not triggered already
                if (dispatchInvoked)
                {
                    // If registration does not perform synchronously, we will trigger it asynchronously, and this will allow us to "clamp" changes happening one after another before the state is applied
                    m_blockDispatcher.BeginInvoke(action, idlePriority ? DispatcherPriority.ApplicationIdle : DispatcherPriority.Normal, type, id);
                }
            }

            return true;
        }

        #region Disposable
        /// <summary>
        /// Runs its body once. It clears pending states under the lock so callbacks already queued
        /// find no entry and do nothing.
        /// </summary>
        private void SetDispose(bool disposing)
        {
            if (disposing && !m_blockDisposed)
            {
                lock (m_pendingStates)
                {
                    // Release our reference to a driving methid
                    action = null;
                    m_executableAction = null;

                    // Invalidate all our valid values
                    m_pendingStates.Clear();
                }

                // Disposed already once
                m_blockDisposed = true;
            }
        }
        public void Dispose()
        {
            SetDispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        /// <summary>
        /// Our promanent class, pair value-id
        /// </summary>
        private class IdStatePair
        {
            /// <summary>
            /// Immutable, so a pair read under the lock cannot change after it is released.
            /// </summary>
            private readonly int id;
            private readonly object state;

            public IdStatePair(int id, object state)
            {
                this.id = id;
                this.state = state;
            }

            public int Id { get { return id; } }

            public object State { get { return state; } }
        }
        #endregion
    }
}
