/*
 * Shows a compressor's level as one colour filling a small meter, blending theme colours according
 * to the dB value read from a MeteredCompressorLevel. The first instance creates a static
 * DispatcherTimer that all instances share. Each instance subscribes to its Tick only while loaded
 * and visible, and every tick refreshes the level and recomputes MeterBackgroundBrush. Setting
 * SingleMeterBars binds the first bar to the level source, or collapses the control when the list
 * is null or empty. Changes to the off colour, de-esser mode or de-esser colour clear the last
 * drawn value, so the next fill is recomputed even if the level has not moved.
 */
namespace PRIRORA.GUIFramework.Assigner.Meters;

using DisplayUtils;
using MeterSlotsLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

using static DisplayUtils.MeterFormatConverter;

/// <summary>
/// Interaction logic for BroadcastOverviewCompressorMeter.xaml
/// </summary>
public partial class BroadcastOverviewCompressorMeter : UserControl
{
    #region Dependency properties

    /// <summary>
    /// Assigning a different list runs UpdateVisibility; adding or removing items in the same list
    /// instance raises no change here.
    /// </summary>
    public static readonly DependencyProperty SingleMeterBarsProperty =
        DependencyProperty.Register(nameof(SingleMeterBars), typeof(List<SingleMeterBarInfo>), typeof(BroadcastOverviewCompressorMeter),
            new PropertyMetadata((x, _) => ((BroadcastOverviewCompressorMeter)x).UpdateVisibility()));

    /// <summary>
    /// UpdateMeterFill writes a new SolidColorBrush here each time the displayed colour changes.
    /// </summary>
    public static readonly DependencyProperty MeterBackgroundBrushProperty =
        DependencyProperty.Register(nameof(MeterBackgroundBrush), typeof(SolidColorBrush), typeof(BroadcastOverviewCompressorMeter),
            new PropertyMetadata(null));

    /// <summary>
    /// Only a SolidColorBrush changes the fill; OnOffColourPropertyChanged ignores any other brush
    /// type and keeps the previous OffColour.
    /// </summary>
    public static readonly DependencyProperty OffColourBrushProperty =
        DependencyProperty.Register("OffColourBrush", typeof(Brush), typeof(BroadcastOverviewCompressorMeter),
            new PropertyMetadata(Brushes.Black, (x, _) => ((BroadcastOverviewCompressorMeter)x).OnOffColourPropertyChanged()));

    /// <summary>
    /// Stable, warning and caution colours have no callbacks, so they show up only on the next fill
    /// that passes the tolerance check.
    /// </summary>
    public static readonly DependencyProperty StableColourProperty =
        DependencyProperty.Register(nameof(StableColour), typeof(Color), typeof(BroadcastOverviewCompressorMeter), new PropertyMetadata(new Color()));

    public static readonly DependencyProperty WarningColourProperty =
        DependencyProperty.Register(nameof(WarningColour), typeof(Color), typeof(BroadcastOverviewCompressorMeter), new PropertyMetadata(new Color()));

    public static readonly DependencyProperty CautionColourProperty =
        DependencyProperty.Register(nameof(CautionColour), typeof(Color), typeof(BroadcastOverviewCompressorMeter), new PropertyMetadata(new Color()));

    public static readonly DependencyProperty DeEsserModeProperty =
        DependencyProperty.Register("DeEsserMode", typeof(bool), typeof(BroadcastOverviewCompressorMeter),
            new PropertyMetadata(false, (x, _) => ((BroadcastOverviewCompressorMeter)x).OnDeEsserModeChanged()));

    public static readonly DependencyProperty DeEsserModeBrushProperty =
        DependencyProperty.Register("DeEsserModeBrush", typeof(Brush), typeof(BroadcastOverviewCompressorMeter),
            new PropertyMetadata(Brushes.Transparent, (x, _) => ((BroadcastOverviewCompressorMeter)x).OnDeEsserModeBrushChanged()));

    public static readonly DependencyProperty ZoomModeProperty =
        DependencyProperty.Register(nameof(ZoomMode), typeof(bool), typeof(BroadcastOverviewCompressorMeter),
            new PropertyMetadata(false, (x, _) => ((BroadcastOverviewCompressorMeter)x).OnZoomModeChanged()));
    #endregion

