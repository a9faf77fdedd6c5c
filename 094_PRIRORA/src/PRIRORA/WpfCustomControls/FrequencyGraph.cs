/*
 * Draws a grid over the base Graph: a horizontal centre axis, a vertical line at each interior
 * frequency placed on a base-2 log scale, optional labels above and below those lines, and a
 * y-axis scale mirrored about the centre. The log scale's endpoints are cached by UpdateLogScale
 * whenever Frequencies is assigned, and GetFrequencyX uses them to map a frequency into the width
 * left after reserving PlotThumbSize. Lines are drawn with the pen built in OnGraphBrushChanged,
 * and most coordinates are inset by ThumbOffset, half the thumb size.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using PRIRORA.DisplayUtils;

#endregion

namespace PRIRORA.WpfCustomControls
{
  public class FrequencyGraph : Graph
  {
    public const int DefaultPlotThumbSize = 22;

    public const double DefaultScaleRange = 20.0;
    public const double DefaultMinFrequency = 20.0;
    public const double DefaultMaxFrequency = 20000.0;

    /// <summary>
    /// The first and last entries (20 and 20000) set the ends of the scale; only the ten entries
    /// between them get lines and labels.
    /// </summary>
    private static readonly FrequencyList s_defaultFrequencies = new FrequencyList {List=new double[] {20, 31.5, 63, 125, 250, 500, 1000, 2000, 4000, 8000, 16000, 20000}.Select(d=>new Frequency(d)).ToList()};

    /// <summary>
    /// Only assigning a new FrequencyList runs UpdateLogScale; changing the entries of the current
    /// list leaves the cached scale stale.
    /// </summary>
    public static readonly DependencyProperty FrequenciesProperty =
      DependencyProperty.Register("Frequencies", typeof (FrequencyList), typeof (FrequencyGraph), new FrameworkPropertyMetadata(s_defaultFrequencies, FrameworkPropertyMetadataOptions.AffectsRender, (o, args) => ((FrequencyGraph)o).UpdateLogScale()));

    public static readonly DependencyProperty YAxisScaleRangeProperty =
      DependencyProperty.Register("YAxisScaleRange", typeof(double), typeof(FrequencyGraph), new FrameworkPropertyMetadata(DefaultScaleRange, FrameworkPropertyMetadataOptions.AffectsRender));

    public static readonly DependencyProperty YAxisScaleMarkCountProperty =
      DependencyProperty.Register("YAxisScaleMarkCount", typeof(double), typeof(FrequencyGraph), new FrameworkPropertyMetadata(10.0, FrameworkPropertyMetadataOptions.AffectsRender));

    public static readonly DependencyProperty PlotThumbSizeProperty =
      DependencyProperty.Register("PlotThumbSize", typeof (int), typeof (FrequencyGraph), new FrameworkPropertyMetadata(DefaultPlotThumbSize, FrameworkPropertyMetadataOptions.AffectsRender));

    public static readonly DependencyProperty ShowYAxisScaleLinesProperty =
      DependencyProperty.Register("ShowYAxisScaleLines", typeof (bool), typeof (FrequencyGraph), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

    public static readonly DependencyProperty ShowCentreAxisProperty =
     DependencyProperty.Register("ShowCentreAxis", typeof(bool), typeof(FrequencyGraph), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender));

    public static readonly DependencyProperty ShowTopScaleProperty =
     DependencyProperty.Register("ShowTopScale", typeof(bool), typeof(FrequencyGraph), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender));

    public static readonly DependencyProperty ShowBottomScaleProperty =
     DependencyProperty.Register("ShowBottomScale", typeof(bool), typeof(FrequencyGraph), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender));

    public static readonly DependencyProperty ShowLeftScaleProperty =
     DependencyProperty.Register("ShowLeftScale", typeof(bool), typeof(FrequencyGraph), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender));

    public static readonly DependencyProperty ShowRightScaleProperty =
     DependencyProperty.Register("ShowRightScale", typeof(bool), typeof(FrequencyGraph), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender));

    public static readonly DependencyProperty FontFamilyProperty =
      DependencyProperty.Register("FontFamily", typeof (FontFamily), typeof (FrequencyGraph), new PropertyMetadata(new FontFamily("Arial")));

    public static readonly DependencyProperty FontSizeProperty =
      DependencyProperty.Register("FontSize", typeof (double), typeof (FrequencyGraph), new PropertyMetadata(10.0));

    public FrequencyList Frequencies
    {
      get { return (FrequencyList) GetValue(FrequenciesProperty); }
      set { SetValue(FrequenciesProperty, value); }
    }

    public double YAxisScaleRange
    {
      get { return (double)GetValue(YAxisScaleRangeProperty); }
      set { SetValue(YAxisScaleRangeProperty, value); }
    }

    public double YAxisScaleMarkCount
    {
      get { return (double)GetValue(YAxisScaleMarkCountProperty); }
      set { SetValue(YAxisScaleMarkCountProperty, value); }
    }
    public int PlotThumbSize
    {
      get { return (int)GetValue(PlotThumbSizeProperty); }
      set { SetValue(PlotThumbSizeProperty, value); }
    }

    public bool ShowYAxisScaleLines
    {
      get { return (bool)GetValue(ShowYAxisScaleLinesProperty); }
      set { SetValue(ShowYAxisScaleLinesProperty, value); }
    }

    public bool ShowCentreAxis
    {
      get { return (bool) GetValue(ShowCentreAxisProperty); }
      set { SetValue(ShowCentreAxisProperty, value); }
    }

    public bool ShowTopScale
    {
      get { return (bool) GetValue(ShowTopScaleProperty); }
      set { SetValue(ShowTopScaleProperty, value); }
    }

    public bool ShowBottomScale
    {
      get { return (bool) GetValue(ShowBottomScaleProperty); }
      set { SetValue(ShowBottomScaleProperty, value); }
    }

    public bool ShowLeftScale
    {
      get { return (bool)GetValue(ShowLeftScaleProperty); }
      set { SetValue(ShowLeftScaleProperty, value); }
    }

    public bool ShowRightScale
    {
      get { return (bool)GetValue(ShowRightScaleProperty); }
      set { SetValue(ShowRightScaleProperty, value); }
    }

    public FontFamily FontFamily
    {
      get { return (FontFamily) GetValue(FontFamilyProperty); }
      set { SetValue(FontFamilyProperty, value); }
    }

    public double FontSize
    {
      get { return (double) GetValue(FontSizeProperty); }
      set { SetValue(FontSizeProperty, value); }
    }

    public FrequencyGraph()
    {
      // WPF does not run the changed callback for a default value, so the cache is filled here for
      // the default frequency list.
      UpdateLogScale();
    }

    private double MinFrequency
    {
      // Takes the first entry, so the list is expected in ascending order; an empty list gives 0.
      get { return ValidFrequencies.Select(f => f.Value).FirstOrDefault(); }
    }

    private double MaxFrequency
    {
      get { return ValidFrequencies.Select(f => f.Value).LastOrDefault(); }
    }

    private double ThumbOffset
    {
      // Half the thumb rounded down, e.g. 22 gives 11 and 21 gives 10.
      get { return (int) Math.Floor(PlotThumbSize / 2.0); }
    }

    private IEnumerable<Frequency> ValidFrequencies
    {
      get
      {
        var validFrequencies = Frequencies.List;
        // A null list is treated as empty.
        return validFrequencies ?? Enumerable.Empty<Frequency>();
      }
    }

    private IEnumerable<Frequency> LabelledFrequencies
    {
      get
      {
        // With the twelve default entries this skips 20 and 20000 and yields the ten from 31.5 to
        // 16000.
        if (Frequencies.List == null || Frequencies.List.Count <= 2)
          return Enumerable.Empty<Frequency>();
        // Drop the first and last entries
        return Frequencies.List.Skip(1).Take(Frequencies.List.Count - 2);
      }
    }

    // These are cached when Frequencies changes and used when rendering
    private double logMinFrequency;
    private double logRange;

    private void UpdateLogScale()
    {
      // With the defaults, log2(20) ≈ 4.32 and log2(20000) ≈ 14.29, so logRange ≈ 9.97.
      logMinFrequency = Math.Log(MinFrequency, 2);
      logRange = Math.Log(MaxFrequency, 2) - Math.Log(MinFrequency, 2);
    }

    private Pen pen;

    protected override void OnGraphBrushChanged()
    {
      // The brush is cloned so the opacity change does not touch the shared GraphBrush and still
      // works if that brush is frozen.
      var brush = GraphBrush.Clone();
      brush.Opacity = 0.7;
      this.pen = new Pen(brush, 1);
      this.pen.Freeze();
    }

    private double GetFrequencyX(Frequency frequency)
    {
      // Maps a frequency into 0 to ActualWidth − PlotThumbSize; callers add ThumbOffset. For
      // example, with width 522 and thumb 22 the span is 500, and 1000 Hz gives (9.97 − 4.32) /
      // 9.97 × 500 ≈ 283.
      return (Math.Log(frequency.Value, 2) - logMinFrequency) * (ActualWidth - PlotThumbSize) / logRange;
    }

    private FormattedText CreateFormattedText(object text, TextAlignment alignment)
    {
      // A missing font family or one with no typefaces gives null, and every caller then skips
      // drawing that text.
      var typeface = FontFamily == null ? null : FontFamily.GetTypefaces().FirstOrDefault();
      if(typeface == null)
        return null;
      // Get dpi
      var dpi = VisualTreeHelper.GetDpi(this);
      // The text is always white and uses the invariant culture; PixelsPerDip scales it for the
      // monitor's DPI.
      FormattedText formattedText = new FormattedText(text.ToString(), CultureInfo.InvariantCulture, FlowDirection.LeftToRight,
                                                      typeface, FontSize, Brushes.White, dpi.PixelsPerDip);
      formattedText.TextAlignment = alignment;

      return formattedText;
    }

    protected override void OnRender(DrawingContext drawingContext)
    {
      base.OnRender(drawingContext);

      // The guidelines snap only the centre axis and the frequency lines to device pixels; the
      // y-axis scale is drawn after Pop without them.
      drawingContext.PushGuidelineSet(CreateGuidelineSet());

      if (ShowCentreAxis)
        DrawCentreAxis(drawingContext);
      DrawFrequencyLines(drawingContext);

      drawingContext.Pop();

      DrawYAxisScale(drawingContext);
    }

    private GuidelineSet CreateGuidelineSet()
    {
      var ha = ThumbOffset;
      // Guidelines sit half a pen width past each line position; 1.0 is used while no pen exists
      // yet.
      var max = pen == null ? 1.0 : pen.Thickness / 2.0;

      var guidelineSet = new GuidelineSet();
      guidelineSet.GuidelinesX.Add(ha + max);
      guidelineSet.GuidelinesX.Add(ActualWidth - ha + max);
      guidelineSet.GuidelinesY.Add(ActualHeight / 2 + max);

      // Every frequency, including the two ends, gets a guideline at the same x at which its line
      // is drawn.
      var points = ValidFrequencies.Select(GetFrequencyX).Select(x => x + ha + max);
      foreach (var x in points)
      {
        guidelineSet.GuidelinesX.Add(x);
      }

      guidelineSet.GuidelinesY.Add(max);
      guidelineSet.GuidelinesY.Add(ActualHeight + max);
      return guidelineSet;
    }

    private void DrawCentreAxis(DrawingContext drawingContext)
    {
      var ha = ThumbOffset;
      var y = ActualHeight / 2;
      drawingContext.DrawLine(pen, new Point(ha, y), new Point(ActualWidth - ha, y));
    }

    private void DrawFrequencyLines(DrawingContext drawingContext)
    {
      var ha = ThumbOffset;
      // The two outer frequencies only define the ends of the scale and get no line.
      foreach (var frequency in LabelledFrequencies)
      {
        var widthPoint = GetFrequencyX(frequency);
        var x = widthPoint + ha;
        drawingContext.DrawLine(pen, new Point(x, 0), new Point(x, ActualHeight));
        if (ShowTopScale || ShowBottomScale)
        {
          DrawFrequencyLabel(drawingContext, frequency, widthPoint);
        }
      }
    }

    private void DrawFrequencyLabel(DrawingContext drawingContext, Frequency value, double widthPoint)
    {
      // Values below 1000 print as they are (31.5 gives "31.5"); larger ones are divided by 1000
      // and rounded to a whole number with a literal k (16000 gives "16k").
      var text = value.Value < 1000 ? value.Value.ToString(CultureInfo.InvariantCulture) : (value.Value / 1000).ToString("0k");
      var formattedText = CreateFormattedText(text, TextAlignment.Right);

      if (formattedText != null)
      {
        var ha = ThumbOffset;
        // Despite its name, y is the horizontal position. With right alignment the label ends 4 px
        // left of its line.
        var y = widthPoint + ha - 4;
        if (ShowTopScale)
        {
          drawingContext.DrawText(formattedText, new Point(y, ha - 10));
        }
        if (ShowBottomScale)
        {
          drawingContext.DrawText(formattedText, new Point(y, ActualHeight - ha));
        }
      }
    }

    private void DrawYAxisScale(DrawingContext drawingContext)
    {
      // A zero or negative range draws no scale, which also avoids dividing by zero below.
      if (YAxisScaleRange <= 0)
        return;

      var ha = ThumbOffset;
      // Pixels per scale unit across both halves, e.g. height 311 with offset 11 and range 20
      // gives 300 / 40 = 7.5.
      var scale = (ActualHeight - ha) / (YAxisScaleRange * 2);
      // Ranges of 100 or more have wider labels, so the left scale starts further in.
      var x = YAxisScaleRange >= 100 ? ha * 1.75 : ha;
      var centreY = ActualHeight / 2;
      // With the defaults of 20 and 10 marks, labels run 2, 4, … 20 above and below the centre.
      var increment = YAxisScaleRange / YAxisScaleMarkCount;

      for (var i = increment; i <= YAxisScaleRange; i += increment)
      {
        var offset = i * scale;
        var formattedText = CreateFormattedText(i, TextAlignment.Right);
        if (formattedText != null)
        {
          // Y-axis lines
          if (ShowYAxisScaleLines && i <= YAxisScaleRange - increment)
          {
            drawingContext.DrawLine(pen, new Point(x, centreY - offset + formattedText.Height / 2), new Point(ActualWidth - ha, centreY - offset + formattedText.Height / 2));
            drawingContext.DrawLine(pen, new Point(x, centreY + offset - formattedText.Height / 2), new Point(ActualWidth - ha, centreY + offset - formattedText.Height / 2));
          }

          // Left scale texts
          if (ShowLeftScale)
          {
            drawingContext.DrawText(formattedText, new Point(x, centreY - offset));
            drawingContext.DrawText(formattedText, new Point(x, centreY + offset - formattedText.Height));
          }

          // Right scale texts
          formattedText.TextAlignment = TextAlignment.Left;
          if (ShowRightScale)
          {
            drawingContext.DrawText(formattedText, new Point(ActualWidth - x, centreY - offset));
            drawingContext.DrawText(formattedText, new Point(ActualWidth - x, centreY + offset - formattedText.Height));
          }
        }
      }
    }
  }
}
