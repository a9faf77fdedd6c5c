/*
 * Code-behind for a gain label view that, on each typed character, builds the text the box would
 * hold after the keystroke and, if that text parses as a number, sends it as a gain request
 * through the view's bound data context.
 */
#region using

using System;
using System.Windows.Controls;
using System.Windows.Input;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.WpfCustomControls;

#endregion

namespace PRIRORA.DanteStageboxGUI.FocusViews.FocusInputChannel
{
    /// <summary>
    /// Interaction logic for FocusInputChannelGainLabelView.xaml
    /// </summary>
    public partial class FocusInputChannelGainLabelView : UserControl
    {
        public FocusInputChannelGainLabelView()
        {
            InitializeComponent();
        }

        private void FocusInputChannel_OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var valid = 0.0;
            var textBox = e.OriginalSource as PriroraTextBox;
            // The candidate string replaces the current selection with the typed text at the
            // caret; for example, text "12" with selection start 1, length 1, and typed "5" gives
            // "15".
            if (textBox != null)
                if (Double.TryParse(textBox.Text.Remove(textBox.SelectionStart, textBox.SelectionLength).Insert(textBox.SelectionStart, e.Text), out valid))
                {
                    // Nothing is requested unless the view's DataContext implements IHasGain and
                    // it has a non-null current gain.
                    var gain = DataContext as IHasGain;
                    if (gain != null)
                    {
                        var gainSetting = gain.CurrentGain;
                        if (gainSetting == null)
                            return;
                        gainSetting.RealValueViewModel.RequestSetInServer(valid);
                    }
                        
                    
                    
                }
        }

    }
}
