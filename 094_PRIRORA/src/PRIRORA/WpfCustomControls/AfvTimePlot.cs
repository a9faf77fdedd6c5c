/*
 * Draws an AFV time graph as WPF shapes: a solid polyline through the parameter points of an
 * AfvTimeGraphCalc, two dashed guide lines and two triangle arrows, all in one Grid that becomes
 * the control's content. Stroke, thickness and triangle fill are bound to the plot's own
 * properties, so code only has to recompute geometry. Geometry is rebuilt in two steps.
 * PlotUpdated sizes the triangles from ArrowSize and StrokeThickness, and DoUpdateLine clears and
 * refills the polylines and moves the big triangle from the current calc's points. Changes to
 * ArrowSize, GraphCalc, render size and stroke thickness re-run PlotUpdated, call the base
 * UpdateLine handler, or both; the current calc's PlotDataChanged event also drives UpdateLine.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using PRIRORA.DisplayUtils.Graphs;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Collections;
using PRIRORA.UtilsLib.Ranges;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// A plot that is based on the AFV standard time measurements (Attack 10%, Full Value, Doesn't drop under).
    /// </summary>
    public class AfvTimePlot : Plot
    {
      public AfvTimePlot()
         : base()
      {
         // Runs first so the triangles have points before any size change; the triangle fields
         // already exist here because field initializers run before the constructor body.
         PlotUpdated();

         Shape[] shapesWithStroke = new Shape[]
         {
            m_attack10,
            m_doesntDropUnder,
            m_miniTriangle,
            m_bigTriangle,
            m_plotPolyline,
         };
         // Because these are bindings and not copies, later changes to PlotStroke or
         // StrokeThickness restyle every line and triangle with no code here.
         foreach (Shape shape in shapesWithStroke)
         {
            shape.SetBinding(Shape.StrokeProperty, new Binding()
            {
               Source = this,
               Path = new PropertyPath(Plot.PlotStrokeProperty),
            });

            shape.SetBinding(Shape.StrokeThicknessProperty, new Binding()
            {
               Source = this,
               Path = new PropertyPath(Plot.StrokeThicknessProperty),
            });
         }

         Polygon[] shapesWithBackground = new Polygon[]
         {
            m_miniTriangle,
            m_bigTriangle,
         };
         foreach (Polygon shape in shapesWithBackground)
         {
            // Both arrows are filled with the control's Background, so they show as outlines over
            // the background colour.
            shape.SetBinding(Shape.FillProperty, new Binding()
            {
               Source = this,
               Path = new PropertyPath(Control.BackgroundProperty),
            });
         }

         // The Grid stacks children in the order they are added, so the data polyline, added last,
         // is drawn over the guide lines and arrows.
         Grid plot = new Grid();
         plot.Children.Add(m_attack10);
         plot.Children.Add(m_doesntDropUnder);
         plot.Children.Add(m_miniTriangle);
         plot.Children.Add(m_bigTriangle);
         plot.Children.Add(m_plotPolyline);
         Content = plot;
      }

      #region Values

      private readonly Polyline m_plotPolyline    = CreatePolyline();
      /// <summary>
      /// The Attack 10% and Doesn't Drop Under guide lines are the dashed ones; the data line is
      /// solid.
      /// </summary>
      private readonly Polyline m_attack10        = CreatePolyline(true);
      private readonly Polyline m_doesntDropUnder = CreatePolyline(true);

      /// <summary>
      /// Upward arrow; PlotUpdated gives it a fixed negative left margin, and vertical centring
      /// puts it at mid-height.
      /// </summary>
      private readonly Polygon m_miniTriangle = new Polygon()
      {
         VerticalAlignment = System.Windows.VerticalAlignment.Center,
         HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
      };

      /// <summary>
      /// Downward arrow; DoUpdateLine moves its left margin so it sits over the attack-time x.
      /// </summary>
      private readonly Polygon m_bigTriangle = new Polygon()
      {
         VerticalAlignment = System.Windows.VerticalAlignment.Center,
         HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
      };

      /// <summary>
      /// The size of the arrows in Attack 10% and Doesn't Drop Under.
      /// </summary>
      public static readonly DependencyProperty ArrowSizeProperty = DependencyProperty.Register("ArrowSize",
         typeof(double), typeof(AfvTimePlot), new PropertyMetadata(13.0, delegate(DependencyObject d, DependencyPropertyChangedEventArgs args)
         {
            AfvTimePlot plot = (AfvTimePlot)d;
            plot.PlotUpdated();

            // The sender is null because the base handler is called directly here, not raised
            // through an event.
            plot.UpdateLine(null, EventArgs.Empty);
         }));

      /// <summary>
      /// The graph calc for this plot.
      /// </summary>
      public static readonly DependencyProperty GraphCalcProperty = DependencyProperty.Register("GraphCalc",
         typeof(AfvTimeGraphCalc), typeof(AfvTimePlot), new PropertyMetadata(null, delegate(DependencyObject d, DependencyPropertyChangedEventArgs args)
         {
            AfvTimePlot plot      = (AfvTimePlot)d;
            AfvTimeGraphCalc last = args.OldValue as AfvTimeGraphCalc;
            if (last != null)
            {
               // Detaching from the old calc stops it from triggering redraws of this plot and
               // from keeping the plot reachable through its event.
               last.PlotDataChanged -= plot.UpdateLine;
            }

            AfvTimeGraphCalc cur = plot.GraphCalc;
            if(cur != null)
            {
               cur.PlotDataChanged += plot.UpdateLine;
            }

            // Redraws straight away, so a new or cleared calc shows without waiting for its first
            // data change.
            plot.UpdateLine(null, EventArgs.Empty);
         }));

      /// <summary>
      /// The size of the arrows in Attack 10% and Doesn't Drop Under.
      /// </summary>
      public double ArrowSize
      {
         get { return (double)GetValue(ArrowSizeProperty); }
         set { SetValue(ArrowSizeProperty, value); }
      }

      /// <summary>
      /// The graph calc for this plot.
      /// </summary>
      public AfvTimeGraphCalc GraphCalc
      {
         get { return (AfvTimeGraphCalc)GetValue(GraphCalcProperty); }
         set { SetValue(GraphCalcProperty, value); }
      }
      
      #endregion // Values

      #region Private Methods

      private static Polyline CreatePolyline(bool dashed = false)
      {
         // Each polyline gets its own Points collection, which DoUpdateLine clears and refills in
         // place.
         Polyline polyline = new Polyline()
         {
            StrokeStartLineCap = PenLineCap.Round,
            StrokeEndLineCap   = PenLineCap.Round,
            StrokeLineJoin     = PenLineJoin.Round,
            Points             = new PointCollection(),
         };

         if (dashed)
         {
            // WPF measures dash lengths in multiples of the stroke thickness, so this is a dash of
            // 7 thicknesses followed by a gap of 4.
            polyline.StrokeDashArray = new DoubleCollection { 7, 4 };
         }

         return polyline;
      }
      
      private void PlotUpdated()
      {
         // Points are inset by half the stroke so the stroked outline stays inside an
         // ArrowSize-by-ArrowSize box; e.g. ArrowSize 13 and thickness 2 give the mini triangle
         // (1,12), (6.5,1), (12,12).
         double halfStroke = StrokeThickness * 0.5;
         m_miniTriangle.Points = new PointCollection
         {
            new Point(halfStroke, ArrowSize - halfStroke),
            new Point(ArrowSize * 0.5, halfStroke),
            new Point(ArrowSize - halfStroke, ArrowSize - halfStroke),
         };
         // Shifting left by half the arrow width puts the apex, at ArrowSize/2 inside the box, on
         // x = 0, the plot's left edge.
         m_miniTriangle.Margin = new Thickness(-ArrowSize * 0.5, 0, 0, 0);

         // Same box with the apex at the bottom, giving a downward arrow.
         m_bigTriangle.Points = new PointCollection
         {
            new Point(halfStroke, halfStroke),
            new Point(ArrowSize - halfStroke, halfStroke),
            new Point(ArrowSize * 0.5, ArrowSize - halfStroke),
         };
      }

      protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
      {
         base.OnRenderSizeChanged(sizeInfo);
         // All shape positions are scaled from ActualWidth and ActualHeight, so a resize re-runs
         // both geometry steps.
         PlotUpdated();
         UpdateLine(this, EventArgs.Empty);
      }

      protected override void OnStrokeThicknessChanged()
      {
         // A new thickness changes the half-stroke insets and offsets, so both steps re-run.
         PlotUpdated();
         UpdateLine(this, EventArgs.Empty);
      }

      private double GetXPosition(double normalX)
      {
         // Floors the scaled value, adds half the stroke, then clamps to the width; e.g. width
         // 200, normalX 0.5 and thickness 1 give 100.5, so a one-unit stroke centred there covers
         // exactly pixel column 100.
         return RangeLimitHelper.RangeLimit((Math.Floor(ActualWidth * normalX) + StrokeThickness * 0.5), 0, ActualWidth);
      }

      private double GetYPosition(double normalY)
      {
         // Y is flipped because screen y grows downward: normalY 1 maps to the top and 0 to the
         // bottom; e.g. height 100, normalY 0 and thickness 2 give 101, which is clamped to 100.
         return RangeLimitHelper.RangeLimit((Math.Floor(ActualHeight * (1 - normalY)) + StrokeThickness * 0.5), 0, ActualHeight);
      }

      private Point GetParameterPoint(AfvTimeGraphCalc.Parameter parameter, AfvTimeGraphCalc msm)
      {
         // The calc supplies the horizontal fraction and the parameter its own vertical fraction;
         // both then go through the floor, half-stroke and clamp steps above.
         return new Point(GetXPosition(msm.GetXPosition(parameter)), GetYPosition(parameter.ToYPosition()));
      }
      
      #endregion // Private Methods

      #region Plot Implementation

      protected override bool DoUpdateLine()
      {
         // All three polylines are emptied first, so with no calc they stay empty and show no
         // stale points.
         m_plotPolyline.Points.Clear();
         m_attack10.Points.Clear();
         m_doesntDropUnder.Points.Clear();
         AfvTimeGraphCalc msm = GraphCalc;
         if (msm != null)
         {
            // ToDictionary throws if AllParameters yields the same parameter twice, and the
            // lookups below throw if AttackTime or FullValueTime is absent from it.
            var points            = AfvTimeGraphCalc.AllParameters.ToDictionary(param => param, param => GetParameterPoint(param, msm));
            Point origin          = new Point(GetXPosition(0), GetYPosition(0));
            // Top-left corner, inset by half the stroke; the dashed Attack 10% line starts here.
            Point originHigh      = new Point(GetXPosition(0), GetYPosition(1));
            // Same x as the AttackTime point but on the baseline; this is the lower end of the
            // vertical Doesn't Drop Under line.
            Point attackTimeStart = new Point(points[AfvTimeGraphCalc.Parameter.AttackTime].X, GetYPosition(0));

            m_plotPolyline.Points.Add(origin);
            // The data line starts at the bottom-left origin and then runs through the parameter
            // points in the dictionary's enumeration order.
            m_plotPolyline.Points.AddRange(points.Values);

            m_attack10.Points.Add(originHigh);
            m_attack10.Points.Add(points[AfvTimeGraphCalc.Parameter.FullValueTime]);

            m_doesntDropUnder.Points.Add(points[AfvTimeGraphCalc.Parameter.AttackTime]);
            m_doesntDropUnder.Points.Add(attackTimeStart);

            // Subtracting half the arrow width centres the down arrow on the attack-time x; e.g. x
            // 101 with ArrowSize 13 gives a left margin of 94.5.
            m_bigTriangle.Margin = new Thickness(points[AfvTimeGraphCalc.Parameter.AttackTime].X - ArrowSize * 0.5, 0, 0, 0);
         }
         else
         {
            // Without a calc, the big arrow goes back to the left edge with no centring offset.
            m_bigTriangle.Margin = new Thickness(0);
         }

         return true;
      }

      public Point GetParameterPoint(AfvTimeGraphCalc.Parameter parameter)
      {
         AfvTimeGraphCalc msm = GraphCalc;
         if (msm != null)
         {
            return GetParameterPoint(parameter, msm);
         }

         // This is the control's top-left corner, returned whenever no calc is set.
         return new Point(0, 0);
      }

      // This method is not valid for this class, we provide another means to get point coordinates.
      public override Point GetPointAt(int offset)
      {
         PriroraAssert.Assert(false, "This method is not implemented, try GetParameterPoint instead");
         return new Point(0, 0);
      }
      #endregion // Plot Implementation
   }
}