    #region Public properties

    private MeteredCompressorLevel MeteredLevel { get => m_MeteredLevel; set => m_MeteredLevel = value; }

    /// Sets the visibility of the compressor based on the number of compressors and their enabled states
    private void UpdateVisibility()
    {
        // If there are no compressors visible - simply hide the meter
        if (SingleMeterBars == null || SingleMeterBars.Count == 0)
        {
            Visibility = Visibility.Collapsed;
            return;
        }

        // Only the first entry drives the level. Refresh runs before UpdateMeterFill so the fill
        // uses the new bar's value.
        MeteredLevel.MeterInfo = SingleMeterBars[0];
        MeteredLevel.Refresh();
        UpdateMeterFill();
        Visibility = Visibility.Visible;
    }

    /// <summary>
    /// Describes the bar/bars that are visualised. These should be ordered from top to bottom.
    /// </summary>
    public List<SingleMeterBarInfo> SingleMeterBars
    {
        get { return (List<SingleMeterBarInfo>)GetValue(SingleMeterBarsProperty); }
        set { SetValue(SingleMeterBarsProperty, value); }
    }

    public SolidColorBrush MeterBackgroundBrush
    {
        get { return (SolidColorBrush)GetValue(MeterBackgroundBrushProperty); }
        set { SetValue(MeterBackgroundBrushProperty, value); }
    }

    /// <summary>
    /// This is the "off" level brush. It should not be black and should reflect either specifications or theme.
    /// </summary>
    public Brush OffColourBrush
    {
        get { return (Brush)GetValue(OffColourBrushProperty); }
        set { SetValue(OffColourBrushProperty, value); }
    }

    private void OnOffColourPropertyChanged()
    {
        SolidColorBrush solidColour = OffColourBrush as SolidColorBrush;
        if (solidColour == null)
        {
            return;
        }

        OffColour = solidColour.Color;
        // NaN makes the tolerance check in UpdateMeterFill fail, because any comparison with NaN
        // is false, so the fill is recomputed.
        m_prevDisplayValue = double.NaN;
        UpdateMeterFill();
    }

    private Color OffColour { get => m_offColour; set => m_offColour = value; }

    public Color StableColour
    {
        get { return (Color)GetValue(StableColourProperty); }
        set { SetValue(StableColourProperty, value); }
    }

    public Color WarningColour
    {
        get { return (Color)GetValue(WarningColourProperty); }
        set { SetValue(WarningColourProperty, value); }
    }

    public Color CautionColour
    {
        get { return (Color)GetValue(CautionColourProperty); }
        set { SetValue(CautionColourProperty, value); }
    }

    public bool DeEsserMode
    {
        get { return (bool)GetValue(DeEsserModeProperty); }
        set { SetValue(DeEsserModeProperty, value); }
    }

    private void OnDeEsserModeChanged()
    {
        m_prevDisplayValue = double.NaN;
        UpdateMeterFill();
    }

    public Brush DeEsserModeBrush
    {
        get { return (Brush)GetValue(DeEsserModeBrushProperty); }
        set { SetValue(DeEsserModeBrushProperty, value); }
    }

    private void OnDeEsserModeBrushChanged()
    {
        SolidColorBrush solidColour = DeEsserModeBrush as SolidColorBrush;
        if (solidColour == null)
        {
            return;
        }

        DeEsserColour = solidColour.Color;

        // DeEsserColour is read only in de-esser mode, so a redraw is forced only then.
        if (DeEsserMode)
        {
            m_prevDisplayValue = double.NaN;
            UpdateMeterFill();
        }
    }

    private Color DeEsserColour { get => m_deEsserColour; set => m_deEsserColour = value; }

    public bool ZoomMode
    {
        get { return (bool)GetValue(ZoomModeProperty); }
        set { SetValue(ZoomModeProperty, value); }
    }

    #endregion

