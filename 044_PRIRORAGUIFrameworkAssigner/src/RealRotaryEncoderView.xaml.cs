/*
 * Loads a rotary encoder from its XAML and lets callers switch its touch glow on or off;
 * rotaryEncoder exists once the constructor's InitializeComponent has run.
 */
using System.Windows.Controls;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Interaction logic for RealRotaryEncoderView.xaml
    /// </summary>
    public partial class RealRotaryEncoderView : UserControl
    {
        public RealRotaryEncoderView()
        {
            InitializeComponent();
        }

        public void SetEncoderGlowDisabled(bool disabled)
        {
            rotaryEncoder.TouchGlowDisabled = disabled;
        }
    }
}
