using PRIRORA.NetworkTypes;
using System.Threading;

namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// Intended for use by a filter which provides intermediate processing.  This is a key component in preset length display dividers.
    /// </summary>
    public class AutoEventAssignerControl : EventAssignerControl
    {
        /// <summary>
        /// For the Message regularity, regular is replaced by a process-wide increasing counter, so
        /// each instance gets a distinct id and an empty name becomes "Automatic". Other
        /// regularities keep the name and regular passed in.
        /// </summary>
        public AutoEventAssignerControl(string name = ForwardingProgressBarName, AssignerRegularity regularity = AssignerRegularity.PerAutomatic,
                                        int regular = 0, int index = 0) : base(
                regularity == AssignerRegularity.PerAutomatic && string.IsNullOrEmpty(name) ? ForwardingProgressBarName : name, regularity,
                regularity == AssignerRegularity.PerAutomatic ? Interlocked.Increment(ref automaticRegular) : regular, index) { }

        /// <summary>Name of Automagically created Progress Bar</summary>
        private const string ForwardingProgressBarName = "Automatic";

        private static int automaticRegular = 0;
    }
}
