/*
 * Finds the components from the lookup whose StateIsSynchronised is false and calls
 * SynchroniseState on each one. These calls run between StartBuffering and StopBuffering on the
 * transmit states buffer, with this object as the slice id. IsSynchronised reports whether any
 * such component remains.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using WelveZo.Device;
using PRIRORA.WelveZo.Device;
using PRIRORA.UtilsLib;
using Object = System.Object;

namespace WelveZo.Device
{
    /// <summary>
    /// A utility class that attempts to synchronize the states of all the components
    /// in the given {@link IIxsaRioComponents}, using the given
    /// {@link IBuffersTxComponentStates}.
    /// </summary>
    internal sealed class ComponentsSynchroniser : DeviceHelper, ISynchronises
    {
        private ILooksUpComponents componentLookup;
        private IBuffersTxComponentStates txComponentStatesBuffer;

        internal ComponentsSynchroniser(ILooksUpComponents componentLookup, IBuffersTxComponentStates txComponentStatesBuffer)
        {
            this.componentLookup = componentLookup;
            this.txComponentStatesBuffer = txComponentStatesBuffer;
        }
        /// <summary>
        /// Takes a snapshot of the copied ComponentsById, so later changes to the lookup do not
        /// affect a pass that is already running.
        /// </summary>
        private IEnumerable<IxsaRioComponent> UnsynchronisedComponents
        {
            get { return componentLookup.ComponentsById.Values.Where(c=> !c.StateIsSynchronised).ToArray(); }
        }

        public Boolean IsSynchronised
        {
            get { return !UnsynchronisedComponents.Any(); }
        }

        /// <summary>
        /// Returns false when there was nothing to do, and true after a pass, whether or not the
        /// components then report themselves synchronised.
        /// </summary>
        public Boolean Synchronise()
        {
            var unsynchronisedComponents = UnsynchronisedComponents.ToArray();
            if (unsynchronisedComponents.Length == 0)
            {
                return false;
            }
            SynchroniseComponents(unsynchronisedComponents);
            return true;
        }

        private void SynchroniseComponents(IxsaRioComponent[] unsynchronisedComponents)
        {
            Trace(TraceEventType.Verbose, "Synchronising {0} unsynchronised components.", unsynchronisedComponents.Length);
            // This instance is the slice id, and the same object is passed to StopBuffering so the
            // two calls pair up.
            txComponentStatesBuffer.StartBuffering(this);

            try
            {
                foreach (var component in unsynchronisedComponents)
                {
                    component.SynchroniseState();
                }
            }
            finally
            {
                // Sits in finally so buffering ends even when a component's SynchroniseState
                // throws.
                txComponentStatesBuffer.StopBuffering(this);
            }
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    componentLookup = null;
                    txComponentStatesBuffer = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
