/*
 * Drives one vertical meter bar that shows the quietest level among the entries of the first bar
 * info it is given. All instances share one static dispatcher timer, and the base class reads it
 * through Timer. On each UpdateMeter, CalculateDbLevel converts raw linear values to decibels and
 * keeps the minimum. MeterTableScale then turns that into a fill ratio, which is scaled by the
 * stored height, clamped, rounded up to whole pixels and sent to the renderer. The renderer field
 * is set only inside CreateMeterBarRenderer, the factory handed over by InitialiseHostedVisuals,
 * and the brush, dimension and level methods all dereference it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using static PRIRORA.DisplayUtils.MeterFormatConverter;
using PRIRORA.MeterSlotsLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform;
using ProcessUtil = PRIRORA.UtilsLib.Platform.ProcessUtil;
using PRIRORA.WpfCustomControls;
using System.Windows.Media;

namespace PRIRORA.GUIFramework.Assigner.Meters
{

    public class AutoMixMeterBarVisualHostInterface : MeterVisualHostInterface
    {
        private readonly List<SingleMeterBarInfo> mSingleMeterBarInfoList = new List<SingleMeterBarInfo>();
        /// <summary>
        /// Yields null when the list is empty. Only this first bar is read; any further bars in the
        /// list are ignored.
        /// </summary>
        private SingleMeterBarInfo FirstSingleMeterBarInfo => mSingleMeterBarInfoList.ElementAtOrDefault(0);

        /// <summary>
        /// Runs once for the type, so every instance shares the same timer. In design mode it is
        /// never created and Timer returns null.
        /// </summary>
        static AutoMixMeterBarVisualHostInterface()
        {
            if (!ProcessUtil.IsInDesignMode)
            {
                mUpdateTimer = Singleton<MetersVisualCreator>
                    .Instance.CreateDispatcherTimer(MeterSettings.MeterUpdateMs);
            }
        }

        public AutoMixMeterBarVisualHostInterface()
        {
            // Default display type until InternalSetMeterDisplayType replaces it.
            mMeterDisplayType = MeterDisplayType.PathAutoMix;
        }

        /// <summary>
        /// Create and pass back the meter bar.
        /// The reason for per-meter visual hosts is to allow passing the mask
        /// VisualWrapper *once* when we create the content (rather than polling
        /// for it as we do to get the mask brush).
        /// </summary>
        public void InitialiseHostedVisuals(VisualWrapper barMaskWrapper)
        {
            // Passes the factory and the mask together, so the mask arrives once when the content
            // is built.
            Singleton<MetersVisualCreator>.Instance.CreateHostedFrameworkElement(CreateMeterBarRenderer, barMaskWrapper);
        }

        public void SetBarMaskBrush(Brush barBrush)
        {
            // Marshalled through the local dispatcher and uses the renderer, so it needs
            // CreateMeterBarRenderer to have run first.
            InvokeOnLocalDispatcher(() => mMeterBarRenderer.UpdateBarMaskBrush(barBrush));
        }

        public void SetMeterBarBackgroundBrush(Brush bgndBrush)
        {
            InvokeOnLocalDispatcher(() => mMeterBarRenderer.UpdateBarBgndBrush(bgndBrush));
        }

        #region Abstract Overloads

        protected override void InitialiseMeterValue()
        {
            mMeterValue = MindMinVolumeDb; // Start of meter bar
        }

        protected override void InternalSetMeterDimensions(double width, double height)
        {
            mMeterWidth = width;
            // Height is kept because UpdateMeter scales the fill ratio by it.
            mMeterHeight = height;
            mMeterBarRenderer.UpdateMeterBarDimensions(width, height);
        }

        protected override void InternalSetMeterBarInfo(SingleMeterBarInfo[] barInfo)
        {
            // Clearing first makes each call replace the bars rather than append to them.
            // Resetting the value stops the old reading from lingering.
            mSingleMeterBarInfoList.Clear();
            mSingleMeterBarInfoList.AddRange(barInfo);
            InitialiseMeterValue();
        }

        protected override void InternalSetMeterDisplayType(MeterDisplayType meterDisplayType)
        {
            mMeterDisplayType = meterDisplayType;
        }

        protected override void UpdateMeter()
        {
            CalculateDbLevel();
            var levelRatio = MeterTableScale.GetMeterFill(mMeterValue, mMeterDisplayType);
            // Example: with a ratio of 0.5 and a height of 100, the level is 50. A ratio of 1.0
            // gives 100, which the clamp below cuts to 99.
            var levelHeight = levelRatio * mMeterHeight;

            // Clamp to 0 - < 100%
            if (levelHeight > mMeterHeight - 1)
            {
                levelHeight = mMeterHeight - 1;
            }

            if (levelHeight < 0)
            {
                levelHeight = 0;
            }

            // Round to top
            var levelPx = Math.Ceiling(levelHeight);

            // Calls the renderer only when the whole-pixel level changes, not on every tick.
            if (!levelPx.Equals(mCurrentActiveLevelPx))
            {
                mCurrentActiveLevelPx = levelPx;
                mMeterBarRenderer.UpdateMeterBarLevel(mCurrentActiveLevelPx);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Smallest value, lowest level.
        /// Most sensitive condition will show up.
        /// </summary>
        private void CalculateDbLevel()
        {
            // Stays null until a usable entry is found.
            double? minDbValue = default;

            // Find minimum Db value so we can calculate level
            if (FirstSingleMeterBarInfo != null)
            {
                foreach (var meterEntry in FirstSingleMeterBarInfo.MeterEntries)
                {
                    var rawValue = MeterSlotsLib.MeterSlots.GetRawMeterValue(meterEntry);
                    // 0 means no data 
                    if (double.IsNaN(rawValue) || rawValue <= 0)
                    {
                        continue;
                    }

                    // Example: a raw value of 0.1 gives -20 dB and 1.0 gives 0 dB. Math.Min keeps
                    // the lower one.
                    var dbValue = 20 * Math.Log10(rawValue);
                    minDbValue = minDbValue.HasValue ? Math.Min(minDbValue.Value, dbValue) : dbValue;
                }
            }

            // With no bars, no entries, or only zero or NaN values, the bar falls back to the -43
            // dB floor.
            mMeterValue = minDbValue ?? MindMinVolumeDb;
        }

        private FrameworkElement CreateMeterBarRenderer()
        {
            // Asserts that the renderer is created only once per instance.
            PriroraAssert.Assert(mMeterBarRenderer == null);
            var meterBarRenderer = new MeterBarRenderer(MaskDrawDirection.TopToBottom);
            mMeterBarRenderer = meterBarRenderer;
            return meterBarRenderer;
        }

        #endregion

        #region Constants

        private const double MindMinVolumeDb = -43d;

        private static readonly DispatcherTimer mUpdateTimer;

        #endregion

        #region Fields

        /// <summary>
        /// Hands the base class the shared static timer.
        /// </summary>
        protected override DispatcherTimer Timer => mUpdateTimer;

        private double mMeterValue = MindMinVolumeDb;
        private double mMeterWidth;
        private double mMeterHeight;
        private double mCurrentActiveLevelPx;
        private MeterDisplayType mMeterDisplayType;
        private IHandlesMeterBarUpdates mMeterBarRenderer;

        #endregion
    }
}