    private void OnZoomModeChanged()
    {
        // Zoom mode doubles both sides, from 11 by 9 to 22 by 18.
        Height = ZoomMode ? CompressorMeterZoomModeHeight : CompressorMeterHeight;
        Width = ZoomMode ? CompressorMeterZoomModeWidth : CompressorMeterWidth;
    }

    protected const MeterDisplayType DisplayType = MeterDisplayType.CompressorSmall;

    private const double DefaultDisplayDbVal = 0;
    private const double CompressorMeterHeight = 11;
    private const double CompressorMeterZoomModeHeight = 22;
    private const double CompressorMeterWidth = 9;
    private const double CompressorMeterZoomModeWidth = 18;
    /// <summary>
    /// These constants bound the three 6 dB colour bands: -18 to -12, -12 to -6, and -6 to 0.
    /// </summary>
    private const double MinimumDisplayDb = -18;
    private const double CautionToWarningDb = -12;
    private const double WarningToStableDb = -6;
    private const double ColourSectionSpanDb = 6;
    /// <summary>
    /// Static, so one timer serves every instance; each visible instance adds its own Tick handler.
    /// </summary>
    private static System.Windows.Threading.DispatcherTimer s_refreshTimer;
    /// <summary>
    /// Starting at NaN guarantees that the first UpdateMeterFill draws.
    /// </summary>
    private double m_prevDisplayValue = double.NaN;

    public BroadcastOverviewCompressorMeter()
    {
        InitializeComponent();
        Height = CompressorMeterHeight;
        Width = CompressorMeterWidth;
        MeteredLevel = new MeteredCompressorLevel(DefaultDisplayDbVal, DisplayType);

        // Only the first constructed instance creates the timer, enabled at once with an interval
        // of MeterSettings.MeterUpdateMs.
        if (s_refreshTimer == null)
        {
            s_refreshTimer = new System.Windows.Threading.DispatcherTimer(
                System.Windows.Threading.DispatcherPriority.Send)
            {
                Interval = TimeSpan.FromMilliseconds(MeterSettings.MeterUpdateMs),
                IsEnabled = true
            };
        }

        Loaded += OnLoad;
        Unloaded += OnUnload;
        IsVisibleChanged += OnIsVisibleChanged;
    }

