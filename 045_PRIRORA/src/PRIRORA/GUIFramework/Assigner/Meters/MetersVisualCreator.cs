using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using PRIRORA.WpfCustomControls;
using PRIRORA.UtilsLib;
using PRIRORA.GUIUtils.DispatcherUtils;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    /// <summary>
    /// A singleton class that owns a VisualCreator object for all UIFramework.Meters objects.
    /// This creator provides an interface for the creation of hosted visuals that are being
    /// instantiated outside the sell space.
    /// </summary>
    public class MetersVisualCreator : Singleton<MetersVisualCreator>
    {
        private readonly HostedVisualCreator visualCreator;

        /// <summary>
        /// Builds the hosted visual creator on the meters dispatcher, so meter visuals and timers
        /// share that thread, not the UI thread.
        /// </summary>
        public MetersVisualCreator()
        {
            PriroraAssert.Assert(visualCreator == null);
            visualCreator = new HostedVisualCreator(LocalDispatchers.Instance.MetersDispatcher);
        }

        /// <summary>
        /// Provides instance access to the Meters Dispatcher. In addition to the static
        /// methods available form the LocalDispatchers class.
        /// </summary>
        public Dispatcher MetersDispatcher
        {
            get { return visualCreator.LocalDispatcher; }
        }

        /// <summary>
        /// Factory method for the creation of a DispatcherTimer using the Meters' private
        /// Dispatcher instance.
        /// </summary>
        /// <param name="tickInterval">The ms interval between dispatcher Tick events.</param>
        /// <returns>The DispatcherTimer object</returns>
        public DispatcherTimer CreateDispatcherTimer(double tickInterval)
        {
            PriroraAssert.Assert(MetersDispatcher != null);

            // Send is the highest dispatcher priority, so ticks go ahead of other queued work on
            // the meters thread. IsEnabled = true starts the timer ticking straight away.
            var dispatcherTimer = new DispatcherTimer(DispatcherPriority.Send, MetersDispatcher)
            {
                Interval = System.TimeSpan.FromMilliseconds(tickInterval),
                IsEnabled = true
            };

            return dispatcherTimer;
        }

        /// <summary>
        /// Creates a HostVisual object in a wrapper visual which can be controlled 
        /// from the UI thread (even if created on a secondary thread).
        /// </summary>
        /// <param name="creatingDelegate">Delegate to use to create the visual when necessary.
        /// This typically leaks a visual created in a background thread.</param>
        /// <param name="wrapper">The data container to add this method as a pre-rendering
        ///  method call</param>
        /// <returns>HostVisual object</returns>
        public HostVisual CreateHostedFrameworkElement(VisualCreatorDelegate creatingDelegate,
            VisualWrapper wrapper)
        {
            // The visual returned here can be placed in the UI thread's tree while its content is
            // drawn on the meters thread.
            return visualCreator.CreateVisualTargetHostedFrameworkElement(creatingDelegate, wrapper);
        }
    }
}
