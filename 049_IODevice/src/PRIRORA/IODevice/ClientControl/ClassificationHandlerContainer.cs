/*
 * Routes per-index device classification changes to registered handlers. Handlers register while
 * they are constructed, filling a map from classification to handler. After a monitor is attached,
 * each change arrives as an event. A None classification asks the handler last recorded for that
 * index to clear it. Any other classification goes to the handler registered for it, and that
 * handler is recorded for the index only if it accepts. Processing is serialized on the index
 * map's lock. Registration does not take that lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.IODevice.ClientControl
{
    // class determines which ClassificationsHandler handles which classification
    public class ClassificationHandlerContainer
    {
        /// <summary>
        /// Holds the first handler registered for each classification; later registrations for the
        /// same classification are ignored.
        /// </summary>
        private readonly Dictionary<Classification,ClassificationsHandler> handlersByClassification;
        /// <summary>
        /// Maps an index to the handler that last accepted it. A clear leaves the entry in place,
        /// and it is replaced only when another handler accepts that index.
        /// </summary>
        private readonly Dictionary<int,ClassificationsHandler> handlersByIndex = new Dictionary<int, ClassificationsHandler>();

        public ClassificationHandlerContainer()
        {
            handlersByClassification = new Dictionary<Classification, ClassificationsHandler>();
        }

        /// <summary>
        /// Lazy builds the single shared container on first access, and in its default mode only
        /// one thread runs the factory.
        /// </summary>
        private static readonly Lazy<ClassificationHandlerContainer> instance = new Lazy<ClassificationHandlerContainer>(() => new ClassificationHandlerContainer());

        private static readonly SeverityTraceSource traceSource =
            new SeverityTraceSource("ClassificationHandlerContainer");

        public static ClassificationHandlerContainer Instance => instance.Value;

        /// <summary>
        /// If two handlers in one call declare the same classification, the grouping step throws
        /// before anything is added. Across separate calls, duplicates are dropped by AddHandler.
        /// </summary>
        public void RegisterClassificationsHandlers(params ClassificationsHandler[] classificationsHandlers)
        {
            classificationsHandlers.ArrangeByHandledClassification().ForEach(AddHandler);
        }

        
        internal void AttachMonitor(IndexedDeviceClassificationsMonitor monitor)
        {
            // Subscribes to the monitor's event; nothing here ever unsubscribes it.
            monitor.ClassificationAtIndexChanged += OnClassificationAtIndexChanged;
        }

        private void OnClassificationAtIndexChanged(object sender, IndexedDeviceClassificationEventArgs e)
        {
            ProcessClassificationAtIndex(e.Classification, e.Index);
        }

        private void ProcessClassificationAtIndex(Classification classification, int index)
        {
            traceSource.TraceEvent(
                                                               System.Diagnostics.TraceEventType.Verbose,
                                                               0, "ProcessClassificationAtIndex: {0} ( {1} )", index, classification.Name);
            // None means the device at that index is gone, so the index is cleared instead of
            // handled.
            if (classification.Equals(Classification.None)) ClearDeviceAtIndex(index);
            else ProcessDeviceAtIndex(classification, index);
        }

        private void ProcessDeviceAtIndex(Classification classification, int index)
        {
            traceSource.TraceEvent(
                                                               System.Diagnostics.TraceEventType.Verbose,
                                                               0, "ProcessDeviceAtIndex: {0}", index);
            lock(handlersByIndex)
            {
                var clsHandler = GetHandler(classification);
                // A classification with no registered handler is ignored, and the index keeps
                // whatever handler it had.
                if(clsHandler == null)
                    return;
                // When the handler declines, any earlier handler recorded for the index stays.
                if(clsHandler.HandleClassificationAtIndex(classification, index))
                    handlersByIndex[index] = clsHandler;
            }
        }

        private void ClearDeviceAtIndex(int index)
        {
            traceSource.TraceEvent(
                                                               System.Diagnostics.TraceEventType.Verbose,
                                                               0, "ClearDeviceAtIndex: {0}", index);
            lock(handlersByIndex)
            {
                ClassificationsHandler clsHandler;
                // An index that no handler ever accepted has nothing to clear.
                if(!handlersByIndex.TryGetValue(index, out clsHandler))
                    return;
                clsHandler.ClearDeviceAtIndex(index);
            }
        }

        /// <summary>
        /// Returns null for an unregistered classification, which callers treat as "skip".
        /// </summary>
        private ClassificationsHandler GetHandler(Classification classification) => handlersByClassification.TryGetValue(classification, out ClassificationsHandler h) ? h : null;

        private void AddHandler(KeyValuePair<Classification, ClassificationsHandler> entry)
        {
            // The first handler for a key wins: for example, if handler A registers X and B later
            // also claims X, A keeps X.
            if(! handlersByClassification.ContainsKey(entry.Key))
                handlersByClassification.Add(entry.Key, entry.Value);
        }
    }
}
