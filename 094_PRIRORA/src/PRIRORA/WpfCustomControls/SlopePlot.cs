/*
 * Draws a filled polygon whose right edge sits at the current gain and whose left edge sits
 * s_totalDbChange lower, rebuilding the inherited polygon on the dispatcher and graying it when
 * input or output isn't valid.
 */
using PRIRORA.NetworkTypes;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace PRIRORA.WpfCustomControls
{
    public class SlopePlot : NoisePlot
    {
        private static readonly double s_totalDbChange = 30;

        public SlopePlot() { }

        protected override void UpdateLine()
        {
            double pixelValue = (ActualHeight - 14) * ((RealValue - m_minGain) / m_gainRange) + 9;
            // The left edge uses the same mapping shifted down 30 dB; e.g. height 114, min 0,
            // range 60, value 30 gives pixelValue 59 and controlPixelPoint 9.
            double controlPixelPoint = pixelValue - (s_totalDbChange / m_gainRange * (ActualHeight - 14));

            Dispatcher.BeginInvoke(new Action(() =>
            {
                m_polygonPoints.Clear();
                // Corner points sit 3 pixels outside the control, so the polygon's base and sides
                // fall beyond its bounds.
                m_polygonPoints.Add(new Point(-3, ActualHeight + 3));
                m_polygonPoints.Add(new Point(-3, ActualHeight - controlPixelPoint));
                m_polygonPoints.Add(new Point(ActualWidth + 3, ActualHeight - pixelValue));

                m_polygonPoints.Add(new Point(ActualWidth + 3, ActualHeight + 3));

                // The reference checks skip setting Stroke or Fill when the brush is already
                // assigned.
                if (InputValid != InputValidity.Present || OutputValid != OutputValidity.Valid)
                {
                    if (m_line.Stroke != Brushes.Gray)
                    {
                        m_line.Stroke = Brushes.Gray;
                    }

                    if (m_line.Fill != Brushes.Gray)
                    {
                        m_line.Fill = Brushes.Gray;
                    }
                }
                else
                {
                    if (m_line.Stroke != LineColor)
                    {
                        m_line.Stroke = LineColor;
                    }

                    if (m_line.Fill != GraphColor)
                    {
                        m_line.Fill = GraphColor;
                    }
                }

                m_line.Points = m_polygonPoints;
            }), DispatcherPriority.Render);
        }
    }
}
