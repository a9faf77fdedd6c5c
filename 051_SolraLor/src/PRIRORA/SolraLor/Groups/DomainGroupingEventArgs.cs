using System;

namespace PRIRORA.SolraLor.Groups
{
    /// <summary>
    /// Represents grouping information for a device with a specific <see cref="Address"/>.
    /// </summary>
    /// <seealso cref="EventArgs" />
    public class DomainGroupingEventArgs : GroupingIDEventArgs
    {
        /// <summary>
        /// The <see cref="Address"/> of the device that is grouped.
        /// </summary>
        private Address m_address;

        /// <summary>
        /// Initialises a new instance of <see cref="DomainGroupingEventArgs"/>.
        /// </summary>
        /// <param name="address">
        /// The <see cref="Address"/> of the device that is grouped.
        /// </param>
        /// <param name="groupingID">
        /// The <see cref="GroupingID"/> this device was grouped to.
        /// </param>
        public DomainGroupingEventArgs(
            Address address,
            GroupingID groupingID)
            : base(groupingID, previous: null)
        {
            // Used for a first grouping, so Previous is always null for instances built this way.
            Address = address;
        }

        /// <summary>
        /// Initialises a new instance of <see cref="DomainGroupingEventArgs"/>.
        /// </summary>
        /// <param name="address">
        /// The <see cref="Address"/> of the device that is grouped.
        /// </param>
        /// <param name="groupingIDEventArgs">
        /// The <see cref="GroupingID"/> information about the grouping.
        /// </param>
        public DomainGroupingEventArgs(
            Address address,
            GroupingIDEventArgs groupingIDEventArgs)
            : base(groupingIDEventArgs.Current, groupingIDEventArgs.Previous)
        {
            // Copies Current and Previous from the given arguments; a null groupingIDEventArgs
            // throws before the base constructor runs.
            Address = address;
        }

        /// <summary>
        /// Gets the <see cref="Address"/> of the device with the group information.
        /// </summary>
        public Address Address
        {
            get => m_address;
            private set => m_address = value;
        }
    }
}
