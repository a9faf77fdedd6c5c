/*
 * Computes the size and offset of the panner rectangle inside a graph area from horizontal and
 * vertical position and spread controls. The host sets the area and the minimum rectangle size,
 * and attaches a PanGraphViewModel. Changes on that model then run OnH for the horizontal axis or
 * OnV for the vertical one. Each of these writes its half of one shared PanDisplayParams and
 * raises DisplayParamsChanged. A single lock guards all fields. The setters call OnH and OnV while
 * already holding it, which Monitor allows because it is re-entrant on the same thread.
 */
using System;

using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib.Ranges;

namespace PRIRORA.GUIFramework.Assigner.Converters
{
    public class PannerGraphParamsCalculator
    {
        public event EventHandler DisplayParamsChanged;

        PanGraphViewModel pvm = null;
        /// <summary>
        /// One instance is reused for every event, so subscribers receive a reference that later
        /// updates overwrite.
        /// </summary>
        readonly PanDisplayParams displayParams = new PanDisplayParams();

        int minXYRange = 3;
        readonly object locker = new object();
        /// <summary>
        /// Smallest rectangle size on either axis: 5% of the height, but never below minXYRange.
        /// </summary>
        int maxGraphRange;
        double maxWidthValue;
        double maxHeightValue;

        public PannerGraphParamsCalculator()
        {
        }

        public void SetMinXYDisplayRange(int newMinXYRange)
        {
            lock (locker)
            {
                if (minXYRange == newMinXYRange)
                    return;

                // maxGraphRange becomes exactly the new minimum, replacing any height-based value
                // until SetMaxWidthAndHeight runs again.
                minXYRange = newMinXYRange;

                maxGraphRange = minXYRange;

                // Both axes are only recomputed once a view model has been attached, since OnH and
                // OnV read pvm.
                if (pvm != null)
                {
                    OnH(this, EventArgs.Empty);
                    OnV(this, EventArgs.Empty);
                }
            }
        }

        public void SetMaxWidthAndHeight(double maxWidth, double maxHeight)
        {
            lock (locker)
            {
                maxWidthValue = maxWidth;
                maxHeightValue = maxHeight;

                // For example, a height of 200 gives 10. A height of 40 gives 2, which the default
                // minimum of 3 then raises.
                maxGraphRange = (int)Math.Floor(0.05 * maxHeightValue);

                if (maxGraphRange < minXYRange)
                    maxGraphRange = minXYRange;

                if (pvm != null)
                {
                    OnH(this, EventArgs.Empty);
                    OnV(this, EventArgs.Empty);
                }
            }
        }

        private void OnH(object sender, EventArgs e)
        {
            lock (locker)
            {
                // Skips the update when the area is smaller than the minimum rectangle, so the
                // previous X values stay in displayParams.
                if (maxWidthValue < maxGraphRange || maxHeightValue < maxGraphRange)
                    return;

                SelectAction(
                    pvm.HorizontalPosition,
                    pvm.HorizontalSpread,
                    pvm.HorizontalSpreadReducesPositionToMin,
                    maxWidthValue,
                    maxGraphRange,
                    out var w, out var lp, out var sp);

                displayParams.XSpreadInverted = sp;
                displayParams.Width = w;
                displayParams.XOffset = lp;

                OnDisplayParamsChanged(displayParams);
            }
        }

        private void OnV(object sender, EventArgs e)
        {
            lock (locker)
            {
                if (maxWidthValue < maxGraphRange || maxHeightValue < maxGraphRange)
                    return;

                SelectAction(
                    pvm.VerticalPosition,
                    pvm.VerticalSpread,
                    pvm.VerticalSpreadReducesPositionToMin,
                    maxHeightValue,
                    maxGraphRange,
                    out var h, out var tp, out var sp);

                displayParams.YSpreadInverted = sp;
                displayParams.Height = h;
                // Unless travel is inverted, the offset is measured from the bottom edge. A height
                // of 300, h 155 and tp 20 give 300-(155+20) = 125.
                displayParams.YOffset = pvm.VerticalTravelInverted ? tp : maxHeightValue - (h + tp);

                OnDisplayParamsChanged(displayParams);
            }
        }

