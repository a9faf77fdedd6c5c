/*
 * Hosts sub-views, each a UserControl whose Content is a ListBox, and lets only one of them hold a
 * selection. When SelectionChanged comes from a sub-view other than the remembered one, that
 * earlier sub-view's list is cleared and the new source is remembered. Through
 * IHasScrollingContent, GetListBox returns the last active list, or null before any selection.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.DanteStageboxGUI.FocusViews
{
    /// <summary>
    /// Interaction logic for StageBoxFocusAesView.xaml
    /// </summary>
    public partial class StageBoxFocusAesView : UserControl, IHasScrollingContent
    {
        /// <summary>
        /// Null until the first SelectionChanged. After that it holds the event's Source cast to
        /// UserControl.
        /// </summary>
        private UserControl m_lastSelectedSubView;

        #region Constructor
        public StageBoxFocusAesView()
        {
            InitializeComponent();
        }
        #endregion

        #region DependencyProperties

        public static readonly DependencyProperty
            ChannelSwitchesEnabledProperty = DependencyProperty.Register(nameof(ChannelSwitchesEnabled), typeof(bool), typeof(StageBoxFocusAesView), new PropertyMetadata(false));

        public bool ChannelSwitchesEnabled
        {
            get => (bool)GetValue(ChannelSwitchesEnabledProperty);
            set => SetValue(ChannelSwitchesEnabledProperty, value);
        }
        #endregion DependencyProperties

        #region Interface

        public ListBox GetListBox
        {
            get
            {
                if (m_lastSelectedSubView == null)
                {
                    return null;
                }

                // If the sub-view's Content is not a ListBox, this returns null.
                return m_lastSelectedSubView.Content as ListBox;
            }
        }
        #endregion


        #region EventHandlers

        private void ListBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.Source != m_lastSelectedSubView)
            {
                // The old list is cleared before the field is reassigned. Any SelectionChanged
                // that UnselectAll raises with the old sub-view as its source then matches the
                // field and is ignored.
                GetListBox?.UnselectAll();

                // A Source that is not a UserControl stores null, so GetListBox then returns null.
                m_lastSelectedSubView = e.Source as UserControl;
            }
        }
        #endregion

    }

    public interface IHasScrollingContent
    {
        ListBox GetListBox { get; }
    }
}
