/*
 * Colours a compressor meter bar's background using a brush that a CompressorMeterBarBrushBuilder
 * builds from three section colours and two break points, which default to -12 and -6. Break-point
 * changes, loading and orientation changes push settings into the builder. The builder's
 * BarBrushChanged event and render-size changes push its current brush to the hosted bar visual
 * through UpdateHostedVisualsBackgroundBrush. The event subscription is live only between OnLoad
 * and OnUnload.
 */
namespace PRIRORA.GUIFramework.Assigner.Meters;

using PRIRORA.MeterSlotsLib;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

/// <summary>
/// Interaction logic for BroadcastCompressorMeterBar.xaml
/// </summary>
public partial class BroadcastCompressorMeterBar : CompressorMeterBar
{
    // ================= Dependency Properties
    public static readonly DependencyProperty WarningColourChangePointProperty =
        DependencyProperty.Register("WarningColourChangePoint", typeof(double), typeof(BroadcastCompressorMeterBar),
            new PropertyMetadata(-12.0, (x, y) => ((BroadcastCompressorMeterBar)x).UpdateColoursAndBreakPoints()));

    /// <summary>
    /// Changing either break point re-sends all colours and both break points to the builder, not
    /// just the changed value.
    /// </summary>
    public static readonly DependencyProperty CautionColourChangePointProperty =
        DependencyProperty.Register("CautionColourChangePoint", typeof(double), typeof(BroadcastCompressorMeterBar),
            new PropertyMetadata(-6.0, (x, y) => ((BroadcastCompressorMeterBar)x).UpdateColoursAndBreakPoints()));


    /// <summary>
    /// The section colour properties have no change callback, so a new colour reaches the builder
    /// only when UpdateColoursAndBreakPoints next runs: on load, or when a break point changes.
    /// </summary>
    public static readonly DependencyProperty StableSectionColorProperty =
        DependencyProperty.Register("StableSectionColor", typeof(Color), typeof(BroadcastCompressorMeterBar),
            new PropertyMetadata(new Color()));

    public static readonly DependencyProperty CautionSectionColorProperty =
        DependencyProperty.Register("CautionSectionColor", typeof(Color), typeof(BroadcastCompressorMeterBar),
            new PropertyMetadata(new Color()));

    public static readonly DependencyProperty WarningSectionColorProperty =
        DependencyProperty.Register("WarningSectionColor", typeof(Color), typeof(BroadcastCompressorMeterBar),
            new PropertyMetadata(new Color()));

    public double WarningColourChangePoint
    {
        get { return (double)GetValue(WarningColourChangePointProperty); }
        set { SetValue(WarningColourChangePointProperty, value); }
    }

    public double CautionColourChangePoint
    {
        get { return (double)GetValue(CautionColourChangePointProperty); }
        set { SetValue(CautionColourChangePointProperty, value); }
    }

    public Color StableSectionColor
    {
        get { return (Color)GetValue(StableSectionColorProperty); }
        set { SetValue(StableSectionColorProperty, value); }
    }

    public Color CautionSectionColor
    {
        get { return (Color)GetValue(CautionSectionColorProperty); }
        set { SetValue(CautionSectionColorProperty, value); }
    }

    public Color WarningSectionColor
    {
        get { return (Color)GetValue(WarningSectionColorProperty); }
        set { SetValue(WarningSectionColorProperty, value); }
    }
    // ================ Dependency Properties End

    public BroadcastCompressorMeterBar()
    {
        InitializeComponent();
        InitialiseHostedVisuals(LevelBarVisual);
        // The builder is created once per instance, after InitializeComponent, using the
        // DisplayType the control holds at that point.
        m_sectionBrushBuilder = new CompressorMeterBarBrushBuilder(DisplayType);
    }

    protected override void OnLoad(object sender, RoutedEventArgs e)
    {
        base.OnLoad(sender, e);
        // Paired with the removal in OnUnload, so an unloaded bar no longer reacts to brush
        // rebuilds.
        m_sectionBrushBuilder.BarBrushChanged += OnBarBrushChanged;

        // Since we don't get any notification of these, 
        // ensure parallel setting here to ours
        UpdateColoursAndBreakPoints();
    }

    protected override void OnUnload(object sender, RoutedEventArgs e)
    {
        base.OnUnload(sender, e);
        m_sectionBrushBuilder.BarBrushChanged -= OnBarBrushChanged;
    }

    private void OnBarBrushChanged(object sender, EventArgs eventArgs)
    {
        UpdateHostedVisualsBackgroundBrush();
    }

    protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
    {
        base.OnRenderSizeChanged(sizeInfo);
        // Re-applies the builder's current brush after a resize, without asking the builder to
        // rebuild it.
        UpdateHostedVisualsBackgroundBrush();
    }

    protected override void OnMeterOrientationPropertyChanged()
    {
        // The builder receives the new orientation before the base handler runs.
        m_sectionBrushBuilder.SetOrientation(MeterOrientation);
        base.OnMeterOrientationPropertyChanged();
    }

    private void UpdateColoursAndBreakPoints()
    {
        // Colours go in warning, caution, stable order, followed by the warning and caution break
        // points.
        m_sectionBrushBuilder.UpdateBrushColors(WarningSectionColor, CautionSectionColor, StableSectionColor);
        m_sectionBrushBuilder.SetBreakPoints(WarningColourChangePoint, CautionColourChangePoint);
    }

    private void UpdateHostedVisualsBackgroundBrush()
    {
        // Hands the builder's current brush to the hosted bar visual as its background.
        m_barVisualHostInterface.SetBarBgndBrush(m_sectionBrushBuilder.GetBarBrush());
    }

    private readonly CompressorMeterBarBrushBuilder m_sectionBrushBuilder;
}
