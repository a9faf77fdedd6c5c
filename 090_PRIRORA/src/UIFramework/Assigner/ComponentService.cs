/*
 * Abstract base for progress handlers, whose inherited HandleProgress refuses every progress event
 * it is given.
 */
using PRIRORA.NetworkTypes;
using System;

namespace UIFramework.Assigner
{
    abstract class ComponentService :
        PRIRORA.UIFramework.Assigner.Versioning.IHandlesProgress
    {
        protected ComponentService()
        { }

        public void HandleProgress(
            ProgressPopupValueEventArgs progressArgs)
        {
            // Every call fails, whatever the arguments.
            throw new NotSupportedException();
        }
    }
}
