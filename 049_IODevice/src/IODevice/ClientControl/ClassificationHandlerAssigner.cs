/*
 * Routes device classification changes from the monitor to handlers. The constructor builds a
 * classification-to-handler lookup from all imported handlers and subscribes to index change
 * events. A change to Classification.None clears the handler recorded for that index. Any other
 * classification looks up its handler, asks it to take the index, and records it per index if it
 * accepts. Both paths lock the per-index map.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.IODevice.ClientControl;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UtilsLib.Composition;

namespace IODevice.ClientControl {
        [Export(typeof(IClientBootstrapperComponent))]
        internal class ClassificationHandlerAssigner : IClientBootstrapperComponent {

            [ImportingConstructor]
            public ClassificationHandlerAssigner ( [ImportMany]IEnumerable<ClassificationsHandler> handlers, [Import]IndexedDeviceClassificationsMonitor monitor ) {
                handlersByClassification = handlers.ArrangeByHandledClassification ();
                monitor.ClassificationAtIndexChanged += OnClassificationAtIndexChanged;
            }
            private void OnClassificationAtIndexChanged ( object sender, IndexedDeviceClassificationEventArgs e ) {
                HandleClassificationChange ( e.Classification, e.Index );
            }
            private void HandleClassificationChange ( Classification classification, int index ) {
                // None means the device at this index has lost its classification, so the earlier
                // handler is told to clear instead of a new handler being looked up.
                if ( classification.Equals ( Classification.None ) ) {
                    ClearHandlerAtIndex ( index );
                    return;
                }
                AssignHandlerAtIndex ( classification, index );
            }
            private void AssignHandlerAtIndex ( Classification classification, int index ) {
                lock ( handlersByIndex ) {
                    ClassificationsHandler handler = FindHandler ( classification );
                    // Classifications with no registered handler are ignored, which leaves any
                    // earlier entry for the index unchanged.
                    if ( handler == null ) {
                        return;
                    }
                    // Only a handler that returns true is recorded, and it replaces any handler
                    // already held for the same index.
                    if ( handler.HandleClassificationAtIndex ( classification, index ) ) {
                        handlersByIndex[index] = handler;
                    }
                }
            }
            private void ClearHandlerAtIndex ( int index ) {
                ClassificationsHandler handler;
                lock ( handlersByIndex ) {
                    // Indexes that were never assigned a handler have nothing to clear.
                    if ( !handlersByIndex.TryGetValue ( index, out handler ) ) {
                        return;
                    }
                    handler.ClearDeviceAtIndex ( index );
                }
            }
            private ClassificationsHandler FindHandler ( Classification classification ) {
                ClassificationsHandler handler;
                if ( !handlersByClassification.TryGetValue ( classification, out handler ) ) {
                    return null;
                }
                return handler;
            }
            private readonly Dictionary<Classification, ClassificationsHandler> handlersByClassification;
            private readonly Dictionary<int, ClassificationsHandler> handlersByIndex = new Dictionary<int, ClassificationsHandler> ( );
        }
}
