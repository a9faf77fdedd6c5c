/*
 * Builds a HostVisual whose content is created on the dispatcher given at construction, and shows
 * it inside a wrapper. The HostVisual goes into the wrapper at once. Its content is built straight
 * away when the call is already on that dispatcher's thread, and otherwise later.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using System.Diagnostics.CodeAnalysis;
using PRIRORA.UtilsLib;

namespace PRIRORA.WpfCustomControls {
    public class HostedVisualCreator {
        private readonly Dispatcher m_dispatcher;
        public HostedVisualCreator( Dispatcher dispatcher ) {

            PriroraAssert.Assert( dispatcher != null );

            m_dispatcher = dispatcher;
        }

        public Dispatcher LocalDispatcher {
            get { return m_dispatcher; }
        }

        public HostVisual CreateVisualTargetHostedFrameworkElement(
            VisualCreatorDelegate creatingDelegate,
            VisualWrapper wrapper ) {

            var result = new HostVisual();

            wrapper.Child = result;

            addVisualTargetToHostVisual( creatingDelegate, wrapper );

            return result;
        }

        private void addVisualTargetToHostVisual(
            VisualCreatorDelegate creatingDelegate,
            VisualWrapper wrapper ) {

            // Off the owning thread, the work is queued asynchronously, so the caller gets back an
            // empty HostVisual before its content exists.
            if ( !LocalDispatcher.CheckAccess() ) {

                LocalDispatcher.BeginInvoke(
                    new Action(
                        ()=>addVisualTargetToHostVisual( creatingDelegate, wrapper ) ) );

                return;
            }

            var presentationSource =
                new VisualTargetPresentationSource( wrapper.Child as HostVisual );

            // The wrapper gets the presentation source before the root is created, and
            // InvokeDelayedRun is called only after the root visual is in place.
            wrapper.SetPresentationSource( presentationSource );
            presentationSource.RootVisual = creatingDelegate();

            wrapper.InvokeDelayedRun();
        }


    }
}
