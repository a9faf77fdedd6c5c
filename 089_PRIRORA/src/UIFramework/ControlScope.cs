using System;
using System.Collections.Generic;
using System.Windows.Threading;
using PRIRORA.Severity;

namespace UIFramework
{
    /// <summary>
    /// Encapsulates a central dictionary mapping of the most current state instance for a specific state type, and a corresponding 
    /// dispatcher object that is used to force application of the latest state into the central dictionary on the thread of the
    /// dispatcher.
    /// </summary>
    internal class ControlScope : IDisposable
    {
        /// <summary>
        /// Class that encapsulates the updated state object and an identifier for it.
        /// </summary>
        private class ResourceInfo
        {
            /// <summary>
            /// Ids are only compared for equality, so any integer scheme works as long as each new
            /// state of a type gets a different id from the one still pending.
            /// </summary>
            readonly int id;        // ID of the state (a simple incrementing integer locally)
            readonly object state;  // State object

            /// <summary>
            /// Constructor that takes a new State identifier integer and the new state object
            /// </summary>
            /// <param name="id">New state identifier integer</param>
            /// <param name="state">New state object.  Can be Null</param>
            public ResourceInfo(int id, object state)
            {
                this.id = id;
                this.state = state;
            }

            /// <summary>
            /// This method allows the caller to return the state id
            /// </summary>
            public int Id
            {
                get { return id; }
            }

            /// <summary>
            /// This method allows the caller to access the state object
            /// </summary>
            public object State
            {
                get { return state; }
            }
        }

        /// <summary>
        /// Delegate that handles the process of applying a new state
        /// </summary>
        /// <param name="stateType"></param>
        /// <param name="id"></param>
        /// <param name="state"></param>
        public delegate void ToolbarFactory(Type stateType, int id, object state);

        /// <summary>
        /// Trace output is turned off in design mode.
        /// </summary>
        static readonly SeverityTraceSource tracer =
                        new SeverityTraceSource("StateApplier", System.Diagnostics.SourceLevels.Information, !PRIRORA.UtilsLib.Platform.ProcessUtil.IsInDesignMode); // Debug tracing

        Dispatcher dispatcher;                          // Dispatcher on which state is applied
        bool disposed;                                  // Indicates Dispose of this instance was called

        private readonly Dictionary<Type, ResourceInfo> currentStateMap;      // Holds the latest state information
        /// <summary>
        /// Holding the delegate in a field means one instance is passed to every BeginInvoke,
        /// rather than a new delegate being built for each call.
        /// </summary>
        private Action<object, object> dispatcherCallbackProxy;              // Holds the lambda Action so it doesn't get garbage collected while we are using it. Note: we keep it in an instance variable because Dispatcher.BeginInvoke references the arguments passed with a WeakReference object
        private ToolbarFactory applTarget;							   // Delegate that is called once the state is applied

        /// <summary>
        /// Our Constructor
        /// </summary>
        /// <param name="targetAPI">The method which will apply the latest state. This can be invoked on any thread so there is no requirement that you call this on the Application/UI thread.</param>
        /// <param name="dictionarySize">The initial capacity of the state dictionary</param>
        public ControlScope(ToolbarFactory targetAPI, int dictionarySize = 2)
        {
            applTarget = targetAPI;     // notification delegate
            currentStateMap = new Dictionary<Type, ResourceInfo>(dictionarySize);  // create the dictionary
            dispatcherCallbackProxy = DispatcherCallback;        // Set the dispatcher method
            // The dispatcher is taken from the current Application when the object is built, so
            // this must run after a WPF Application exists.
            this.dispatcher = System.Windows.Application.Current.Dispatcher;       // Assign the dispatcher

        }
        
        /// <summary>
        /// Our accessor method for the Dispatcher object
        /// </summary>
        public Dispatcher Dispatcher
        {
            get { return dispatcher; }
        }

        /// <summary>
        /// Method to allow outside classes to set the dispatcher object
        /// </summary>
        /// <param name="dispatcher">A dispatcher object</param>
        public void SetDispatcher(Dispatcher dispatcher)
        {
            // The lock is not taken here. Calls already in progress may still use the previous
            // dispatcher.
            this.dispatcher = dispatcher;
        }

