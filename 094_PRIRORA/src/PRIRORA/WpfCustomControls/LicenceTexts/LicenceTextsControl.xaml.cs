using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.WpfCustomControls.LicenceTexts
{
    /// <summary>
    /// Control for displaying Licence texts.
    /// </summary>
    public partial class LicenceTextsControl : UserControl
    {
        public LicenceTextsControl()
        {
            // Loads the layout and its licence texts from the markup; no other setup happens here.
            InitializeComponent();
        }
    }
}
