using System;
using System.Linq;


namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// EventArgs used when a reconciler type function's regularity value changes
    /// </summary>
    public class AssignerRegularityEventArgs : EventArgs
    {
        /// <summary>
        /// These EventArgs are only valid for objects that have a Regularity of type AssignerRegularity
        /// </summary>
        readonly private AssignerRegularity m_regularity;

        /// <summary>
        /// Creates a new instance of the AssignerRegularityEventArgs class
        /// </summary>
        /// <param name="regularity">The new AssignerRegularity type object</param>
        public AssignerRegularityEventArgs(AssignerRegularity regularity)
        {
            // Stored as given with no null check; the field is readonly so the value cannot change
            // once the event is raised.
            m_regularity = regularity;
        }

        /// <summary>
        /// Gets the new AssignerRegularity type object
        /// </summary>
        public AssignerRegularity Regularity
        {
            get { return m_regularity; }
        }
    }

    /// <summary>
    /// EventArgs used when a reconciler type function's Regular (int) value changes
    /// </summary>
    public class AssignerRegularityRegularEventArgs : AssignerRegularityEventArgs
    {
        /// <summary>
        /// Holds the new Regular value passed in separately, so it need not match a value read from
        /// the regularity object later.
        /// </summary>
        readonly private int m_regular;

        /// <summary>
        /// Creates a new instance of the AssignerRegularityRegularEventArgs class
        /// </summary>
        /// <param name="regularity">The AssignerRegularity type object that the Regular (int) value was taken from</param>
        /// <param name="regular">The new Regular (int) value</param>
        public AssignerRegularityRegularEventArgs(AssignerRegularity regularity, int regular)
            : base(regularity)
        {
            // The base constructor has already stored the regularity before this value is set.
            m_regular = regular;
        }

        /// <summary>
        /// Gets the new Regular (int) value
        /// </summary>
        public int Regular
        {
            get { return m_regular; }
        }
    }
}
