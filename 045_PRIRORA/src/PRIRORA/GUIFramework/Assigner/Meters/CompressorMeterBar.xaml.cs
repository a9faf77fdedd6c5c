/*
 * Hosts a compressor meter bar and forwards its dependency property changes to a
 * CompressorMeterBarVisualHostInterface, which computes the mask length and drives the renderer.
 * The constructor does not create that interface. A subclass must call InitialiseHostedVisuals or
 * AddBarMaskHandler before the SingleMeterBars, orientation, display type or size handlers run,
 * because each of them dereferences it. Load, unload and visibility changes are passed on as the
 * current state, and size changes pass on new dimensions and a frozen brush.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using static PRIRORA.DisplayUtils.MeterFormatConverter;
using PRIRORA.MeterSlotsLib;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
	/// <summary>
	/// A host control for a meter bar displaying a compressor meter, handling the conversion to a mask.
	/// </summary>
	public class CompressorMeterBar : MeterBarControl
	{
		#region Dependency Properties

		/// <summary>
		/// A property representing an array of Dsp values, from which the mask is generated.
		/// </summary>
		public static readonly DependencyProperty SingleMeterBarsProperty = DependencyProperty.Register(
			"SingleMeterBars",
			typeof(List<SingleMeterBarInfo>),
			typeof(CompressorMeterBar),
			new PropertyMetadata(
				(d, e) =>
					((CompressorMeterBar) d).OnSingleMeterBarsPropertyChanged()));

		/// <summary>
		/// A property representing the length of the plotted mask.
		/// </summary>
		public static readonly DependencyProperty PlotMaskLengthProperty = DependencyProperty.Register(
			"PlotMaskLength",
			typeof(double),
			typeof(CompressorMeterBar),
			new PropertyMetadata(0.0));

		/// <summary>
		/// A property indicating the mask and background orientation.
		/// </summary>
		public static readonly DependencyProperty MeterOrientationProperty = DependencyProperty.Register(
			"MeterOrientation",
			typeof(Orientation),
			typeof(CompressorMeterBar),
			new PropertyMetadata(
				Orientation.Vertical,
				(d, e) => ((CompressorMeterBar) d).OnMeterOrientationPropertyChanged()));

		/// <summary>
		/// A property indicating the level displayed by the meter bar.
		/// </summary>
		public static readonly DependencyProperty DisplayTypeProperty = DependencyProperty.Register(
			"DisplayType",
			typeof(MeterDisplayType),
			typeof(CompressorMeterBar),
			new PropertyMetadata(MeterDisplayType.CompressorSmall,
				(d, e) => ((CompressorMeterBar) d).OnDisplayTypePropertyChanged()));

		#endregion

		/// <summary>
		/// Stays null until InitialiseVisualHostInterface runs. Every change handler in this class
		/// calls through it without a null check.
		/// </summary>
		protected CompressorMeterBarVisualHostInterface m_barVisualHostInterface;

		public CompressorMeterBar()
		{
		}

		/// <summary>
		/// Builds the host interface and then has it create a MeterBarRenderer inside the wrapper.
		/// CreateBarRenderer makes that renderer the interface's mask update handler, so it must
		/// not be combined with AddBarMaskHandler on the same interface.
		/// </summary>
		protected void InitialiseHostedVisuals(VisualWrapper wrapper)
		{
			InitialiseVisualHostInterface();
			m_barVisualHostInterface.InitialiseHostedVisuals(wrapper);
		}

		/// <summary>
		/// This is the other way in: it supplies an existing handler instead of a hosted renderer.
		/// The host interface asserts that no handler was set before.
		/// </summary>
		protected void AddBarMaskHandler(IHandlesMeterBarUpdates handler)
		{
			InitialiseVisualHostInterface();
			m_barVisualHostInterface.SetMaskUpdateHandler(handler);
		}

		/// <summary>
		/// Each call subscribes the three lifecycle handlers again. It also replaces the interface
		/// with a new one built from the DisplayType current at that moment.
		/// </summary>
		private void InitialiseVisualHostInterface()
		{
			Loaded += OnLoad;
			Unloaded += OnUnload;
			IsVisibleChanged += OnIsVisibleChanged;

			m_barVisualHostInterface = new CompressorMeterBarVisualHostInterface(DisplayType);
		}

		/// <summary>
		/// A null or empty list collapses the bar and leaves the interface's previous info in
		/// place. Otherwise a copy of the list goes to the interface, which reads only the first
		/// entry, and the bar is shown again.
		/// </summary>
		private void OnSingleMeterBarsPropertyChanged()
		{
			if (SingleMeterBars == null || SingleMeterBars.Count == 0)
			{
				Visibility = Visibility.Collapsed;
				return;
			}

			m_barVisualHostInterface.SetMeterBarInfo(SingleMeterBars.ToArray());
			Visibility = Visibility.Visible;
		}

		public List<SingleMeterBarInfo> SingleMeterBars
		{
			get { return (List<SingleMeterBarInfo>) GetValue(SingleMeterBarsProperty); }
			set { SetValue(SingleMeterBarsProperty, value); }
		}


		public double PlotMaskLength
		{
			get { return (double) GetValue(PlotMaskLengthProperty); }
			set { SetValue(PlotMaskLengthProperty, value); }
		}


		public Orientation MeterOrientation
		{
			get { return (Orientation) GetValue(MeterOrientationProperty); }
			set { SetValue(MeterOrientationProperty, value); }
		}

		/// <summary>
		/// The orientation chooses whether width or height sets the mask length, and it sets the
		/// renderer's draw direction.
		/// </summary>
		protected virtual void OnMeterOrientationPropertyChanged()
		{
			m_barVisualHostInterface.SetOrientation(MeterOrientation);
		}

		public MeterDisplayType DisplayType
		{
			get { return (MeterDisplayType) GetValue(DisplayTypeProperty); }
			set { SetValue(DisplayTypeProperty, value); }
		}

		private void OnDisplayTypePropertyChanged()
		{
			m_barVisualHostInterface.SetMeterDisplayType(DisplayType);
		}

		/// <summary>
		/// The interface needs the new width and height before its next mask length is right. The
		/// brush is sent again on every resize.
		/// </summary>
		protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
		{
			base.OnRenderSizeChanged(sizeInfo);
			m_barVisualHostInterface.SetMeterDimensions(ActualWidth, ActualHeight);
			m_barVisualHostInterface.SetBarMaskBrush(GetFrozenBarBrush());
		}

		/// <summary>
		/// BackgroundBrush takes priority and Background is the fallback. The copy is frozen so it
		/// can be used on a thread other than the one that created it, because the interface
		/// applies it through its own dispatcher.
		/// </summary>
		private Brush GetFrozenBarBrush()
		{
			return (Brush) ((BackgroundBrush ?? Background).GetAsFrozen());
		}

		/// <summary>
		/// This passes IsLoaded, the actual state, rather than a constant, and OnUnload does the
		/// same.
		/// </summary>
		protected virtual void OnLoad(object sender, RoutedEventArgs e)
		{
			m_barVisualHostInterface.SetIsLoaded(IsLoaded);
		}

		protected virtual void OnUnload(object sender, RoutedEventArgs e)
		{
			m_barVisualHostInterface.SetIsLoaded(IsLoaded);
		}

		private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			m_barVisualHostInterface.SetIsVisible(IsVisible);
		}
	}
}
