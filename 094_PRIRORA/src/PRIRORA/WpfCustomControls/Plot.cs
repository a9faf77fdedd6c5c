using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// A placeholder for any type of plot.  The plot will live within a <see cref="Plotter"/>.
    /// </summary>
    public abstract class Plot : System.Windows.Controls.ContentControl
    {
        /// <summary>
        /// The default stroke thickness.
        /// </summary>
        public const double DefaultStrokeThickness = 2;

        /// <summary>
        /// Called when the stroke for this line has been changed.
        /// The default implementation does nothing.
        /// </summary>
        protected virtual void OnPlotStrokeChanged()
        {
        }

        /// <summary>
        /// Called when the stroke thickness for this plot has been changed.
        /// The default implementation does nothing.
        /// </summary>
        protected virtual void OnStrokeThicknessChanged()
        {
        }

        /// <summary>
        /// Gets or sets the plot stroke.
        /// </summary>
        /// <value>
        /// The stroke.
        /// </value>
        public Brush PlotStroke
        {
            get => (Brush) GetValue(PlotStrokeProperty);
            set => SetValue(PlotStrokeProperty, value);
        }

        /// <summary>
        /// The stroke property.
        /// </summary>
        public static readonly DependencyProperty PlotStrokeProperty = DependencyProperty.Register("PlotStroke", typeof (Brush),
            typeof (Plot),
            new FrameworkPropertyMetadata(Brushes.White,
                (n, c) => ((Plot) n).OnPlotStrokeChanged()));

        /// <summary>
        /// Gets or sets the thickness of the plot.
        /// </summary>
        /// <value>
        /// The thickness of the plot.
        /// </value>
        public double StrokeThickness
        {
            get => (double) GetValue(StrokeThicknessProperty);
            set => SetValue(StrokeThicknessProperty, value);
        }

        /// <summary>
        /// The stroke thickness property.
        /// </summary>
        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register("StrokeThickness", typeof (double),
            typeof (Plot),
            new FrameworkPropertyMetadata(DefaultStrokeThickness,
                (n, c) => ((Plot) n).OnStrokeThicknessChanged()));

        /// <summary>
        /// Initializes a new instance of the <see cref="Plot"/> class.
        /// </summary>
        protected Plot()
        {
            // Plots are display only and should never take keyboard focus from the surrounding
            // screen.
            Focusable = false;
        }

        /// <summary>
        /// Occurs when the line has been changed.
        /// </summary>
        public event EventHandler LineChanged;

        /// <summary>
        /// Updates the line.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected void UpdateLine(object sender, EventArgs e)
        {
            // Plot changes may be raised from worker threads; the visual tree can only be touched
            // on the dispatcher thread, so off-thread calls are queued instead of run inline.
            if (Dispatcher.CheckAccess())
            {
                RunLineUpdate();
            }
            else
            {
                // Queued at Render priority, so the update lands before the next frame; the caller
                // returns before the line is updated and LineChanged is raised.
                Dispatcher.BeginInvoke(new Action(RunLineUpdate), DispatcherPriority.Render);
            }
        }

        private void RunLineUpdate()
        {
            // LineChanged is raised only when the subclass reports a visible change, so listeners
            // are not woken for no-op updates.
            if (DoUpdateLine())
            {
                OnLineChanged();
            }
        }

        /// <summary>
        /// Does the update line and returns whether any plot changes need to be done.
        /// </summary>
        /// <returns></returns>
        protected abstract bool DoUpdateLine();

        /// <summary>
        /// Gets the point at the specified point.
        /// </summary>
        /// <param name="offset">The offset.</param>
        /// <returns></returns>
        public abstract Point GetPointAt(int offset);

        /// <summary>
        /// Called when the line has been changed.
        /// </summary>
        protected virtual void OnLineChanged()
        {
            // Raised on the dispatcher thread, because RunLineUpdate is only reached inline after
            // CheckAccess or through BeginInvoke.
            LineChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
