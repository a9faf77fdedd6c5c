namespace PRIRORA.WpfCustomControls
{
    using System.Windows.Controls;

    /// <summary>
    /// A <see cref="GridViewColumn"/> class that represents a group column.  Contains <see cref="GroupedColumns"/>
    /// that are additional <see cref="GridViewColumn"/> instances that are grouped under this column.
    /// Use this column type to add grouped grid view columns to your <see cref="ListView.View"/>
    /// </summary>
    public class GroupingGridViewColumn : GridViewColumn
    {
        /// <summary>
        /// The collection is created once in the constructor and never replaced from outside, so it
        /// is never null.
        /// </summary>
        private GridViewColumnCollection _groupedColumns;

        /// <summary>
        /// Initializes a new instance of the <see cref="GroupingGridViewColumn"/> class.
        /// </summary>
        public GroupingGridViewColumn()
        {
            // Grouped columns are added here by the grid view as matching axis entries are found.
            this.GroupedColumns = new GridViewColumnCollection();
        }

        /// <summary>
        /// Gets the columns that are in this group
        /// </summary>
        public GridViewColumnCollection GroupedColumns
        {
            get { return _groupedColumns; }
            private set { _groupedColumns = value; }
        }
    }
}
