using System.Windows.Controls;

namespace PRIRORA.DanteStageboxGUI.FocusViews.FocusSetup {
    /// <summary>
    /// Generic power supply status blurb.
    /// </summary>
    public partial class PsuStatusView : UserControl {
        /// <summary>
        /// Layout and bindings come entirely from the markup, so no code-behind logic is needed.
        /// </summary>
        public PsuStatusView() {
            InitializeComponent();
        }
    }
}
