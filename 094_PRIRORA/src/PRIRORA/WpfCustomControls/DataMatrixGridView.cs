namespace PRIRORA.WpfCustomControls
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using PRIRORA.DisplayUtils.DataProjection;
    using PRIRORA.UtilsLib;

    /// <summary>
    /// A custom <see cref="GridView"/> instance that handles data matrix and row header items.
    /// Use it as the View for a ListView in order to display a <see cref="DataMatrix"/>.
    /// </summary>
    public class DataMatrixGridView : GridView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataMatrixGridView"/> class.
        /// </summary>
        public DataMatrixGridView()
        {
        }
        #region Dependency Properties

        /// <summary>
        /// Dependency property for <see cref="RowLabels"/>
        /// </summary>
        public static readonly DependencyProperty RowLabelsProperty =
            DependencyProperty.Register(nameof(RowLabels), typeof(IEnumerable), typeof(DataMatrixGridView), new PropertyMetadata(null));

        /// <summary>
        /// Dependency property for <see cref="DataMatrix"/>
        /// </summary>
        public static readonly DependencyProperty DataMatrixProperty =
            DependencyProperty.RegisterAttached(nameof(DataMatrix), typeof(DataMatrix), typeof(DataMatrixGridView), new PropertyMetadata(null, (obj, args) => DataMatrixChanged(obj, args)));
        #endregion


        /// <summary>
        /// Gets or sets the list of ordered row labels.  This can be used to present the data in a <see cref="DataMatrix"/>
        /// in the same row order as in the Y axis collection.  This would be the same collection as 
        /// <see cref="DataMatrix.YAxisEntries"/>
        /// </summary>
        public IEnumerable RowLabels
        {
            get { return (IEnumerable)GetValue(RowLabelsProperty); }
            set { SetValue(RowLabelsProperty, value); }
        }

        /// <summary>
        /// Assigns the <see cref="DataMatrix"/> dependency property to a specific object
        /// </summary>
        /// <param name="element">The object to assign</param>
        /// <param name="value">The value to assign</param>
        public static void SetDataMatrix(DependencyObject element, DataMatrix value)
        {
            element.SetValue(DataMatrixProperty, value);
        }

        /// <summary>
        /// Extract the value of the <see cref="DataMatrix"/> dependency property of a specific object
        /// </summary>
        /// <param name="element">The object to extract from</param>
        /// <returns>The value of the dependency property</returns>
        public static DataMatrix GetDataMatrix(DependencyObject element)
        {
            return (DataMatrix)element.GetValue(DataMatrixProperty);
        }

        /// <summary>
        /// Called when the value of the <see cref="DataMatrix"/> property has changed
        /// </summary>
        /// <param name="obj">The object with the changed property</param>
        /// <param name="args">The args for the property changed event</param>
        private static void DataMatrixChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // The attached property is meaningful only on a ListView; any other owner throws on
            // change.
            if (!(obj is ListView listView))
                throw new InvalidOperationException("DataMatrix can only be attached to a " + typeof(ListView));

            // get the grid view from the ListView object
            ViewBase viewBase = listView.View;
            // With no View yet, columns are not built, and a later View assignment does not build
            // them either.
            if (viewBase == null)
                return;

            // The View must be this grid view type, since only it knows how to build the columns.
            if (!(viewBase is DataMatrixGridView dataMatrixGridView))
                throw new InvalidOperationException();

            // create the columns
            dataMatrixGridView.PopulateColumns(listView);
        }

        /// <summary>
        /// Populates the grid view columns
        /// </summary>
        /// <param name="listView">The list view being viewed by this grid view</param>
        private void PopulateColumns(ListView listView)
        {
            // Columns are rebuilt from scratch on every matrix change; a null matrix leaves the
            // view with no columns.
            this.Columns.Clear();
            DataMatrix dataMatrix = GetDataMatrix(listView);
            if (dataMatrix == null)
                return;

            // Rows come from the grouped data, with their labels kept in Y axis order.
            listView.ItemsSource = dataMatrix.GroupedData;
            this.RowLabels = dataMatrix.YAxisEntries;

            // Null X axis entries are skipped rather than producing empty columns.
            IEnumerable<AxisEntry> topEntries = dataMatrix.XAxisEntries.WhereNotNull();
            foreach (AxisEntry axisEntry in topEntries)
            {
                if (axisEntry is GroupedAxisEntry groupedAxisEntry)
                {
                    AddGroup(groupedAxisEntry);
                }
                else
                {
                    this.Columns.Add(new GridViewColumn() {Header = axisEntry});
                }
            }
        }

        private void AddGroup(GroupedAxisEntry axisEntry)
        {
            object key = axisEntry.Key;
            // Header is compared by value, so entries with equal keys end up under one group
            // column.
            GroupingGridViewColumn groupingGridViewColumn = this.Columns.FirstOrDefault(column => Equals(column.Header, key)) as GroupingGridViewColumn;

            if (groupingGridViewColumn == null)
            {
                groupingGridViewColumn = new GroupingGridViewColumn() { Header = key };
                this.Columns.Add(groupingGridViewColumn);
            }

            // Each grouped entry becomes a sub-column in the order it appears on the X axis.
            groupingGridViewColumn.GroupedColumns.Add(new GridViewColumn() {Header = axisEntry});
        }
    }
}
