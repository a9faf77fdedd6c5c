/*
 * Code-behind for a draggable panel that holds a 3D graph manipulation view; it only loads its
 * markup.
 */
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner.ThetaPan {
    /// <summary>
    /// Interaction logic for ThetaPan3DGraphManipulationView.xaml
    /// </summary>
    public partial class ThetaPan3DGraphManipulationView : DragPanel
    {
        public ThetaPan3DGraphManipulationView()
        {
            InitializeComponent();
        }
    }
}
