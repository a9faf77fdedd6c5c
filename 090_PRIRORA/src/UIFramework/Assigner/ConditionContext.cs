/*
 * Abstract base that implements the progress-handling interface only to refuse it: every call to
 * HandleProgress throws NotSupportedException, whatever argument is passed.
 */
using System;
using PRIRORA.UIFramework.Assigner.Versioning;

namespace UIFramework.Assigner
{
    internal abstract class ConditionContext
        :
        IHandlesProgress
    {
        protected ConditionContext()
        {
        }

        /// <summary>
        /// Progress handling is not supported.
        /// </summary>
        public void HandleProgress(PRIRORA.NetworkTypes.ProgressPopupValueEventArgs progressArgs)
        {
            throw new System.NotSupportedException();
        }
    }
}
