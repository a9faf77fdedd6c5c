/*
 * Turns two view models into the size and position of a pan rectangle on the up-mixer graph. The
 * bias model drives the vertical offset, and the divergence model drives the width and horizontal
 * centring. Callers attach each model with its subscribe method and supply the drawing area
 * through SetMaxWidthAndHeight. After that, changes to a model's value, maximum or validity
 * recompute that model's axis. Both axes write into one shared PanDisplayParams instance under a
 * single lock. Every update that runs to completion raises DisplayParamsChanged with that same
 * instance.
 */
using System;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Calculates the pan display params of the up-mixer graph from the bias and divergence values
    /// </summary>
    public class UpMixerGraphParamsCalculator
    {
        /// <summary>
        /// This is the tolerance used when comparing a computed size with the full area.
        /// </summary>
        private const double ZeroVariance = 0.001;

        private const double HorizontalBias = 0;
        /// <summary>
        /// The divergence control position is measured against this span. A position of 0 gives the
        /// full width, and 10 or more from zero gives the minimum.
        /// </summary>
        private const double HorizontalWindow = 10.0;

        private readonly PanDisplayParams _displayParams = new PanDisplayParams();

        private readonly object _lock = new object();

        private RealAssignerControlViewModel _horizontalViewModel;

        /// <summary>
        /// This is the smallest rectangle side in pixels: 5% of the height, floored, and at least
        /// 3.
        /// </summary>
        private int _minDisplaySupport;

        private double _maxWidth;

        private double _maxHeight;

        private RealAssignerControlViewModel _verticalViewModel;

        public EventHandler DisplayParamsChanged;

        public void SetMaxWidthAndHeight(double maxWidth, double maxHeight)
        {
            lock (_lock)
            {
                _maxWidth = maxWidth;
                _maxHeight = maxHeight;

                // For example, a height of 200 gives 10, while a height of 40 gives 2, which is
                // raised to 3.
                _minDisplaySupport = (int)Math.Floor(0.05 * _maxHeight);
                if (_minDisplaySupport < 3)
                    _minDisplaySupport = 3;

                // Recalculation runs only after a bias model is attached. The updates re-enter
                // _lock, which Monitor allows on the same thread.
                if (_verticalViewModel != null)
                {
                    UpdateVerticalParams(this, EventArgs.Empty);
                    UpdateHorizontalParams(this, EventArgs.Empty);
                }
            }
        }

        private void UpdateVerticalParams(object sender, EventArgs e)
        {
            lock (_lock)
            {
                // An area smaller than the minimum side leaves the previous parameters unchanged
                // and raises no event.
                if (_maxWidth < _minDisplaySupport || _maxHeight < _minDisplaySupport)
                    return;

                _displayParams.YSpreadInverted = false;

                _displayParams.Height = _minDisplaySupport;

                var maxY = _verticalViewModel.Value.Maximum;

                // A zero maximum (HorizontalBias is 0) takes the else branch, which avoids
                // dividing by it.
                if (Math.Abs(_displayParams.Height - _maxHeight) > ZeroVariance && maxY != HorizontalBias)
                {
                    // An invalid input uses 0.5. For example, input 0.5, height 200, minimum 10
                    // and maximum 1 give 0.5*190/1 = 95. The result is then clamped so the
                    // rectangle stays inside the height.
                    var tmpY = (_verticalViewModel.InputValid == InputValidity.InputValid ? _verticalViewModel.Value.InputValue : 0.5) * (_maxHeight - _minDisplaySupport) / maxY;
                    if (tmpY < 0)
                        tmpY = 0;
                    else if (tmpY + _displayParams.Height > _maxHeight)
                        tmpY = _maxHeight - _displayParams.Height;

                    _displayParams.YOffset = tmpY;
                }
                else
                {
                    _displayParams.YOffset = 0;
                }

                OnDisplayParamsChanged(_displayParams);
            }
        }

        private void UpdateHorizontalParams(object sender, EventArgs e)
        {
            lock (_lock)
            {
                if (_maxWidth < _minDisplaySupport || _maxHeight < _minDisplaySupport)
                    return;

                // An invalid output uses a position equal to the window, which gives the minimum
                // width.
                var controlPos = _horizontalViewModel.OutputValid == OutputValidity.OutputValid
                                     ? Math.Abs(_horizontalViewModel.Value.ControlPosition)
                                     : HorizontalWindow;

                _displayParams.XSpreadInverted = false;

                // For example, position 4, width 300 and minimum 10 give 6*290/10+10 = 184.
                _displayParams.Width = Math.Abs(HorizontalWindow - controlPos) * (_maxWidth - _minDisplaySupport) / HorizontalWindow + _minDisplaySupport;

                if (Math.Abs(_displayParams.Width - _maxWidth) > ZeroVariance && HorizontalWindow != HorizontalBias)
                {
                    // This works out to half the full width: 300 gives 145+5 = 150. Subtracting
                    // that from the width and then half the rectangle centres it, so 150-92 = 58.
                    var temporaryHorizontalParameter = Math.Abs(HorizontalWindow) * (_maxWidth - _minDisplaySupport) / (HorizontalWindow * 2) + _minDisplaySupport / 2.0;
                    temporaryHorizontalParameter = _maxWidth - temporaryHorizontalParameter;

                    temporaryHorizontalParameter -= _displayParams.Width / 2;
                    if (temporaryHorizontalParameter < 0)
                        temporaryHorizontalParameter = 0;
                    else if (temporaryHorizontalParameter + _displayParams.Width > _maxWidth)
                        temporaryHorizontalParameter = _maxWidth - _displayParams.Width;

                    _displayParams.XOffset = temporaryHorizontalParameter;
                }
                else
                {
                    _displayParams.XOffset = 0;
                }

                OnDisplayParamsChanged(_displayParams);
            }
        }

        /// <summary>
        /// Store the model before hooking its events, because the update handlers read the stored
        /// field.
        /// </summary>
        public void SubscribeToBiasVm(RealAssignerControlViewModel vm)
        {
            _verticalViewModel = vm;
            vm.Value.InputValueChanged += UpdateVerticalParams;
            vm.Value.MaximumChanged += UpdateVerticalParams;
            vm.InputValidityChanged += UpdateVerticalParams;
        }

        public void UnsubscribeFromBiasVm(RealAssignerControlViewModel vm)
        {
            // Clearing the field stops SetMaxWidthAndHeight from recalculating until a bias model
            // is attached again.
            _verticalViewModel = null;
            vm.Value.InputValueChanged -= UpdateVerticalParams;
            vm.Value.MaximumChanged -= UpdateVerticalParams;
            vm.InputValidityChanged -= UpdateVerticalParams;
        }

        public void SubscribeToDivergenceVm(RealAssignerControlViewModel vm)
        {
            _horizontalViewModel = vm;
            vm.Value.ControlPositionChanged += UpdateHorizontalParams;
            vm.Value.MaximumChanged += UpdateHorizontalParams;
            vm.InputValidityChanged += UpdateHorizontalParams;
        }

        public void UnsubscribeFromDivergenceVm(RealAssignerControlViewModel vm)
        {
            _horizontalViewModel = null;
            vm.Value.ControlPositionChanged -= UpdateHorizontalParams;
            vm.Value.MaximumChanged -= UpdateHorizontalParams;
            vm.InputValidityChanged -= UpdateHorizontalParams;
        }

        private void OnDisplayParamsChanged(PanDisplayParams displayParams)
        {
            // The same mutable instance is passed on every call, so a subscriber that keeps it
            // sees later changes.
            DisplayParamsChanged?.Invoke(this, new PanDisplayParamsEventArgs {Params = displayParams});
        }
    }
}
