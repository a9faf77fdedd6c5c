/*
 * Code-behind for the monitor format component switches view that adds three sizing dependency
 * properties: cell height, cell width and the margin around each switch. The CLR properties only
 * wrap GetValue and SetValue, so the values can come from a binding, a style or a direct
 * assignment.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Interaction logic for MonitorFormatComponentSwitchesView.xaml
    /// </summary>
    public partial class MonitorFormatComponentSwitchesView
    {
        public MonitorFormatComponentSwitchesView()
        {
            InitializeComponent();
        }

        public GridLength CellHeight
        {
            get { return (GridLength)GetValue(CellHeightProperty); }
            set { SetValue(CellHeightProperty, value); }
        }

        public GridLength CellWidth
        {
            get { return (GridLength)GetValue(CellWidthProperty); }
            set { SetValue(CellWidthProperty, value); }
        }

        public Thickness SwitchMargin
        {
            get { return (Thickness)GetValue(SwitchMarginProperty); }
            set { SetValue(SwitchMarginProperty, value); }
        }

        /// <summary>
        /// The default is a cell 25 pixels high; GridLength(25) is an absolute pixel length, not a
        /// star or auto size.
        /// </summary>
        public static readonly DependencyProperty CellHeightProperty = DependencyProperty.Register(
            "CellHeight", typeof(GridLength), typeof(MonitorFormatComponentSwitchesView),
            new FrameworkPropertyMetadata(new GridLength(25)));

        /// <summary>
        /// The default width is 50 absolute pixels, twice the default height.
        /// </summary>
        public static readonly DependencyProperty CellWidthProperty = DependencyProperty.Register(
            "CellWidth", typeof(GridLength), typeof(MonitorFormatComponentSwitchesView),
            new FrameworkPropertyMetadata(new GridLength(50)));

        /// <summary>
        /// The default margin is 2 on all four sides.
        /// </summary>
        public static readonly DependencyProperty SwitchMarginProperty = DependencyProperty.Register(
            "SwitchMargin", typeof(Thickness), typeof(MonitorFormatComponentSwitchesView),
            new FrameworkPropertyMetadata(new Thickness(2.0)));
    }
}
