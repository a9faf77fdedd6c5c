using System.Windows;
using System.Windows.Controls;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.DanteStageboxGUI.FocusViews
{
    /// <summary>
    /// Interaction logic for GposWithOwnershipView.xaml
    /// </summary>
    public partial class GposWithOwnershipView : UserControl
    {
        /// <summary>
        /// Number of the output last made current; starts at 0.
        /// </summary>
        private int CurrentGpo { get; set; }

        public GposWithOwnershipView()
        {
            InitializeComponent();
        }

        #region DependencyProperties

        /// <summary>
        /// Output view model chosen by the user; null until a selection arrives.
        /// </summary>
        public static readonly DependencyProperty
            CurrentGpoVmProperty = DependencyProperty.Register(nameof(CurrentGpoVm), typeof(IGpoVm), typeof(GposWithOwnershipView), new PropertyMetadata(null));

        public IGpoVm CurrentGpoVm
        {
            get => (IGpoVm) GetValue(CurrentGpoVmProperty);
            set => SetValue(CurrentGpoVmProperty, value);
        }
        #endregion

        #region EventHandlers

        /// <summary>
        /// Reacts to selection changes bubbling from item controls; only a control whose data is an
        /// output view model counts.
        /// </summary>
        private void SelectionContentControl_OnIsSelectedChanged(object sender, RoutedEventArgs e)
        {
            // Skipping an output whose number matches the current one avoids resetting the same
            // selection; the first selection is always taken, whatever its number.
            if (e.OriginalSource is SelectionContentControl ctl 
                && ctl.DataContext is IGpoVm vm 
                && (CurrentGpoVm == null || vm.GpoNumber!= CurrentGpo))
            {
                CurrentGpoVm = vm;
                CurrentGpo = vm.GpoNumber;
            }
        }

        #endregion

    }
}
