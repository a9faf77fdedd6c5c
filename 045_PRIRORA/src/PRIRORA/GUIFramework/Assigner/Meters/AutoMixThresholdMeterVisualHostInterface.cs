namespace PRIRORA.GUIFramework.Assigner.Meters
{
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Threading;
    using MeterSlotsLib;
    using MeterVisuals;
    using UtilsLib;
    using WpfCustomControls;

    /// <summary>
    /// A specialised visual host interface for use by our automix "on-off" threshold meter. Because we don't want to derive from the traditional meter
    /// yet, we need to handle some of that logic ourselves by doing things like holding a MeteredValue.
    /// </summary>
    public class AutoMixThresholdMeterVisualHostInterface : MeterVisualHostInterface
    {
        // Updated infrequently, so we'll just have some (inefficient) waste. s_MeterRefreshTimer has a protected visibility,
        // so we need something else here.
        private const double m_leakageThreshold = 0;
        /// <summary>
        /// This timer is shared by every instance and is null in design mode, so Timer can return
        /// null there.
        /// </summary>
        private static readonly DispatcherTimer s_meterRefreshTimer;

        private bool m_isLevelAtThreshold;

        private IHandlesOnOffIndicatorUpdates m_indicators;

        private readonly MeteredThresholdLevel m_thresholdLevel;

        public AutoMixThresholdMeterVisualHostInterface()
        {
            // The threshold level is built with a threshold of zero.
            m_thresholdLevel = new MeteredThresholdLevel(m_leakageThreshold);
        }

        // This timer is static in the control, and check that count is 1 on attach. Similarly, this is currently shared amongst all
        // instantiations of this class.
        protected override DispatcherTimer Timer => s_meterRefreshTimer;

        static AutoMixThresholdMeterVisualHostInterface()
        {
            if (!UtilsLib.Platform.ProcessUtil.IsInDesignMode)
            {
                // Runs once per process, at the MeterSettings.MeterUpdateMs rate.
                s_meterRefreshTimer = Singleton<MetersVisualCreator>.Instance.CreateDispatcherTimer(MeterSettings.MeterUpdateMs);
            }
        }

        public void InitialiseHostedVisuals(VisualWrapper indicatorWrapper)
        {
            Singleton<MetersVisualCreator>.Instance.CreateHostedFrameworkElement(CreateOnOffIndicator, indicatorWrapper);
        }

        // Override the style information on the indicator render.
        public void SetIndicatorBrushes(Brush onBgndBrush, Brush offBgndBrush, Brush onTextBrush, Brush offTextBrush)
        {
            // m_indicators is only assigned in CreateOnOffIndicator, so InitialiseHostedVisuals
            // must create the indicator before any Set call here or any meter update runs.
            InvokeOnLocalDispatcher(() => m_indicators.UpdateBrushes(onBgndBrush, offBgndBrush, onTextBrush, offTextBrush));
        }

        public void SetTextFontParameters(FontFamily family, FontWeight weight, FontStyle fontStyle, double fontSize)
        {
            InvokeOnLocalDispatcher(() => m_indicators.UpdateFontParameters(family, weight, fontStyle, fontSize));
        }

        public void SetIndicatorText(string onText, string offText)
        {
            InvokeOnLocalDispatcher(() => m_indicators.UpdateIndicatorText(onText, offText));
        }

        // Called by the control at refresh rate.
        protected override void UpdateMeter()
        {
            m_thresholdLevel.Refresh();
            UpdateOnOffDisplayValues();
        }

        protected override void InitialiseMeterValue()
        {
            m_thresholdLevel.Reset();
            UpdateOnOffDisplayValues();
        }

        /// <summary>
        /// Not sure this will be needed now that the Led visual has been moved to a pushbutton visual.
        /// </summary>
        protected override void InternalSetMeterDimensions(double width, double height)
        {
            // This depends on the same rule: the indicator must already be created.
            m_indicators.UpdateRenderDimensions(width, height);
        }

        protected override void InternalSetMeterBarInfo(DisplayUtils.MeterFormatConverter.SingleMeterBarInfo[] barInfo)
        {
            // Only the first bar info is used. An empty array leaves MeterInfo null.
            m_thresholdLevel.MeterInfo = barInfo.FirstOrDefault();
        }

        protected override void InternalSetMeterDisplayType(MeterDisplayType meterDisplayType)
        {
        }

        // Amongst other things, provide an abstract state machine that does any metered threshold like leakage on-off type indicatation, and
        // any thresholds being breached in automix mode during both on and off states.
        private void UpdateOnOffDisplayValues()
        {
            bool levelIsAtThreshold = m_thresholdLevel.LevelIsAtOrOverThreshold;
            // The indicator is only told about transitions. The cached state starts false, so the
            // first update is sent only when the level first reaches the threshold.
            if (levelIsAtThreshold != m_isLevelAtThreshold)
            {
                m_indicators.UpdateIndicatorState(levelIsAtThreshold);
                m_isLevelAtThreshold = levelIsAtThreshold;
            }
        }

        // Create the hosted visual on the control dispatcher and meter rates.
        private Visual CreateOnOffIndicator()
        {
            var visual = new OnOffIndicatorRenderer();
            // The renderer is kept so the brush, font, text, size and state calls can reach it
            // later.
            m_indicators = visual;
            return visual;
        }
    }
}
