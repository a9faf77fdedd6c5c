/*
 * Builds a grid of reassign rows under numbered column headers and labels each row from a
 * string-list assigner control. Row labels are recomputed whenever the label list or its output
 * validity changes. LoadInScope builds the label control first. It then loads each row inside its
 * own child scope, which carries that row's zero-based index.
 */
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.Ext;
using PRIRORA.NetworkTypes;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

namespace PRIRORA.UIFramework.Assigner
{
    public class ReassignMatrixViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        #region Fields
        private ReadOnlyObservableCollection<string> columnHeaders;
        private ReadOnlyObservableCollection<ReassignMatrixRowViewModel> inputRows;
        private StringListAssignerControlViewModel legLabels;

        /// <summary>
        /// One shared empty list is used in place of labels whenever none are available; nothing in
        /// this class adds to it.
        /// </summary>
        private static readonly List<string> emptyLabels = new List<string>();
        #endregion

        public ReassignMatrixViewModel(int numRows, int numColumns)
        {
            // Headers are "1" to numColumns as invariant-culture text, because the range starts at
            // 1.
            ColumnHeaders = CreateCollection(numColumns, column => column.ToString(CultureInfo.InvariantCulture));
            AddChildren(LegLabels = new StringListAssignerControlViewModel());
            // InputRowindex is zero-based (row 1 becomes 0). It picks the row's label and also
            // sets the index of the row's scope in LoadInScope.
            AddChildren(InputRows = CreateCollection(numRows, row => new ReassignMatrixRowViewModel(numColumns) { InputRowindex = row - 1 }));
            LegLabels.OutputValidityChanged += OnLegLabelsValidityChanged;
            LegLabels.StringListDisplayListChanged += OnLegLabelsChanged; 
        }

        /// <summary>
        /// Creates an empty row collection so loops over InputRows do nothing. Column headers and
        /// the label control stay unset.
        /// </summary>
        public ReassignMatrixViewModel()
        {
            InputRows = new ReadOnlyObservableCollection<ReassignMatrixRowViewModel>(new ObservableCollection<ReassignMatrixRowViewModel>());
        }

        public ReadOnlyObservableCollection<string> ColumnHeaders
        {
            get { return columnHeaders; }
            private set
            { 
                columnHeaders = value;
            }
        }

        public ReadOnlyObservableCollection<ReassignMatrixRowViewModel> InputRows
        {
            get { return inputRows; }
            private set
            { 
                inputRows = value;
            }
        }

        private StringListAssignerControlViewModel LegLabels
        {
            get { return legLabels; }
            set
            { 
                legLabels = value;
            }
        }

        private void OnLegLabelsValidityChanged(object sender, EventArgs e)
        {
            UpdateRowLabels();
        }

        private void OnLegLabelsChanged(object sender, StringListValueEventArgs e)
        {
            UpdateRowLabels();
        }

        private void UpdateRowLabels()
        {
            // Update all entries - clear if unavailable
            var values = LegLabels.OutputValid == OutputValidity.Valid ? LegLabels.StringListDisplayList : null;
            // An invalid output or a missing list both fall back to the empty list, so every row
            // label is cleared.
            values = values ?? emptyLabels;

            foreach (var row in InputRows)
            {
                // Rows past the end of the list get an empty label; with 3 labels and 5 rows, rows
                // with index 3 and 4 are blank.
                row.RowLabel = row.InputRowindex < values.Count ? values[row.InputRowindex] : string.Empty;
            }
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            LegLabels.BuildAssignerControl(assignerScope, "LegLabels");

            foreach (var row in InputRows)
            {
                // Each row gets a child scope whose Index is the row's index, and the scope is
                // disposed as soon as that row has loaded.
                using (var rowAssignerScope = new AssignerScope(assignerScope){Index = row.InputRowindex})
                {
                    row.LoadInScope(rowAssignerScope);
                }
            }
        }

        /// <summary>
        /// Passes 1..numButtons to the factory; a negative count throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static ReadOnlyObservableCollection<T> CreateCollection<T>(int numButtons, Func<int, T> factory)
        {
            return new ReadOnlyObservableCollection<T>(new ObservableCollection<T>(Enumerable.Range(1, numButtons).Select(factory)));
        }
    }
}
