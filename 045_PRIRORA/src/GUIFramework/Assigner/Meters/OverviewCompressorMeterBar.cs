/*
 * Sets the mask length of a compressor meter from level updates received through
 * IHandlesMeterBarUpdates, after the constructor registers the control with AddBarMaskHandler;
 * dimension, direction and brush updates are accepted and ignored.
 */
using System;
using System.Windows;
using System.Windows.Media;

using PRIRORA.GUIFramework.Assigner.Meters;
using PRIRORA.MeterSlotsLib;


namespace GUIFramework.Assigner.Meters
{
	/// <summary>
	/// Overview compressor meter bar control
	/// </summary>
	partial class OverviewCompressorMeterBar : IHandlesMeterBarUpdates
    {
        
        #region constructor

        public OverviewCompressorMeterBar()
		{
			InitializeComponent();
            AddBarMaskHandler(this);
		}


		#endregion

		#region IHandlesMeterBarUpdates implementation


	    public void UpdateMeterBarLevel(double newlevel)
	    {
	        // BeginInvoke queues the assignment on the control's dispatcher and returns at once,
	        // so the caller need not be on the UI thread.
	        Dispatcher.BeginInvoke(new Action(() => { PlotMaskLength = newlevel; }));
	    }

	    public void UpdateMeterBarDimensions(double width, double height)
        { 
            
        }

        public void UpdateDrawDirection(MaskDrawDirection direction)
		{ }


		public void UpdateBarMaskBrush(Brush newBrush)
		{ }

		public void UpdateBarBgndBrush(Brush newBrush)
		{}


		#endregion

	}
}
