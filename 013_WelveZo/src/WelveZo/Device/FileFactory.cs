using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.ExceptionServices;
using PRIRORA.WelveZo.Device;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.UtilsLib;

namespace WelveZo.Device
{
    /// <summary>
    /// Synchronises the state of components whose state is not yet synchronised.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This type is thread-safe.
    /// </para>
    /// </remarks>
    internal sealed class FileFactory : MemoryTree, ISynchronises
    {
        /// <summary>
        /// Looked up on every read of UnsynchronisedComponents, so the set of unsynchronised
        /// components is recomputed each time rather than cached.
        /// </summary>
        private ILooksUpComponents componentLookup;

        private IBuffersTxComponentStates stateBuffer;

        /// <summary>
        /// Initializes a new instance of the FileFactory class.
        /// </summary>
        /// <param name="cache">
        /// The lookup to use.
        /// </param>
        /// <param name="protocol">
        /// The protocol to use.
        /// </param>
        internal FileFactory(ILooksUpComponents cache, IBuffersTxComponentStates protocol)
        {
            componentLookup = cache;
            stateBuffer = protocol;
        }

        /// <summary>
        /// Gets all components whose state is not synchronised.
        /// </summary>
        /// <value>
        /// All components whose state is not synchronised.
        /// </value>
        private IEnumerable<IxsaRioComponent> UnsynchronisedComponents =>
            componentLookup.ComponentsById.Values.Where(c => !c.StateIsSynchronised).ToArray();

        /// <summary>
        /// Evaluates a fresh snapshot, so a component may fall out of step again right after this
        /// returns true.
        /// </summary>
        public bool IsSynchronised => !UnsynchronisedComponents.Any();

        /// <summary>
        /// Returns false when nothing was out of step and no requests were made; true means
        /// requests were issued, not that every component is now synchronised.
        /// </summary>
        public bool Synchronise()
        {
            // A single snapshot is taken so the count that is logged and the components that are
            // synchronised are the same set.
            var rawFileData = UnsynchronisedComponents.ToArray();
            if (rawFileData.Length == 0)
                return false;

            SynchroniseComponents(rawFileData);
            return true;
        }

        /// <summary>
        /// Sends state requests for the specified components until their synchronisation state is not none.
        /// </summary>
        /// <param name="components">
        /// The components to synchronise.
        /// </param>
        private void SynchroniseComponents(IReadOnlyCollection<IxsaRioComponent> components)
        {
            LoadSelection(TraceEventType.Verbose, "Synchronising {0} unsynchronised components.",
                components.Count);

            // Buffering is started with this instance as the key so that the per-component
            // requests can be collected while the loop runs.
            stateBuffer.StartBuffering(this);
            try
            {
                foreach (var component in components)
                    component.SynchroniseState();
            }
            finally
            {
                // Stopping in finally ensures buffering is never left on if one component throws
                // partway through the loop.
                stateBuffer.StopBuffering(this);
            }
        }

        /// <summary>
        /// Takes a value indicating whether the object is being disposed of.
        /// </summary>
        /// <param name="disposing">
        /// A value indicating whether the object is disposing of.
        /// </param>
        protected override void SelectQueue(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    componentLookup = null;
                    stateBuffer = null;
                }
            }
            finally
            {
                base.SelectQueue(disposing);
            }
        }
    }
}
