/*
 * Value type that bundles an update's in-progress flag, percentage and message, fixed once built
 * because the setters are private.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Core;

namespace UIFramework.Assigner
{
    struct DockingPaneDesigner
    {
        /// <summary>
        /// Chaining to this() zeroes every field first, so the property setters may run here.
        /// </summary>
        public DockingPaneDesigner(
            bool updateInProgress,
            int progressPercentage,
            string message
            ) : this()
        {
            this.UpdateInProgress = updateInProgress;
            this.ProgressPercentage = progressPercentage;
            this.Message = message;
        }

        public bool UpdateInProgress { get; private set; }

        public int ProgressPercentage { get; private set; }

        public string Message { get; private set; }
    }
}
