/*
 * Keeps the overview list from being left without a selection. When the items change and nothing
 * is selected, the first item is selected and scrolled into view. The most recently constructed
 * instance is stored statically and returned as an object by GetInstance.
 */
using System.Collections.Specialized;
using System.Windows.Controls;

namespace PRIRORA.DanteStageboxGUI.NetworkViews
{
    /// <summary>
    /// Interaction logic for StageBoxesOverView.xaml
    /// </summary>
    public partial class StageBoxesOverView : UserControl
    {
        private static StageBoxesOverView s_instance;


        public StageBoxesOverView()
        {
            InitializeComponent();

            // Each new instance replaces the stored one, and earlier instances keep their own list
            // subscriptions.
            s_instance = this;

            ((INotifyCollectionChanged)ListBox.Items).CollectionChanged += StageBoxesOverView_CollectionChanged;
        }

        private void StageBoxesOverView_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // An existing selection is left alone, even when items are added. For example, going
            // from empty to three items selects item 0.
            if (ListBox.SelectedIndex == -1)
            {
                if (ListBox.HasItems)
                {
                    ListBox.SelectedItem = ListBox.Items.GetItemAt(0);
                    ListBox.ScrollIntoView(ListBox.SelectedItem);
                }
                else
                {
                    ListBox.SelectedItem = null;
                }
            }
        }

        #region Internal Interface

        internal static object GetInstance()
        {
            return s_instance;
        }
        #endregion
    }
}
