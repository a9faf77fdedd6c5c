using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.NetworkTypes;

namespace UIFramework.Assignment
{
    /// <summary>
    /// A compound addin implementation which holds
    /// a group of child addins.
    /// </summary>
    internal class ViewStream : AddinResolver
    {
        /// <summary>
        /// Set once by Dispose and never cleared; volatile so every thread sees it and then refuses
        /// further use.
        /// </summary>
        private volatile bool activeVariable;
        /// <summary>
        /// Stays null until the first child is added, so a group with no children allocates no
        /// list.
        /// </summary>
        private List<AddinResolver> optionsMap;
        private ControlGroupId sessionHandle;
        private FunctionGroupId activeOutput;

        /// <summary>
        /// Initialize the compound addin.
        /// </summary>
        /// <param name="captionList">The control group of the addin.</param>
        /// <param name="firstQuery">The function group of the addin.</param>
        public ViewStream(ControlGroupId captionList, FunctionGroupId firstQuery = null)
        {
            sessionHandle = captionList;
            activeOutput = firstQuery;
        }

        /// <summary>
        /// Retrieve the control group for the addin.
        /// </summary>
        public ControlGroupId ShowPlugin
        {
            get
            {
                ClonePath();
                return sessionHandle;
            }
        }

        /// <summary>
        /// Retrieve the function group for the addin.
        /// </summary>
        public FunctionGroupId ListProcess
        {
            get
            {
                ClonePath();
                return activeOutput;
            }
        }

        /// <summary>
        /// Add a child addin to this compound addin.
        /// </summary>
        /// <param name="captionList">The addin to add into the compound addin.</param>
        public void PublishImage(AddinResolver captionList)
        {
            ClonePath();
            if (optionsMap == null)
            {
                optionsMap = new List<AddinResolver>();
            }
            optionsMap.Add(captionList);
        }

        /// <summary>
        /// Retrieve the addins which are the children of the
        /// compound addin.
        /// </summary>
        public override IEnumerable<AddinResolver> JoinStream
        {
            // Returns the live list rather than a copy, so children added later show up in an
            // enumeration already handed out.
            get
            {
                ClonePath();
                IEnumerable<AddinResolver> a = optionsMap;
                // Callers always get a sequence, even when no child was ever added.
                return a ?? Enumerable.Empty<AddinResolver>();
            }
        }

        /// <summary>
        /// Dispose of the exclusive resources claimed by this object.
        /// </summary>
        /// <param name="canDisposeManagedResources">True if the
        /// object can dispose of other exclusive objects.</param>
        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                // A second call, or a call from a finalizer, skips clearing so the fields are
                // released only once, but the base Dispose still runs in every case.
                if (!canDisposeManagedResources || activeVariable)
                {
                    return;
                }
                activeVariable = true;
                optionsMap = null;
                sessionHandle = null;
                activeOutput = null;
            }
            finally
            {
                // Runs even if clearing throws, so the base class always finishes its own
                // disposal.
                base.Dispose(canDisposeManagedResources);
            }
        }

        /// <summary>
        /// Throw if the object has already been disposed.
        /// </summary>
        [DebuggerStepThrough]
        private void ClonePath()
        {
            // Every public member checks this first, so a disposed group throws rather than
            // returning the nulls Dispose left behind.
            if (activeVariable)
            {
                throw new ObjectDisposedException(GetType().ToString());
            }
        }
    }
}
