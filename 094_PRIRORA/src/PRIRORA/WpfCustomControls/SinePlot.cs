/*
 * Draws a two-cycle sine wave whose height follows a decibel value, filling the point list and
 * line that NoisePlot provides. UpdateLine reads the sizes and the scaled amplitude at once. It
 * then queues point generation and colour selection on the dispatcher at render priority. When the
 * input or output is not valid, the line and fill turn gray.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using PRIRORA.NetworkTypes;

namespace PRIRORA.WpfCustomControls
{
    public class SinePlot : NoisePlot
    {
        public SinePlot()
        {
        }

        private static readonly int s_numPlotPoints = 250;

        /// <summary>
        /// Maps -100 dB to 0 and 0 dB to 1 linearly, so -40 gives 0.6. Anything below -100 gives 0,
        /// and values above 0 give more than 1.
        /// </summary>
        protected double GetGraphHeightScaler(double dbVal)
        {
            var heightScaler = 0.0;
            if (dbVal >= -100)
            {
                heightScaler = (dbVal + 100) / 100;
            }

            return heightScaler;
        }

        protected override void UpdateLine()
        {
            var xVal = 2.0;
            // Leaves a 2-pixel margin on each side: points start at x = 2, and the 250 steps span
            // ActualWidth - 4.
            var horStep = (ActualWidth-4) / s_numPlotPoints;
            var centerVal = 0.5 * ActualHeight;
            var heightMag = 0.5 * ActualHeight - 2.0;
            heightMag = heightMag * GetGraphHeightScaler(RealValue);
            var dispatcher = Dispatcher;
            dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
                {
                    m_polygonPoints.Clear();

                    // As i runs from 0 to 250 the argument goes from 0 to 4π, giving two full
                    // periods across the width from 251 points.
                    var frequencyCorrection = 2.0 * Math.PI * 2.0;
                    for (var i = 0; i <= s_numPlotPoints; i++)
                    {
                        var sine = Math.Sin(frequencyCorrection * i / s_numPlotPoints);
                        m_polygonPoints.Add(new Point(xVal, centerVal - (heightMag * sine)));
                        xVal += horStep;
                    }

                    if (InputValid != InputValidity.Valid || OutputValid != OutputValidity.Valid)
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
                }));
        }
    }
}
