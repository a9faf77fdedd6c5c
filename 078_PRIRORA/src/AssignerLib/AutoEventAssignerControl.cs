using System.Threading;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    /// <summary>
    ///     An event assigner control that assigns a range of automatic numbers unless given a
    ///     specific name and regularity.
    /// </summary>
    /// <remarks>
    ///     These numbers will not collide with another automatic numbered control, but may
    ///     collide with another, non-automatic numbered controls.
    /// </remarks>
    public class AutoEventAssignerControl : EventAssignerControl
    {
        /// <summary>
        /// This counter is shared by all instances; Interlocked makes each automatic number unique
        /// across threads, starting at 1.
        /// </summary>
        private static int nextNumber;

        private const string AutomaticName = "Automatic";

        public AutoEventAssignerControl(string name = AutomaticName,
            AssignerRegularity regularity = AssignerRegularity.Automatic, int regular = 0, int index = 0)
            : base(name == "" && regularity == AssignerRegularity.Automatic ? AutomaticName : name, regularity,
                regularity == AssignerRegularity.Automatic ? Interlocked.Increment(ref nextNumber) : regular, index)
        {
        }
    }
}