        private void SelectAction(
            RealAssignerControlViewModel posVm,
            RealAssignerControlViewModel spreadVm,
            bool spreadReducesToMin,
            double dimension,
            double maxGraphRange,
            out double graphWidthOrHeight,
            out double dimensionPos,
            out bool spreadIsInverted)
        {
            var iv = (spreadVm.OutputValid == NetworkTypes.OutputValidity.Valid);
            // A spread input of -50 gives 0.5 with spreadIsInverted true; an invalid spread gives
            // 0 and no inversion.
            var rawSpread = iv ? Math.Abs(spreadVm.Value.InputValue / 100.0) : 0.0;

            spreadIsInverted = iv && (spreadVm.Value.InputValue < 0.0);

            // Spread 0 gives the minimum size and 1 gives the full dimension. With dimension 300,
            // range 10 and spread 0.5 the size is 0.5*290+10 = 155.
            graphWidthOrHeight = rawSpread * (dimension - maxGraphRange) + maxGraphRange;

            // An invalid position uses the midpoint of the range divided by Maximum. Minimum 0 and
            // Maximum 10 give 0.5, but Minimum -10 and Maximum 10 give 0.
            var rawPos = posVm.OutputValid == NetworkTypes.OutputValidity.Valid ?
                posVm.Value.InputValue / posVm.Value.Maximum :
                (posVm.Value.Minimum + posVm.Value.Maximum) / 2.0 / posVm.Value.Maximum;

            // With the same numbers and rawPos 0.5, the first branch gives 145. The centred branch
            // gives 72.5-77.5+150, also 145, but it moves only half as fast as rawPos changes.
            if (spreadReducesToMin)
                dimensionPos = rawPos * (dimension - maxGraphRange);
            else
                dimensionPos = rawPos * (dimension - maxGraphRange) / 2.0 - graphWidthOrHeight / 2.0 + dimension / 2.0;

            // RangeLimit gets 0 and dimension minus size as bounds, the span that keeps the
            // rectangle inside the area; rawPos 1 in the first branch would give 290 against a
            // bound of 145.
            dimensionPos = RangeLimitHelper.RangeLimit(dimensionPos, 0, dimension - graphWidthOrHeight);
        }

        public void AddViewModelHandlers(PanGraphViewModel vm)
        {
            // Must be called before SetMaxWidthAndHeight or SetMinXYDisplayRange can recompute
            // anything, because they check pvm.
            pvm = vm;

            vm.HorizontalPosition.Value.MaximumChanged += OnH;
            vm.HorizontalPosition.Value.InputValueChanged += OnH;
            vm.HorizontalPosition.OutputValidityChanged += OnH;
            vm.HorizontalSpread.Value.InputValueChanged += OnH;
            vm.HorizontalSpread.OutputValidityChanged += OnH;
            vm.HorizontalSpreadReducesPositionToMinChanged += OnH;

            vm.VerticalPosition.Value.MaximumChanged += OnV;
            vm.VerticalPosition.Value.InputValueChanged += OnV;
            vm.VerticalPosition.OutputValidityChanged += OnV;
            vm.VerticalSpread.Value.InputValueChanged += OnV;
            vm.VerticalSpread.OutputValidityChanged += OnV;
            vm.VerticalSpreadReducesPositionToMinChanged += OnV;
            vm.VerticalTravelInvertedChanged += OnV;
        }

        /// <summary>
        /// Detaches the same thirteen handlers that AddViewModelHandlers attached.
        /// </summary>
        public void RemoveViewModelHandlers(PanGraphViewModel vm)
        {
            pvm = vm;

            vm.HorizontalPosition.Value.MaximumChanged -= OnH;
            vm.HorizontalPosition.Value.InputValueChanged -= OnH;
            vm.HorizontalPosition.OutputValidityChanged -= OnH;
            vm.HorizontalSpread.Value.InputValueChanged -= OnH;
            vm.HorizontalSpread.OutputValidityChanged -= OnH;
            vm.HorizontalSpreadReducesPositionToMinChanged -= OnH;

            vm.VerticalPosition.Value.MaximumChanged -= OnV;
            vm.VerticalPosition.Value.InputValueChanged -= OnV;
            vm.VerticalPosition.OutputValidityChanged -= OnV;
            vm.VerticalSpread.Value.InputValueChanged -= OnV;
            vm.VerticalSpread.OutputValidityChanged -= OnV;
            vm.VerticalSpreadReducesPositionToMinChanged -= OnV;
            vm.VerticalTravelInvertedChanged -= OnV;
        }

        private void OnDisplayParamsChanged(PanDisplayParams displayParams)
        {
            DisplayParamsChanged?.Invoke(this, new PanDisplayParamsEventArgs()
            {
                Params = displayParams
            });
        }
    }
}