    private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (IsVisible)
        {
            MeteredLevel.Refresh();
            UpdateMeterFill();
            if (s_refreshTimer != null)
            {
                // Removing before adding keeps exactly one subscription, even if this handler runs
                // again while already subscribed.
                s_refreshTimer.Tick -= S_refreshTimer_Tick;
                s_refreshTimer.Tick += S_refreshTimer_Tick;
            }
        }
        else if (s_refreshTimer != null)
        {
            // Hidden meters drop out of the shared tick, so they do no refresh work.
            s_refreshTimer.Tick -= S_refreshTimer_Tick;
        }
    }

    protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
    {
        base.OnRenderSizeChanged(sizeInfo);
        UpdateMeterFill();
    }

    private void S_refreshTimer_Tick(object sender, EventArgs e)
    {
        MeteredLevel.Refresh();
        UpdateMeterFill();
    }

    private void UpdateMeterFill()
    {
        double currentDecibelLevel = MeteredLevel.DecibelLevel;
        // Changes under 0.1 dB are skipped so a steady level does not allocate a new brush on
        // every tick.
        if (Math.Abs(currentDecibelLevel - m_prevDisplayValue) < m_fComparisonTolerance)
        {
            return;
        }

        m_prevDisplayValue = currentDecibelLevel;

        Color colour = new Color();

        if (DeEsserMode)
        {
            // De-esser colour distribution:
            // 0dB - 100% OffColour
            // -18dB - 100% DeEsserColour

            double clampedValue = Math.Max(MinimumDisplayDb, Math.Min(currentDecibelLevel, 0.0));
            // For example, -9 dB gives 1 - (-9 + 18) / 18 = 0.5, halfway between OffColour and
            // DeEsserColour; 0 dB gives 0 and -18 dB gives 1.
            double normalisedValue = 1.0 - (clampedValue - MinimumDisplayDb) / -MinimumDisplayDb;

            // Since normalisedValue lies in 0..1, each channel stays between the two source
            // channels; the byte cast truncates the fraction.
            colour.R = (byte)(OffColour.R + ((DeEsserColour.R - OffColour.R) * normalisedValue));
            colour.G = (byte)(OffColour.G + ((DeEsserColour.G - OffColour.G) * normalisedValue));
            colour.B = (byte)(OffColour.B + ((DeEsserColour.B - OffColour.B) * normalisedValue));
        }
        else
        {
            // Colour distribution:
            // -18dB - 100% Caution Colour
            // -12dB - 100% Warning Colour
            // -6dB - 100% Stable Colour
            // 0dB - 100% Off Colour
            double clampedValue = Math.Max(MinimumDisplayDb, Math.Min(currentDecibelLevel, 0.0));

            // At -18 dB or below, CautionColour is used as is, with no blending.
            if (clampedValue <= MinimumDisplayDb)
            {
                colour = CautionColour;
            }
            else if (clampedValue < CautionToWarningDb)
            {
                // For example, -15 dB gives (-15 + 18) / 6 = 0.5, halfway from CautionColour to
                // WarningColour.
                double normalisedValue = (clampedValue - MinimumDisplayDb) / ColourSectionSpanDb;

                colour.R = (byte)(CautionColour.R + ((WarningColour.R - CautionColour.R) * normalisedValue));
                colour.G = (byte)(CautionColour.G + ((WarningColour.G - CautionColour.G) * normalisedValue));
                colour.B = (byte)(CautionColour.B + ((WarningColour.B - CautionColour.B) * normalisedValue));
            }
            else if (clampedValue < WarningToStableDb)
            {
                // For example, -9 dB gives (-9 + 12) / 6 = 0.5, halfway from WarningColour to
                // StableColour.
                double normalisedValue = (clampedValue - CautionToWarningDb) / ColourSectionSpanDb;

                colour.R = (byte)(WarningColour.R + ((StableColour.R - WarningColour.R) * normalisedValue));
                colour.G = (byte)(WarningColour.G + ((StableColour.G - WarningColour.G) * normalisedValue));
                colour.B = (byte)(WarningColour.B + ((StableColour.B - WarningColour.B) * normalisedValue));
            }
            else
            {
                // The blend is inverted so -6 dB gives 1 (StableColour) and 0 dB gives 0
                // (OffColour); -3 dB gives 0.5.
                double normalisedValue = 1.0 - (clampedValue - WarningToStableDb) / ColourSectionSpanDb;

                colour.R = (byte)(OffColour.R + ((StableColour.R - OffColour.R) * normalisedValue));
                colour.G = (byte)(OffColour.G + ((StableColour.G - OffColour.G) * normalisedValue));
                colour.B = (byte)(OffColour.B + ((StableColour.B - OffColour.B) * normalisedValue));
            }
        }

        // Alpha is forced opaque: the blended branches start from new Color(), whose alpha is 0,
        // and the caution branch would otherwise keep CautionColour's own alpha.
        colour.A = 255;
        MeterBackgroundBrush = new SolidColorBrush(colour);
    }

    protected virtual void OnLoad(object sender, RoutedEventArgs e)
    {
        // When the control loads hidden it does not subscribe here; OnIsVisibleChanged subscribes
        // once it becomes visible.
        if (IsVisible)
        {
            MeteredLevel.Refresh();
            UpdateMeterFill();
            if (s_refreshTimer != null)
            {
                s_refreshTimer.Tick -= S_refreshTimer_Tick;
                s_refreshTimer.Tick += S_refreshTimer_Tick;
            }
        }
    }

    private void OnUnload(object sender, RoutedEventArgs e)
    {
        if (s_refreshTimer != null)
        {
            // The static timer's Tick holds a delegate to this instance, so unsubscribing on
            // unload stops ticks from reaching a control that has left the tree.
            s_refreshTimer.Tick -= S_refreshTimer_Tick;
        }
    }

    private MeteredCompressorLevel m_MeteredLevel;
    private Color m_offColour;
    private Color m_deEsserColour;
    /// <summary>
    /// Minimum change in dB that UpdateMeterFill needs before it builds a new brush.
    /// </summary>
    private const double m_fComparisonTolerance = 0.1;
}
