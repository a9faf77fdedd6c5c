using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Interaction logic for ShowFileQuickLoadItemView.xaml
    /// </summary>
    public partial class ShowFileQuickLoadItemView
    {
        public ShowFileQuickLoadItemView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Bind to the corresponding property in the VM
        /// </summary>
        public static readonly DependencyProperty IsAssignModeActiveProperty =
            DependencyProperty.Register("IsAssignModeActive", typeof (bool), typeof (ShowFileQuickLoadItemView), new PropertyMetadata(default(bool)));

        /// <summary>
        /// Bind to the corresponding property in the VM
        /// </summary>
        public static readonly DependencyProperty IsAssignButtonEnabledProperty =
            DependencyProperty.Register("IsAssignButtonEnabled", typeof(bool), typeof(ShowFileQuickLoadItemView), new PropertyMetadata(default(bool)));

        /// <summary>
        /// when true, assign button background and the selected grid background recive an indicator.
        /// </summary>
        public bool IsAssignModeActive
        {
            get { return (bool) GetValue(IsAssignModeActiveProperty); }
            set { SetValue(IsAssignModeActiveProperty, value); }
        }

        /// <summary>
        /// Used to disable the assign button
        /// </summary>
        public bool IsAssignButtonEnabled
        {
            get { return (bool) GetValue(IsAssignButtonEnabledProperty); }
            set { SetValue(IsAssignButtonEnabledProperty, value); }
        }
    }
}
