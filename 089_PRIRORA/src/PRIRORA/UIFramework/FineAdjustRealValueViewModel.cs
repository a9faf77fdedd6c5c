using PRIRORA.UtilsLib.Ranges;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework
{
    /// <summary>
    /// Fine control that nudges a separate coarse view model: its moves are added to the coarse
    /// value, and the coarse range caps the result.
    /// </summary>
    public class FineAdjustRealValueViewModel : RealValueViewModel
    {
        private readonly RealValueViewModel m_coarseVm;

        public FineAdjustRealValueViewModel(RealValueViewModel coarseVm) :
            base(false)
        {
            // The coarse view model is shared, not owned; it is never disposed here.
            m_coarseVm = coarseVm;
            // The fine control's default is zero, so resetting it leaves the coarse value where it
            // is.
            GetDefaultValue = () => 0;
            // A set request on the fine control only updates its own display and sends nothing
            // onward.
            RequestSetValue = DisplayFineValue;
        }

        public override void StartProcessingInput()
        {
            base.StartProcessingInput();
            // Input processing starts and stops on both controls together, so the coarse one takes
            // the writes made from here.
            m_coarseVm.StartProcessingInput();
        }

        public override void StopProcessingInput()
        {
            base.StopProcessingInput();
            m_coarseVm.StopProcessingInput();
        }

        protected override void UpdateControlPositionAndValue(double newControlPosition)
        {
            //figure out what value the real value view model needs to be to set the control position to the last control position
            //and then determine how much we need to move it based on our new control position.

            //This is needed to have fine adjustment functionality on a large range parameter - cap the high end on the coarse value
            var limitedControlPosition = RangeLimitHelper.RangeLimit(newControlPosition, 0d, 10d);
            var lastValue = ControlPositionToValue(ControlPosition);
            // The change is measured between the old and new control positions, so only relative
            // movement counts.
            var increase = (ControlPositionToValue(limitedControlPosition) - lastValue);
            var coarseValue = m_coarseVm.InputValue;
            // Example: coarse value 95, range 0 to 100, change +10 gives 105, which is limited to
            // 100.
            var desiredValue = RangeLimitHelper.RangeLimit(coarseValue + increase, m_coarseVm.Minimum, m_coarseVm.Maximum);
            // The change is recomputed after limiting, so in the example the fine value moves by
            // 5, not 10.
            increase = desiredValue - coarseValue;
            InputValue += increase;

            // The coarse value is updated locally first and then requested, so the displayed value
            // matches before any reply.
            m_coarseVm.InputValue = desiredValue;
            m_coarseVm.RequestSetValue(desiredValue);
        }

        private void DisplayFineValue(double value)
        {
            Display(value);
        }
    }
}
