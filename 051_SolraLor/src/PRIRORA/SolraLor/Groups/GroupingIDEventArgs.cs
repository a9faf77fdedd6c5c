using System;

namespace PRIRORA.SolraLor.Groups
{
    /// <summary>
    /// Represents grouping information.
    /// </summary>
    public class GroupingIDEventArgs : EventArgs
    {
        /// <summary>
        /// The current <see cref="GroupingID"/> of the device that was grouped.
        /// </summary>
        private GroupingID m_current;

        /// <summary>
        /// The previous <see cref="GroupingID"/> of the device that was grouped.
        /// Null if the <see cref="GroupingID"/> was just created.
        /// </summary>
        private GroupingID m_previous;

        /// <summary>
        /// Initialises a new instance of <see cref="GroupingIDEventArgs"/>.
        /// </summary>
        /// <param name="current">
        /// The current <see cref="GroupingID"/> of the device that was grouped.
        /// </param>
        /// <param name="previous">
        /// The previous <see cref="GroupingID"/> of the device that was grouped.
        /// </param>
        public GroupingIDEventArgs(GroupingID current, GroupingID previous)
        {
            Current = current;
            Previous = previous;
        }

        /// <summary>
        /// Gets the current <see cref="GroupingID"/> of the device that was grouped.
        /// </summary>
        public GroupingID Current
        {
            get => m_current;

            private set => m_current = value;
        }

        /// <summary>
        /// Gets the previous <see cref="GroupingID"/> of the device that was grouped.
        /// Null if the <see cref="GroupingID"/> was just created.
        /// </summary>
        public GroupingID Previous
        {
            get => m_previous;

            private set => m_previous = value;
        }
    }
}
