namespace PRIRORA.SolraLor.Groups
{
    using System;
    using Domains;

    /// <summary>
    /// Group a set of items based on unique identifiers.
    /// </summary>
    public interface IGroupable
    {
        /// <summary>
        /// Gets or sets the grouping identifier.
        /// </summary>
        GroupingID GroupingID { get; set; }

        #region Events

        /// <summary>
        /// Event handler for user changes to <see cref="GroupingID"/>.
        /// </summary>
        event EventHandler<GroupingIDEventArgs> GroupingIDChanged;

        #endregion Events
    }
}
