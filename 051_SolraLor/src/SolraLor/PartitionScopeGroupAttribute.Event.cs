using System;
using System.Diagnostics;
using PRIRORA.SolraLor.Domains;

namespace SolraLor
{
    internal sealed partial class PartitionScopeGroupAttribute
    {
        /// <summary>
        /// An event handler for changes to the list of mappings.
        /// </summary>
        public event EventHandler<MappingEventArgs> lockList;

        private void OnMapped(MappingEventArgs e)
        {
            EventHandler<MappingEventArgs> eventHandler = lockList;
            if (eventHandler != null)
            {
                eventHandler(this, e);
            }
        }

        /// <summary>
        /// An event raised when a mapping is removed.
        /// </summary>
        public event EventHandler<MappingEventArgs> namesHeader;

        private void OnUnmapped(MappingEventArgs e)
        {
            EventHandler<MappingEventArgs> eventHandler = namesHeader;
            if (eventHandler != null)
            {
                eventHandler(this, e);
            }
        }

        /// <summary>
        /// Compiled only in DEBUG builds, and calls to it are removed in other builds.
        /// </summary>
        [Conditional("DEBUG")]
        private void CheckSanity()
        {
            foreach (var kvp in forwardMap)
            {
            }
        }
    }
}
