/*
 * Abstract base for handlers that accept every classification offered at an index, so the assigner
 * always records them as that index's handler.
 */
using System.ComponentModel.Composition;
using PRIRORA.IODevice.ClientControl;

namespace IODevice.ClientControl {

        internal abstract class ClassificationAcceptingHandler : ClassificationsHandler {

            protected ClassificationAcceptingHandler () { }

            public override bool HandleClassificationAtIndex ( PRIRORA.NetworkTypes.IODevice.Classification classification, int index ) {
                return true;
            }
        }
}
