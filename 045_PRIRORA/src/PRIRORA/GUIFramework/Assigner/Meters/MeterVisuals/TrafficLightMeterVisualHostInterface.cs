/*
 * Connects one traffic-light renderer to a gate meter level source and drives it from a timer
 * shared by every instance. InitialiseHostedVisuals must run first, because its factory creates
 * the renderer that the other setters and the tick handler use. Public setters called off the
 * timer's thread re-post themselves there, so all renderer and state changes happen on the same
 * thread as the ticks. Once refresh is enabled, each tick refreshes the level source, reads the
 * three LED intensities and pushes them to the renderer as opacities, but only when one of them
 * has moved noticeably.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using PRIRORA.DisplayUtils;
using PRIRORA.MeterSlotsLib;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform;
using ProcessUtil = PRIRORA.UtilsLib.Platform.ProcessUtil;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner.Meters.MeterVisuals
{
    public class TrafficLightMeterVisualHostInterface
    {
        /// <summary>
        /// Static, so one timer serves all hosts; each enabled host adds its own Tick handler.
        /// </summary>
        private static readonly DispatcherTimer refreshTimer;
        private IHandlesTrafficLightMeterUpdates meterRenderer;
        private bool refreshEnabled;
        /// <summary>
        /// Last opacities sent to the renderer, compared on each tick to skip redundant updates;
        /// they start at 0, matching the renderer's initial opacities.
        /// </summary>
        private double lastClosedOpacity;
        private double lastTransitionOpacity;
        private double lastOpenOpacity;
        private IMeteredGateTrafficLightLevel meteredTrafficLightLevel;
        private bool meterIn;

        static TrafficLightMeterVisualHostInterface()
        {
            if (!ProcessUtil.IsInDesignMode)
            {
                refreshTimer = Singleton<MetersVisualCreator>.Instance.CreateDispatcherTimer(40);
            }
        }

        private Dispatcher TimerDispatcher => refreshTimer.Dispatcher;

        private IMeteredGateTrafficLightLevel MeteredTrafficLightLevel
        {
            get => meteredTrafficLightLevel;
            set => meteredTrafficLightLevel = value;
        }

        public bool HasMeteredLevel => MeteredTrafficLightLevel != null;

        private bool MeterIn
        {
            get => meterIn;
            set => meterIn = value;
        }

        public void InitialiseHostedVisuals(VisualWrapper barMaskWrapper)
        {
            Singleton<MetersVisualCreator>.Instance.CreateHostedFrameworkElement(CreateRenderer, barMaskWrapper);
        }

        /// <param name="meterIn">true if the indicator should be active</param>
        public void SetMeterIn(bool meterIn)
        {
            MeterIn = meterIn;
        }

        /// <param name="width">meter width in pixels</param>
        /// <param name="height">meter height in pixels</param>
        public void SetRenderDimensions(double width, double height)
        {
            // When called off the timer's thread, the call is queued to that dispatcher with the
            // same arguments and returns at once, so the update happens later rather than here.
            if (!TimerDispatcher.CheckAccess())
            {
                TimerDispatcher.BeginInvoke(() => SetRenderDimensions(width, height));
                return;
            }

            meterRenderer.UpdateMeterDimensions(width, height);
        }

        /// <param name="closedBrush">brush to use when meter level is too low for transition or open ranges</param>
        /// <param name="transitionBrush">brush to use when meter level is within transition range</param>
        /// <param name="openBrush">brush to use when meter level is too high to close gate</param>
        public void SetTrafficLightBrushes(Brush closedBrush, Brush transitionBrush, Brush openBrush)
        {
            if (!TimerDispatcher.CheckAccess())
            {
                TimerDispatcher.BeginInvoke(() => SetTrafficLightBrushes(closedBrush, transitionBrush, openBrush));
                return;
            }

            meterRenderer.UpdateRectangleBrushes(closedBrush, transitionBrush, openBrush);
        }

        /// <param name="orientation">vertical or horizontal</param>
        public void SetOrientation(Orientation orientation)
        {
            if (!TimerDispatcher.CheckAccess())
            {
                TimerDispatcher.BeginInvoke(() => SetOrientation(orientation));
                return;
            }

            meterRenderer.UpdateOrientation(orientation);
        }

        /// <param name="barInfo">Object containing data used to format the meter bar</param>
        public void SetMeterBarInfo(MeterFormatConverter.SingleMeterBarInfo barInfo)
        {
            if (!TimerDispatcher.CheckAccess())
            {
                TimerDispatcher.BeginInvoke(() => SetMeterBarInfo(barInfo));
                return;
            }

            // Needs SetMeteredTrafficLightLevel to have run first, since the bar info is stored on
            // the level source.
            MeteredTrafficLightLevel.MeterInfo = barInfo;
        }

        /// <param name="level">Source of the intensity of each coloured rectangle</param>
        public void SetMeteredTrafficLightLevel(IMeteredGateTrafficLightLevel level)
        {
            if (!TimerDispatcher.CheckAccess())
            {
                TimerDispatcher.BeginInvoke(() => SetMeteredTrafficLightLevel(level));
                return;
            }

            MeteredTrafficLightLevel = level;
        }

        public void SetRefreshEnabled(bool enabled)
        {
            if (!TimerDispatcher.CheckAccess())
            {
                TimerDispatcher.BeginInvoke(() => SetRefreshEnabled(enabled));
                return;
            }

            // This guard keeps the handler subscribed at most once, so a host never runs twice per
            // tick and never unsubscribes a handler it did not add.
            if (enabled == refreshEnabled)
            {
                return;
            }

            if (enabled)
            {
                refreshTimer.Tick += OnRefreshTimerTick;
            }
            else
            {
                refreshTimer.Tick -= OnRefreshTimerTick;
            }

            refreshEnabled = enabled;
        }

        private void OnRefreshTimerTick(object sender, EventArgs e)
        {
            var closedOpacity = 0.0;
            var transitionOpacity = 0.0;
            var openOpacity = 0.0;
            // Refresh is called whenever a source exists, even when the meter is switched out.
            if (HasMeteredLevel)
            {
                MeteredTrafficLightLevel.Refresh();
            }

            // When the meter is out, there is no source, or the meter is switched off via DSP, all
            // three opacities stay 0 and the rectangles become invisible.
            if (MeterIn && HasMeteredLevel && !MeteredTrafficLightLevel.MeterOffViaDsp)
            {
                closedOpacity = MeteredTrafficLightLevel.ClosedLedIntensity;
                transitionOpacity = MeteredTrafficLightLevel.TransitionLedIntensity;
                openOpacity = MeteredTrafficLightLevel.OpenLedIntensity;
            }

            // For example, closed going from 0.500 to 0.501 differs by 0.001, so nothing is sent;
            // going from 0.500 to 0.503 differs by 0.003 and triggers one update of all three
            // values.
            if (HasChanged(closedOpacity, lastClosedOpacity) ||
                HasChanged(transitionOpacity, lastTransitionOpacity) ||
                HasChanged(openOpacity, lastOpenOpacity))
            {
                meterRenderer.UpdateRectangleOpacities(closedOpacity, transitionOpacity, openOpacity);
                lastClosedOpacity = closedOpacity;
                lastTransitionOpacity = transitionOpacity;
                lastOpenOpacity = openOpacity;
            }
        }

        private static bool HasChanged(double newValue, double oldValue)
        {
            // The comparison is strictly greater, so a difference of exactly 0.002 counts as
            // unchanged.
            return Math.Abs(newValue - oldValue) > 0.002;
        }

        private FrameworkElement CreateRenderer()
        {
            // Asserts that the factory runs once per host, since a second renderer would replace
            // the reference held in meterRenderer.
            PriroraAssert.Assert(meterRenderer == null);
            var renderer = new TrafficLightMeterRenderer();
            meterRenderer = renderer;
            return renderer;
        }
    }
}
