/*
 * Code-behind for an input channel focus view that, when the left mouse button is released over a
 * PriroraButton, ends any input processing still active on that button's gain value view model.
 */
#region using

using System;
using PRIRORA.WpfCustomControls;
using System.Windows.Controls;
using System.Windows.Input;
using PRIRORA.TempestDante.IODevice.ViewModels;
using System.Windows.Controls.Primitives;


#endregion

namespace PRIRORA.DanteStageboxGUI.FocusViews.FocusInputChannel
{
    /// <summary>
    /// Interaction logic for FocusInputChannelView.xaml
    /// </summary>
    
    public partial class FocusInputChannelView : SelectionContentControl
    {
        /// <summary>
        /// Initialize components for FocusInputChannelView class
        /// </summary>
        public FocusInputChannelView()
        {
            InitializeComponent();
        }

        private void FocIpChanView_PreviewOnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The handler returns quietly if the event source is not a PriroraButton.
            var slider = e.Source as PriroraButton;
            if (slider == null)
                return;
            // Uses the button's own DataContext, not the view's, and returns if it does not
            // implement IHasGain or has no RealValVm.
            var gainlevel = slider.DataContext as IHasGain;
            if (gainlevel == null)
                return;
           
            if (gainlevel.RealValVm == null)              
                return;

            // StopProcessingInput is called only while IsProcessingInput is true.
            if (gainlevel.RealValVm.IsProcessingInput.Equals(true))
            {
                gainlevel.RealValVm.StopProcessingInput();                
            }
                
        }

    }
}
