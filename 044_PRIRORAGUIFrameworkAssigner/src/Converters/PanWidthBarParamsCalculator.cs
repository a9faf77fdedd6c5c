/*
 * Turns the positions of a pan control and an optional width control into normalised bar
 * parameters, and raises ParamsChanged only when they really change. SetViewModels moves every
 * subscription from the old pair of view models to the new pair, then recalculates at once. Every
 * validity, position or zero change on either model triggers Recalculate. Recalculate builds a
 * full set of candidate values, starting from defaults, and hands them to ValueChange. ValueChange
 * stores all six values together and fires the event once.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.GUIFramework.Assigner.Converters
{
    public class PanWidthBarParamsCalculator
    {
        /// <summary>
        /// Either may be null. Recalculate then falls back to defaults, so a null pan model reports
        /// Invalid with a centred pan.
        /// </summary>
        private RealAssignerControlViewModel panVm, lWidthVm;
        private OutputValidity outputValid;
        private bool invertedWidth = false;
        private bool widthActive = false;
        private double panPosition;
        private double widthProportion;
        private bool panIsAtCentre;

        public event EventHandler ParamsChanged;

        public OutputValidity OutputValid { get => outputValid; private set => outputValid = value; }
        public bool InvertedWidth { get => invertedWidth; private set => invertedWidth = value; }
        public bool WidthActive { get => widthActive; private set => widthActive = value; }
        public double PanPosition { get => panPosition; private set => panPosition = value; }
        public double WidthProportion { get => widthProportion; private set => widthProportion = value; }
        public bool PanIsAtCentre { get => panIsAtCentre; private set => panIsAtCentre = value; }

        /// <summary>
        /// Full control travel used by every conversion below; its half, 5, is the centre point.
        /// </summary>
        static readonly double maxPanMicronsOffsetFromCentre = Math.Abs(10);
        /// <summary>
        /// Smallest change in either double property that counts as a real change in ValueChange.
        /// </summary>
        private const double threshold = 0.005;

        public void SetViewModels(
            RealAssignerControlViewModel panVm,
            RealAssignerControlViewModel widthVm)
        {
            // Old handlers are detached before the fields are replaced, so a previous model can no
            // longer trigger recalculation or events.
            if (this.panVm != null)
            {
                this.panVm.OutputValidityChanged -= OnViewModelChanged;
                this.panVm.Value.ControlPositionChanged -= OnViewModelChanged;
                this.panVm.Value.ZeroPositionChanged -= OnViewModelChanged;
            }

            if (this.lWidthVm != null)
            {
                this.lWidthVm.OutputValidityChanged -= OnViewModelChanged;
                this.lWidthVm.Value.ControlPositionChanged -= OnViewModelChanged;
                this.lWidthVm.Value.ZeroPositionChanged -= OnViewModelChanged;
            }

            this.panVm = panVm;
            this.lWidthVm = widthVm;

            if (this.panVm != null)
            {
                this.panVm.OutputValidityChanged += OnViewModelChanged;
                this.panVm.Value.ControlPositionChanged += OnViewModelChanged;
                this.panVm.Value.ZeroPositionChanged += OnViewModelChanged;
            }

            if (this.lWidthVm != null)
            {
                this.lWidthVm.OutputValidityChanged += OnViewModelChanged;
                this.lWidthVm.Value.ControlPositionChanged += OnViewModelChanged;
                this.lWidthVm.Value.ZeroPositionChanged += OnViewModelChanged;
            }

            // Runs even when both arguments are null, which resets the properties to their
            // defaults.
            Recalculate();
        }

        private void OnViewModelChanged(object sender, System.EventArgs e)
        {
            Recalculate();
        }

        private void Recalculate()
        {
            // Defaults used when the pan model is missing or invalid: centred pan, width inactive
            // and not inverted.
            var panOutputValid = OutputValidity.Invalid;
            var panPos = 0.5;
            var sWidthProp = 0.0;
            var panAtCentre = true;
            var sWidthActive = false;
            var sInvertedWidth = false;

            if (panVm != null)
            {
                panOutputValid = panVm.OutputValid;

                if (panOutputValid == OutputValidity.Valid)
                {
                    panPos = CalculateProportion(panVm.Value);

                    panAtCentre = CalculatePanIsAtCentre(panVm.Value);

                    // Width is only evaluated while pan is valid; a valid width with an invalid
                    // pan still reports WidthActive false.
                    sWidthActive = lWidthVm != null && lWidthVm.OutputValid == OutputValidity.Valid;

                    if (sWidthActive)
                    {
                        sWidthProp = CalculateWidth(lWidthVm.Value);

                        sInvertedWidth = CalculateWidthInverted(lWidthVm.Value);
                    }
                }
            }

            ValueChange(
                panOutputValid,
                sWidthActive,
                sInvertedWidth,
                panAtCentre,
                panPos,
                sWidthProp);
        }

        private void ValueChange(
            OutputValidity _outputValid,
            bool _widthActive,
            bool _invertedWidth,
            bool _panIsAtCentre,
            double _panPosition,
            double _proportionOfWidth)
        {
            // Booleans and validity must match exactly, while doubles only count when they move by
            // more than threshold. The stored value is not updated on smaller moves, so slow drift
            // builds up against the last stored value until it exceeds 0.005.
            if (_outputValid != OutputValid ||
                _invertedWidth != InvertedWidth ||
                _widthActive != WidthActive ||
                _panIsAtCentre != PanIsAtCentre ||
                DifferentEnough(_panPosition, PanPosition) ||
                DifferentEnough(_proportionOfWidth, WidthProportion))
            {
                OutputValid = _outputValid;
                WidthActive = _widthActive;
                InvertedWidth = _invertedWidth;
                PanIsAtCentre = _panIsAtCentre;
                PanPosition = _panPosition;
                WidthProportion = _proportionOfWidth;

                ParamsChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Clamps the position to 0..10 and scales it to 0..1. For example 7.5 gives 0.75, -2 gives
        /// 0 and 12 gives 1.
        /// </summary>
        private double CalculateProportion(RealValueViewModel vm)
        {
            var posMicrons = vm.ControlPosition;

            if (posMicrons < 0.0)
                posMicrons = 0.0;

            if (posMicrons > maxPanMicronsOffsetFromCentre)
                posMicrons = maxPanMicronsOffsetFromCentre;

            return posMicrons / maxPanMicronsOffsetFromCentre;
        }

        /// <summary>
        /// Distance from centre as a fraction of the half range, without clamping. Positions 2 and
        /// 8 both give |5-2|/5 = 0.6, and 12 gives 1.4.
        /// </summary>
        private double CalculateWidth(RealValueViewModel vm)
        {
            var halfMax = maxPanMicronsOffsetFromCentre / 2.0;
            return Math.Abs(halfMax - vm.ControlPosition) / halfMax;
        }

        private bool CalculatePanIsAtCentre(RealValueViewModel vm)
        {
            var halfMax = maxPanMicronsOffsetFromCentre / 2.0;
            // True only within 0.1 of centre; 5.05 counts, 5.1 does not.
            return Math.Abs(vm.ControlPosition - halfMax) < 0.1;
        }

        /// <summary>
        /// Tells apart the two sides that CalculateWidth maps to the same proportion: 2 is
        /// inverted, 8 is not.
        /// </summary>
        private bool CalculateWidthInverted(RealValueViewModel vm)
        {
            return vm.ControlPosition < Math.Abs(10) / 2.0;
        }

        private static bool DifferentEnough(double a, double b)
        {
            return (Math.Abs(a - b) > threshold);
        }
    }
}
