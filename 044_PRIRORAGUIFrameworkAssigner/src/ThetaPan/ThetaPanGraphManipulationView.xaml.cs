/*
 * Code-behind for a draggable panel that holds a graph manipulation view; it only loads its
 * markup.
 */
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner.ThetaPan {
    /// <summary>
    /// Interaction logic for ThetaPanGraphManipulationView.xaml
    /// </summary>
    public partial class ThetaPanGraphManipulationView : DragPanel
    {
        public ThetaPanGraphManipulationView()
        {
            InitializeComponent();
        }
    }
}
