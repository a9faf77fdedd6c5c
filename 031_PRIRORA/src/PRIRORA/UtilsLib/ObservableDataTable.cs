using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    /// A data table that tells bound lists when rows are added or the table is cleared.
    /// </summary>
    [DesignerCategory("Code")]
    public class ObservableDataTable : DataTable, INotifyCollectionChanged
    {
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        protected override void OnRowChanged(DataRowChangeEventArgs e)
        {
            base.OnRowChanged(e);
            if (e.Action == DataRowAction.Add)
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, e.Row, Rows.IndexOf(e.Row)));
        }

        protected override void OnTableCleared(DataTableClearEventArgs e)
        {
            base.OnTableCleared(e);
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
