using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.DisplayUtils.DataProjection
{
    // Representation of a set of data that can be projected into various 2d matrices
    // for display/interaction.
    // The underlying 2D array of data is stored such that the first index is the Y axis
    // and the second index is the X axis.  (Y axis comes first because people like the vertical axis first)
    public class DataMatrix
    {
        private readonly IEnumerable<IGroupedData>[] _groupedData;
        private readonly object[][] _dataPoints;
        private readonly List<AxisEntry> _xAxisEntries;
        private readonly List<AxisEntry> _yAxisEntries;

        public DataMatrix(IEnumerable<IEnumerable<object>> dataPoints, IEnumerable<AxisEntry> xAxisEntries,
            IEnumerable<AxisEntry> yAxisEntries)
        {
            // Each row is copied into an array once, so later changes to the source sequences do
            // not show up here.
            _dataPoints = dataPoints.Select(row => row.ToArray()).ToArray();
            _xAxisEntries = xAxisEntries.ToList();
            _yAxisEntries = yAxisEntries.ToList();

            // Only the row count is checked against the Y axis. Row lengths are not checked
            // against the X axis, so a short row can break GetColumn.
            if (_dataPoints.Length != _yAxisEntries.Count)
            {
                throw new ArgumentException("Y axis entry count is not compatible with data provided", "yAxisEntries");
            }
        }

        // Constructor useful for converting data to DataMatrix that is contained in different
        // instances of IGroupedData, used for sorting purposes.
        public DataMatrix(IEnumerable<IEnumerable<IGroupedData>> groupedDataPoints, IEnumerable<AxisEntry> xAxisEntries,
            IEnumerable<AxisEntry> yAxisEntries)
            : this(
                groupedDataPoints
                    .Select(
                        row =>
                            row.SelectMany(group => group)),
                xAxisEntries, yAxisEntries)
        {
            // This stays null when the plain constructor is used, so GroupedData can return null.
            _groupedData = groupedDataPoints.ToArray();
        }

        public IEnumerable<IEnumerable<object>> Data { get { return _dataPoints; } }

        public IEnumerable<IEnumerable<IGroupedData>> GroupedData { get { return _groupedData; } }

        public IEnumerable<AxisEntry> XAxisEntries { get { return _xAxisEntries; } }

        public IEnumerable<AxisEntry> YAxisEntries { get { return _yAxisEntries; } }
        
        // Get the specified data points in the same order down the rows.  Does not expect entries to be selected in the correct order
        public IEnumerable<object> SelectDataInRows(IEnumerable<AxisEntry> yAxisEntries)
        {
            // Rows come out in the order the caller lists the entries. Entries that are not on the
            // axis are skipped. Matching uses AxisEntry equality, which is reference equality
            // unless it is overridden.
            return yAxisEntries.Select(IndexOfYEntry).Where(index => index != -1).Select(GetRow).SelectMany(row => row);
        }

        // Get the specified data points in the same order down the columns.  Does not expect entries to be selected in the correct order
        public IEnumerable<object> SelectDataInColumns(IEnumerable<AxisEntry> xAxisEntries)
        {
            // Columns come out in the caller's order, and unknown entries are skipped. A row
            // shorter than the column index throws IndexOutOfRangeException when the result is
            // enumerated.
            return xAxisEntries.Select(IndexOfXEntry).Where(index => index != -1).Select(GetColumn).SelectMany(column => column);
        }

        private int IndexOfYEntry(AxisEntry entry)
        {
            return _yAxisEntries.IndexOf(entry);
        }

        private object[] GetRow(int rowIndex)
        {
            return _dataPoints[rowIndex];
        }

        private int IndexOfXEntry(AxisEntry entry)
        {
            return _xAxisEntries.IndexOf(entry);
        }

        private IEnumerable<object> GetColumn(int columnIndex)
        {
            // This is lazy and reads the rows only when enumerated.
            return _dataPoints.Select(row => row[columnIndex]);
        }
    }
}
