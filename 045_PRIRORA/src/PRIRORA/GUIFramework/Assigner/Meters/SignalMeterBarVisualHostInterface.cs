/*
 * Connects hosted meter visuals to the signal level calculation. A SignalMeterBarUpdater computes
 * bar, peak hold and overload updates, and a SignalMeterRenderObjectSupplier owns the renderers
 * that receive them. Construction creates the hosted signal element, plus a peak element when one
 * is given, then wires those renderers into the updater as its handlers. Refresh, dimension, bar
 * info and display type calls are forwarded to the updater, while brush changes go to the bar
 * renderer. All instances share one dispatcher timer and one frozen peak line brush, both built in
 * the static constructor.
 */
using System.Linq;
using System.Windows.Media;
using PRIRORA.DisplayUtils;
using PRIRORA.MeterSlotsLib;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform;
using ProcessUtil = PRIRORA.UtilsLib.Platform.ProcessUtil;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    /// <summary>
    /// Hosts visuals and controls properties for a source meter bar
    /// </summary>
    public class SignalMeterBarVisualHostInterface : MeterVisualHostInterface
    {
        /// <summary>
        /// Read once by the static constructor to build the shared brush. Assigning a new colour
        /// afterwards leaves the existing brush unchanged.
        /// </summary>
        public static Color SignalPeakHoldLineColor = Color.FromRgb(211, 255, 255);

        /// <summary>
        /// Calculates and forwards the signal level updates
        /// </summary>
        private readonly SignalMeterBarUpdater myMeterUpdater;

        /// <summary>
        /// Supplies the render objects
        /// </summary>
        private readonly SignalMeterRenderObjectSupplier myTopLevelRenderer;

        /// <summary>
        /// Brush that gets used when solid color peak hold rendering is specified
        /// </summary>
        private static readonly Brush thePeakHoldLineBrush;

        /// <summary>
        /// Update timer shared across all SignalMeterBarVisualHostInterfaces
        /// </summary>
        private static readonly System.Windows.Threading.DispatcherTimer ourUpdateTimer;

        /// <summary>
        /// Returns the shared update timer. All hosted visuals will use it to perform updates
        /// </summary>
        protected override System.Windows.Threading.DispatcherTimer Timer => ourUpdateTimer;

        #region Constructor
        static SignalMeterBarVisualHostInterface()
        {
            // In design mode no timer is created, so Timer returns null there.
            if (!ProcessUtil.IsInDesignMode)
            {
                ourUpdateTimer = Singleton<MetersVisualCreator>.Instance.CreateDispatcherTimer(MeterSettings.MeterUpdateMs);
            }

            // Frozen so that this single brush can be shared by every instance and used from any
            // thread.
            thePeakHoldLineBrush = (Brush)new SolidColorBrush(SignalPeakHoldLineColor).GetAsFrozen();
        }

        /// <summary>
        /// Create a meter bar with the option of a peak hold
        /// </summary>
        /// <param name="signal">Main signal level</param>
        /// <param name="peak">Optional peak hold level</param>
        public SignalMeterBarVisualHostInterface(VisualWrapper signal, VisualWrapper peak, IHandlesMeterOverloadUpdates overload)
        {
            // Only the signal visual is required; peak and overload may be null and are checked in
            // Construct.
            PriroraAssert.Assert(signal != null);

            // The updater starts with the small signal display type until
            // InternalSetMeterDisplayType changes it.
            myMeterUpdater = new SignalMeterBarUpdater(MeterDisplayType.SignalSmall);
            myTopLevelRenderer = new SignalMeterRenderObjectSupplier();

            Construct(signal, peak, overload);
        }
        #endregion Constructor

        #region Properties that delegate to the updater

        public void SetDisplayPeak(bool peaksOn)
        {
            myMeterUpdater.SetDisplayPeak(peaksOn);
        }

        #endregion

        #region Timer loop functions

        /// <summary>
        /// Performs a single refresh/update of the displayed renderers values
        /// </summary>
        protected override void UpdateMeter()
        {
            // Reads a fresh level, then sends the signal, overload and peak hold notifications.
            // Each one goes out only when its value has moved, so a steady signal causes no render
            // calls.
            myMeterUpdater.RefreshAndUpdate();
        }

        protected override void InitialiseMeterValue()
        {
            // Clears the level and the last update timestamp, then pushes every notification.
            // Because the timestamp is zero, a deferred lazy bar update is no longer held back by
            // the 0.2 second wait.
            myMeterUpdater.ReinitialiseMeter();
        }

        #endregion

        #region Property overrides

        protected override void InternalSetMeterDimensions(double width, double height)
        {
            // The height becomes the pixel range of the bar, and setting it pushes every
            // notification at once. For example, with height 100 a fill of 0.5 gives bar position
            // 50, a full fill is clamped to 99, and the peak hold position never goes below 1.
            myMeterUpdater.SetMaxSignalDisplayHeight(height);
            myTopLevelRenderer.BarRenderer.UpdateMeterBarDimensions(width, height);
            // Skipped when no peak hold renderer exists.
            myTopLevelRenderer.PeakHoldRenderer?.UpdatePeakHoldDimensions(width, height);
        }

        protected override void InternalSetMeterBarInfo(MeterFormatConverter.SingleMeterBarInfo[] barInfo)
        {
            // Only the first bar description is used. An empty array yields null, which the
            // updater stores and then returns without reinitialising the meter.
            myMeterUpdater.SetMeterBarInfo(barInfo.FirstOrDefault());
        }

        protected override void InternalSetMeterDisplayType(MeterDisplayType meterDisplayType)
        {
            myMeterUpdater.SetMeterDisplayType(meterDisplayType);
        }

        public void SetDisplayOverload(bool showOverload)
        {
            // Takes effect on the next refresh, because the updater only stores the flag. Overload
            // is shown only while the signal is overloaded and this flag is true.
            myMeterUpdater.SetDisplayOverload(showOverload);
        }
        public void SetLazyUpdate(bool lazyUpdate)
        {
            // With lazy updating on, small bar movements are held back. They are sent once the
            // fill proportion jumps by more than 0.05, once five small moves have been deferred,
            // or when a later refresh finds that 0.2 seconds have passed since the last sent
            // update.
            myMeterUpdater.SetLazyUpdate(lazyUpdate);
        }

        public void SetMeterBarMaskBrush(Brush barBrush)
        {
            // Brush changes run through InvokeOnLocalDispatcher, as the handler wiring in
            // Construct does, rather than touching the renderer from the caller's thread.
            InvokeOnLocalDispatcher(() => myTopLevelRenderer.BarRenderer.UpdateBarMaskBrush(barBrush));
        }

        public void SetMeterBarBackgroundBrush(Brush bgndBrush)
        {
            InvokeOnLocalDispatcher(() => myTopLevelRenderer.BarRenderer.UpdateBarBgndBrush(bgndBrush));
        }
        #endregion Property overrides

        #region Construction

        /// <summary>
        /// Each hosted element is created before its dispatcher call, because the lambdas read
        /// BarRenderer and PeakHoldRenderer from the supplier.
        /// </summary>
        private void Construct(VisualWrapper signal, VisualWrapper peak, IHandlesMeterOverloadUpdates overload)
        {
            // Construct signal
            Singleton<MetersVisualCreator>.Instance.CreateHostedFrameworkElement(myTopLevelRenderer.CreateSignalMeterBarRenderer, signal);
            InvokeOnLocalDispatcher(() =>
                {
                    myMeterUpdater.SetMeterBarUpdateHandler(myTopLevelRenderer.BarRenderer);
                    // Without an overload handler, the updater keeps a null handler and skips
                    // overload notifications.
                    if(overload != null)
                    {
                        myMeterUpdater.SetOverloadUpdateHandler(overload);
                    }
                });

            // Construct peak
            if(peak != null)
            { 
                Singleton<MetersVisualCreator>.Instance.CreateHostedFrameworkElement(myTopLevelRenderer.CreateSignalPeakHoldRenderer, peak);
                InvokeOnLocalDispatcher(() =>
                {
                    myMeterUpdater.SetPeakHoldUpdateHandler(myTopLevelRenderer.PeakHoldRenderer);
                    myTopLevelRenderer.PeakHoldRenderer.UpdatePeakHoldLineBrush(thePeakHoldLineBrush);
                });
            }
        }
        #endregion Construction
    }
}