        /// <summary>
        /// Method to update the state and call for it to be applied
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="state">New state object</param>
        /// <param name="stateId">State identifier</param>
        /// <param name="lowPriority">Priority of the BeginInvoke</param>
        /// <param name="alwaysBeginInvoke">
        /// for debugging or special scenarios, we forcibly do a BeginInvoke even if we are on the same thread</param>
        /// <returns></returns>
        public bool UpdateCurrentState<T>(T state, int stateId,
            bool lowPriority, bool alwaysBeginInvoke = false) where T : class
        {
            // the applied state dictionary uses the type of the state object as the key

            Type key = typeof(T);
            
            // The process is the same with both the high and low property state

           lock (currentStateMap)
            {
                if (applTarget == null)
                    return true;
                // If this is not an override (usually a GUI call to a testing back door) and
                // the dispatcher is on the Application object's(state applier's) thread, then we skip the whole lazy 
                // dispatcher logic and just call the method directly with the parameters.  You cannot call BeginInvoke on 
                // the same thread as Dispatcher so we handle the lazier thread check
                if (!alwaysBeginInvoke && Dispatcher.CheckAccess())
                {
                    // we are already on app thread -- just directly call the CurrentState setter
                    currentStateMap.Remove(key);
                    applTarget(key, stateId, state);
                    // On the dispatcher thread the target is called directly after the map entry
                    // for this type is removed, so a pending queued state of the same type finds
                    // no entry and is not applied afterwards.
                    return true; // we changed the state.
                }
                
                // If a new state is being put into the dictionary,or its a new state id, do a BeginInvoke against the 
                // application object's dispatcher.  This just means the state applier class can only apply the
                // latest version of the state.  If a newer version comes in before its applied, it will just    
                // update the stateId needing to be applied but apply the latest state and have its state 
                // applier called once

                bool stateChanged = !currentStateMap.ContainsKey(key) || currentStateMap[key].Id != stateId;
               
                // sync the dictionary state to whatever we got
                currentStateMap[key] = new ResourceInfo(stateId, state);

                // A repeat of the pending id overwrites the stored state but queues nothing. The
                // callback already queued for that id applies the newest state once. For example,
                // posting ids 5, 5, 6 queues callbacks for 5 and 6. The callback for 5 finds 6
                // stored and does nothing, and the callback for 6 applies the last state.
                if (stateChanged)
                {
                    // priority lowness is a way for non-main threads to try to push updates onto the main thread without causing
                    // starvation of input or rendering threads in WPF.  Do not use it if you don't need to.
                    DispatcherPriority priority = lowPriority ? DispatcherPriority.ApplicationIdle : DispatcherPriority.Normal;
                    // Only the type and id are queued, not the state. When the callback runs it
                    // reads whatever the map holds then, so states posted in between are never
                    // applied on their own.
                    dispatcher.BeginInvoke(dispatcherCallbackProxy, priority, key, stateId);
                }
            }
            // Always true. Callers cannot learn from the return value whether anything was applied
            // or queued.
            return true; // we _may_ have changed state.  Attempting to detect this does cause a bit of overhead and would require
                         // all of this code to be wrapped together with Application.BeginInvoke which has other overhead
        }

        /// <summary>
        /// Method to determine if we can apply the state and then apply it
        /// </summary>
        /// <param name="stateType">Type of the new state object</param>
        /// <param name="stateId">State identifier</param>
        private void DispatcherCallback(object stateType, object stateId)
        {
            try
            {
                // The dispatcher passes the arguments back as object, so they are cast again here.
                // If either cast fails, the result is null and the state is not applied.
                Type typedStateType = stateType as Type;
                int? newStateId = stateId as int?;
                lock (currentStateMap)
                {
                    // retrieve the current state in 'CurrentStateMap'
                    ResourceInfo currentState;
                    // A callback can find no entry if an earlier callback already applied and
                    // removed it, or after Dispose cleared the map. In that case nothing is
                    // applied.
                    if (currentStateMap.TryGetValue(typedStateType, out currentState) &&
                        newStateId.HasValue && // will always have value as passed in from UpdateCurrentState
                        currentState != null) // will always have value from UpdateCurrentState marking it
                    {
                        // we check the id here, because if we do a subsequent BeginInvoke, we do not want the state changed to become
                        // permanently set.  This amounts to basically the id never becoming two distinct values separated in time
                        // so it may not be of use -- but it doesn't hurt, and shouldn't really slow things down(?).
                        if (newStateId.Value == currentState.Id) // conditions have changed (eg. are equal) since we called on ui thread (or equal from last pass)
                        {
                            // The entry is removed before the target runs. A later update with the
                            // same id then finds no entry and queues a fresh callback instead of
                            // being treated as already pending.
                            currentStateMap.Remove(typedStateType);
                            // This runs on the dispatcher thread while the map lock is held. A
                            // target that posts another state of any kind on that thread is
                            // applied at once inside the same lock, since the lock is reentrant on
                            // its own thread.
                            applTarget(typedStateType, currentState.Id, currentState.State);
                        }
                    }
                }
            }
            catch (Exception ex) // this can occur in dispatcher if target destroyed
            {
                tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"DispatcherCallback: Encountered exception {ex}");
                // The exception is always traced. It is rethrown only when unhandled exceptions
                // end the process, and otherwise it is swallowed so the dispatcher loop keeps
                // running.
                if (PRIRORA.UtilsLib.ProcessUtil.UnhandledExceptionsTerminateProcess)
                    throw; // not swallowed if crashes are on
            }
        }

        /// <summary>
        /// Method to allow the caller to dispose of a ControlScope object
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this); // we have nothing to finalize
        }

        /// <summary>
        /// Explicity disposing of the ControlScope
        /// </summary>
        /// <param name="disposing">Determines whether reclaim or not managed resources</param>
        private void Dispose(bool disposing)
        {
            if (disposing && !disposed)
            {
                lock (currentStateMap)
                {
                    // These are cleared under the same lock that callbacks take, so a callback
                    // that is already queued either runs first or finds an empty map afterwards.
                    dispatcherCallbackProxy = null;
                    applTarget = null;
                    currentStateMap.Clear();
                }

                disposed = true;

            }
        }
    }
}
