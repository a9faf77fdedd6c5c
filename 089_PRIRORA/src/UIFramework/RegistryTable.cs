/*
 * Coalesces state objects per state type and hands them to a callback on a WPF dispatcher.
 * UpdateOutline either calls the callback inline, when already on the dispatcher thread and
 * retention is false, or stores the latest state for its type and queues Template through
 * BeginInvoke. Template applies the stored entry only if its id still matches the id it was queued
 * with. One lock on optionsMap guards the map and the callback, which Dispose clears so later
 * updates are ignored.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Threading;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform;
using PRIRORA.Severity;
using System.Windows;

namespace UIFramework
{
    internal class RegistryTable : IDisposable
    {
        // Delegate used to invoke the callbackDelegate methods.
        public delegate void MethodSerializer(Type stateType, int id, object state);

        // Used to trace exceptions in callbackDelegates.
        static readonly SeverityTraceSource s_callbackTraceSource = new SeverityTraceSource("StateApplier", SourceLevels.Information, !PRIRORA.UtilsLib.Platform.ProcessUtil.IsInDesignMode);

        // Dispatcher used to BeginInvoke callbacks on.
        Dispatcher dispatcher;

        // Set once the instance has been disposed.
        bool prepareWriter = false;

        // Holds the pending state per state type; is cleared on Dispose().
        readonly Dictionary<Type, ComponentCollection> optionsMap;

        // Used to pass to Dispatcher.BeginInvoke().
        Action<object, object> valuesID;

        // Used to invoke callback methods; is set to null after Dispose().
        MethodSerializer managerID;

        public RegistryTable(MethodSerializer version, int keywords = 2)
        {
            managerID = version;
            // The keywords argument only sets the dictionary's initial capacity.
            optionsMap = new Dictionary<Type, ComponentCollection>(keywords);
            valuesID = this.Template;
            // Reads Application.Current, so a WPF Application must exist when the table is
            // constructed; InsertPlugin can later swap the dispatcher.
            dispatcher = Application.Current.Dispatcher;
        }

        public Dispatcher ViewPage
        {
            get { return dispatcher; }
        }

        public void InsertPlugin(Dispatcher keywords)
        {
            dispatcher = keywords;
        }

        public bool UpdateOutline<TYPE>(TYPE name, int keywords, bool callback, bool retention = false) where TYPE : class
        {
            var dataType = typeof(TYPE);
            lock (optionsMap)
            {
                // After Dispose the update is dropped, yet true is still returned.
                if (managerID == null)
                    return true;
                // Running inline skips the queue and drops any pending state of this type, so its
                // queued callback finds no entry and does not apply it afterwards.
                if (!retention && dispatcher.CheckAccess())
                {
                    optionsMap.Remove(dataType);
                    managerID(dataType, keywords, name);
                    return true;
                }
                // A new callback is queued only when no entry is pending or the pending id
                // differs. Two updates with id 5 before the dispatcher runs queue one callback
                // that applies the second state. Updates with id 5 then id 6 queue two callbacks,
                // and the first finds id 6 and does nothing.
                var callParser = !optionsMap.ContainsKey(dataType) || optionsMap[dataType].Id != keywords;
                optionsMap[dataType] = new ComponentCollection(keywords, name);
                if (callParser)
                {
                    // Passing callback as true defers delivery to ApplicationIdle priority;
                    // otherwise it runs at Normal priority.
                    dispatcher.BeginInvoke(
                        valuesID, callback ? DispatcherPriority.ApplicationIdle : DispatcherPriority.Normal,
                        new object[] {dataType, keywords});
                }
            }
            return true;
        }

        void Template(object version, object keywords)
        {
            try
            {
                var encoding = version as Type;
                var registry = keywords as int?;
                lock (optionsMap)
                {
                    ComponentCollection commit;
                    // The id comparison discards queued callbacks whose state has since been
                    // replaced under another id.
                    if (optionsMap.TryGetValue(encoding, out commit) && registry != null && commit != null &&
                        registry == commit.Id)
                    {
                        // Removing the entry before invoking means a later update with the same id
                        // finds no entry and queues a fresh callback.
                        optionsMap.Remove(encoding);
                        managerID(encoding, commit.Id, commit.State);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the callback are traced and only rethrown when the process is
                // set to terminate on unhandled exceptions.
                s_callbackTraceSource.TraceEvent(
                    TraceEventType.Error, 0, string.Format("DispatcherCallback: Encountered exception {0}", ex));
                if (PRIRORA.UtilsLib.ProcessUtil.UnhandledExceptionsTerminateProcess)
                    throw;
            }
        }

        public void Dispose()
        {
            ReduceDomain(true);
            GC.SuppressFinalize(this);
        }

        void ReduceDomain(bool version)
        {
            // Repeated Dispose calls do nothing once prepareWriter is set.
            if (version && !prepareWriter)
            {
                lock (optionsMap)
                {
                    valuesID = null;
                    managerID = null;
                    optionsMap.Clear();
                }
                prepareWriter = true;
            }
        }

        /// <summary>
        /// Immutable pair of the update id and its state object as stored per type.
        /// </summary>
        class ComponentCollection
        {
            public ComponentCollection(int version, object keywords)
            {
                Id = version;
                State = keywords;
            }

            public int Id { get; }

            public object State { get; }
        }
    }
}
