using System;
using AttachedCommandBehavior;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Assigner
{
    /// <summary>
    /// A view model for handling panner X/Y and X/Z graphs
    /// </summary>
    public class PanGraphViewModel : ViewModel
    {
        #region Private members

        /// <summary>
        /// Control positions span 0 to 10 on each graph axis, and every on-screen bound below is
        /// computed inside this range.
        /// </summary>
        private const double MinCtrlPosition = 0.0;
        private const double MaxCtrlPosition = 10.0;

        private readonly RealAssignerControlViewModel m_horizontalPositionVm;
        private readonly RealAssignerControlViewModel m_horizontalSpreadVm;
        private readonly RealAssignerControlViewModel m_verticalPositionVm;
        private readonly RealAssignerControlViewModel m_verticalSpreadVm;
        #endregion


        #region Construction / Initialization

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="horizontalPositionVm">Horizontal position view model</param>
        /// <param name="horizontalSpreadVm">Horizontal spread view model</param>
        /// <param name="verticalPositionVm">Vertical position view model</param>
        /// <param name="verticalSpreadVm">Vertical spread view model</param>
        public PanGraphViewModel(RealAssignerControlViewModel horizontalPositionVm, RealAssignerControlViewModel horizontalSpreadVm, RealAssignerControlViewModel verticalPositionVm, RealAssignerControlViewModel verticalSpreadVm)
        {
            // The four view models are held as given, and none is checked for null. The
            // constructor subscribes to their events straight away, so a null argument throws
            // here.
            m_horizontalPositionVm = horizontalPositionVm;
            m_horizontalSpreadVm = horizontalSpreadVm;
            m_verticalPositionVm = verticalPositionVm;
            m_verticalSpreadVm = verticalSpreadVm;

            // The command must exist before the view binds to ReapplySpreadValuesCommand, so it is
            // created ahead of the event wiring.
            Initialize();

            VerticalPosition.DisplayAsChanged += OnVerticalPositionDisplayAsChanged;
            HorizontalPosition.Value.ValueChanged += OnHorizontalPositionValueChanged;
            VerticalPosition.Value.ValueChanged += OnVerticalPositionValueChanged;
            // A change in output validity reuses the value handler. Validity decides whether the
            // object bounds fall back to the full 0 to 10 range, so both kinds of change need the
            // same notifications.
            HorizontalPosition.OutputValidityChanged += OnHorizontalPositionValueChanged;
            VerticalPosition.OutputValidityChanged += OnVerticalPositionValueChanged;

            HorizontalSpread.DisplayAsChanged += OnHorizontalSpreadDisplayAsChanged;
            VerticalSpread.DisplayAsChanged += OnVerticalSpreadDisplayAsChanged;
            // The sign of the spread minimum decides whether the spread line is mirrored about the
            // centre, so a change to the minimum recomputes both spread-line bounds.
            HorizontalSpread.Value.MinimumChanged += OnHorizontalSpreadMinimumChanged;
            VerticalSpread.Value.MinimumChanged += OnVerticalSpreadMinimumChanged;
            HorizontalSpread.Value.ValueChanged += OnHorizontalSpreadValueChanged;
            VerticalSpread.Value.ValueChanged += OnVerticalSpreadValueChanged;
            HorizontalSpread.OutputValidityChanged += OnHorizontalSpreadValueChanged;
            VerticalSpread.OutputValidityChanged += OnVerticalSpreadValueChanged;
        }



        #endregion


        #region Public properties

        /// <summary>
        /// The horizontal position view model (X graph)
        /// </summary>
        public RealAssignerControlViewModel HorizontalPosition { get { return m_horizontalPositionVm; } }

        /// <summary>
        /// The horizontal spread view model (X graph)
        /// </summary>
        public RealAssignerControlViewModel HorizontalSpread { get { return m_horizontalSpreadVm; } }

        /// <summary>
        /// The vertical position view model (Y or Z graph)
        /// </summary>
        public RealAssignerControlViewModel VerticalPosition { get { return m_verticalPositionVm; } }

        /// <summary>
        /// The vertical spread view model (Y or Z graph)
        /// </summary>
        public RealAssignerControlViewModel VerticalSpread { get { return m_verticalSpreadVm; } }

        /// <summary>
        /// Whether the horizontal spread reduces to its minimum position on screen
        /// 
        /// Horizontal spread reduces to its minimum when
        /// HorizontalSpread.DisplayAs != DisplayAs.Width
        /// </summary>
        public bool HorizontalSpreadReducesPositionToMin { get { return ReducesToMin(HorizontalSpread); } }

        /// <summary>
        /// Whether the vertical spread reduces to its minimum position on screen
        /// 
        /// Vertical spread reduces to its minimum when VerticalSpread.DisplayAs != DisplayAs.Width
        /// </summary>
        public bool VerticalSpreadReducesPositionToMin { get { return ReducesToMin(VerticalSpread); } }

        /// <summary>
        /// Whether the vertical travel on screen is inverted
        /// 
        /// Vertical travel is inverted when VerticalPosition.DisplayAs == DisplayAs.Percentage
        /// </summary>
        public bool VerticalTravelInverted { get { return VerticalPosition.DisplayAs == DisplayAs.Percentage; } }

        /// <summary>
        /// The minimum position showing for the horizontal speaker on screen
        /// </summary>
        public double HorizontalMinimumCtrlPosition { get { return ObjectMinimumCtrlPosition(HorizontalSpread); } }

        /// <summary>
        /// The maximum position showing for the horizontal speaker on screen
        /// </summary>
        public double HorizontalMaximumCtrlPosition { get { return ObjectMaximumCtrlPosition(HorizontalSpread); } }

        /// <summary>
        /// The minimum position showing for the vertical speaker on screen
        /// </summary>
        public double VerticalMinimumCtrlPosition { get { return ObjectMinimumCtrlPosition(VerticalSpread); } }

        /// <summary>
        /// The maximum position showing for the vertical speaker on screen
        /// </summary>
        public double VerticalMaximumCtrlPosition { get { return ObjectMaximumCtrlPosition(VerticalSpread); } }

        /// <summary>
        /// The minimum position showing for the horizontal spread line on screen
        /// </summary>
        public double HorizontalSpreadMinimumCtrlPosition { get { return SpreadMinimumCtrlPosition(HorizontalPosition, HorizontalSpread); } }

        /// <summary>
        /// The maximum position showing for the horizontal spread line on screen
        /// </summary>
        public double HorizontalSpreadMaximumCtrlPosition { get { return SpreadMaximumCtrlPosition(HorizontalPosition, HorizontalSpread); } }

        /// <summary>
        /// The minimum position showing for the vertical spread line on screen
        /// </summary>
        public double VerticalSpreadMinimumCtrlPosition { get { return SpreadMinimumCtrlPosition(VerticalPosition, VerticalSpread); } }

        /// <summary>
        /// The maximum position showing for the vertical spread line on screen
        /// </summary>
        public double VerticalSpreadMaximumCtrlPosition { get { return SpreadMaximumCtrlPosition(VerticalPosition, VerticalSpread); } }

        /// <summary>
        /// Command to call in order to reapply the spread values
        /// </summary>
        public System.Windows.Input.ICommand ReapplySpreadValuesCommand { get; private set; }

        #endregion


        #region Public events

        public event EventHandler HorizontalSpreadReducesPositionToMinChanged;
        /// <summary>
        /// Raises the property notification first and the plain event second, so bound views update
        /// before code-level listeners run.
        /// </summary>
        protected virtual void OnHorizontalSpreadReducesPositionToMinChanged()
        {
            OnPropertyChanged("HorizontalSpreadReducesPositionToMin");

            if (HorizontalSpreadReducesPositionToMinChanged != null)
                HorizontalSpreadReducesPositionToMinChanged(this, EventArgs.Empty);
        }

        public event EventHandler VerticalSpreadReducesPositionToMinChanged;
        protected virtual void OnVerticalSpreadReducesPositionToMinChanged()
        {
            OnPropertyChanged("VerticalSpreadReducesPositionToMin");

            if (VerticalSpreadReducesPositionToMinChanged != null)
                VerticalSpreadReducesPositionToMinChanged(this, EventArgs.Empty);
        }

        public event EventHandler VerticalTravelInvertedChanged;
        protected virtual void OnVerticalTravelInvertedChanged()
        {
            OnPropertyChanged("VerticalTravelInverted");

            if (VerticalTravelInvertedChanged != null)
                VerticalTravelInvertedChanged(this, EventArgs.Empty);
        }
        #endregion


        #region Private methods

        /// <summary>
        /// Initialize the object
        /// </summary>
        private void Initialize()
        {
            ReapplySpreadValuesCommand = new SimpleCommand
            {
                ExecuteDelegate = ReapplySpreadValues
            };
        }

        /// <summary>
        /// Only the vertical position's DisplayAs is watched, because VerticalTravelInverted is
        /// derived from that alone.
        /// </summary>
        private void OnVerticalPositionDisplayAsChanged(object sender, EventArgs e)
        {
            OnVerticalTravelInvertedChanged();
        }

        /// <summary>
        /// A DisplayAs change on the spread switches both the object bound formulas and the
        /// spread-line formula, so all four horizontal bounds are re-announced.
        /// </summary>
        private void OnHorizontalSpreadDisplayAsChanged(object sender, EventArgs e)
        {
            OnHorizontalSpreadReducesPositionToMinChanged();
            OnPropertyChanged("HorizontalMinimumCtrlPosition");
            OnPropertyChanged("HorizontalMaximumCtrlPosition");
            OnPropertyChanged("HorizontalSpreadMinimumCtrlPosition");
            OnPropertyChanged("HorizontalSpreadMaximumCtrlPosition");
        }

        private void OnVerticalSpreadDisplayAsChanged(object sender, EventArgs e)
        {
            OnVerticalSpreadReducesPositionToMinChanged();
            OnPropertyChanged("VerticalMinimumCtrlPosition");
            OnPropertyChanged("VerticalMaximumCtrlPosition");
            OnPropertyChanged("VerticalSpreadMinimumCtrlPosition");
            OnPropertyChanged("VerticalSpreadMaximumCtrlPosition");
        }

        private void OnHorizontalSpreadMinimumChanged(object sender, EventArgs e)
        {
            OnPropertyChanged("HorizontalSpreadMinimumCtrlPosition");
            OnPropertyChanged("HorizontalSpreadMaximumCtrlPosition");
        }

        private void OnVerticalSpreadMinimumChanged(object sender, EventArgs e)
        {
            OnPropertyChanged("VerticalSpreadMinimumCtrlPosition");
            OnPropertyChanged("VerticalSpreadMaximumCtrlPosition");
        }

        /// <summary>
        /// The position value feeds only the spread-line bounds. The object bounds depend on the
        /// spread value alone.
        /// </summary>
        private void OnHorizontalPositionValueChanged(object sender, EventArgs e)
        {
            OnPropertyChanged("HorizontalSpreadMinimumCtrlPosition");
            OnPropertyChanged("HorizontalSpreadMaximumCtrlPosition");
        }

        private void OnVerticalPositionValueChanged(object sender, EventArgs e)
        {
            OnPropertyChanged("VerticalSpreadMinimumCtrlPosition");
            OnPropertyChanged("VerticalSpreadMaximumCtrlPosition");
        }

        /// <summary>
        /// The spread value feeds only the object bounds. The spread-line bounds depend on the
        /// position and the spread minimum.
        /// </summary>
        private void OnHorizontalSpreadValueChanged(object sender, EventArgs e)
        {
            OnPropertyChanged("HorizontalMinimumCtrlPosition");
            OnPropertyChanged("HorizontalMaximumCtrlPosition");
        }

        private void OnVerticalSpreadValueChanged(object sender, EventArgs e)
        {
            OnPropertyChanged("VerticalMinimumCtrlPosition");
            OnPropertyChanged("VerticalMaximumCtrlPosition");
        }

        private bool ReducesToMin(RealAssignerControlViewModel vm)
        {
            // Any DisplayAs other than Width, including values added later, counts as reducing to
            // the minimum.
            return (vm.DisplayAs != DisplayAs.Width);
        }

        private bool HasNegativeMinimum(RealAssignerControlViewModel vm)
        {
            return (vm.Value.Minimum < 0.0);
        }

        /// <summary>
        /// The spread value is treated as a percentage, and its sign is ignored. In Width mode the
        /// lower bound rises by half the range times the percentage, so 40% gives 0 + 0.4 * 5 = 2.
        /// When the output is not valid, the bound stays at 0.
        /// </summary>
        private double ObjectMinimumCtrlPosition(RealAssignerControlViewModel vm)
        {
            double result;
            if (vm.OutputValid == OutputValidity.Valid)
            {
                if (ReducesToMin(vm))
                    result = MinCtrlPosition;
                else
                    result = MinCtrlPosition + Math.Abs(vm.Value.Value / 100.0) * (MaxCtrlPosition / 2.0);
            }
            else
            {
                result = MinCtrlPosition;
            }
            return result;
        }

        /// <summary>
        /// In reducing mode the whole range shrinks from the top, so 40% gives 10 - 0.4 * 10 = 6.
        /// In Width mode it shrinks symmetrically, so 40% gives 10 - 0.4 * 5 = 8 and pairs with a
        /// minimum of 2.
        /// </summary>
        private double ObjectMaximumCtrlPosition(RealAssignerControlViewModel vm)
        {
            double result;
            if (vm.OutputValid == OutputValidity.Valid)
            {
                if (ReducesToMin(vm))
                    result = MaxCtrlPosition - Math.Abs(vm.Value.Value / 100.0) * MaxCtrlPosition;
                else
                    result = MaxCtrlPosition - Math.Abs(vm.Value.Value / 100.0) * (MaxCtrlPosition / 2.0);
            }
            else
            {
                result = MaxCtrlPosition;
            }
            return result;
        }

        /// <summary>
        /// With a negative spread minimum, the lower end mirrors the upper end about the centre.
        /// For example, a maximum of 7 gives 0 + (10 - 7) = 3. Otherwise the line starts at 0.
        /// </summary>
        private double SpreadMinimumCtrlPosition(RealAssignerControlViewModel positionVm, RealAssignerControlViewModel spreadVm)
        {
            double result;
            if (HasNegativeMinimum(spreadVm))
            {
                double ctrlPosition = SpreadMaximumCtrlPosition(positionVm, spreadVm);
                result = MinCtrlPosition + (MaxCtrlPosition - ctrlPosition);
            }
            else
            {
                result = MinCtrlPosition;
            }
            return result;
        }

        /// <summary>
        /// t is the position's normalised offset. In reducing mode it runs from 0 at the minimum to
        /// 1 at the maximum. In Width mode it is the distance from the centre divided by the half
        /// range. For example, with a range of -100..100 and a value of 50, t is 0.25 when reducing
        /// and 0.5 in Width mode. If Maximum equals Minimum, the divisor is zero and t becomes NaN
        /// or infinite.
        /// </summary>
        private double SpreadMaximumCtrlPosition(RealAssignerControlViewModel positionVm, RealAssignerControlViewModel spreadVm)
        {
            double result;
            RealValueViewModel valueVm = positionVm.Value;
            double t;
            if (ReducesToMin(spreadVm))
                t = (valueVm.Value - valueVm.Minimum) / (valueVm.Maximum - valueVm.Minimum);
            else
                t = Math.Abs((valueVm.Value - ((valueVm.Maximum + valueVm.Minimum) / 2.0)) / ((valueVm.Maximum - valueVm.Minimum) / 2.0));
            // With a negative spread minimum the line covers only half the range, so t = 0.5 gives
            // 7.5. Otherwise it covers the full range, so t = 0.5 gives 5.
            if (HasNegativeMinimum(spreadVm))
                result = MaxCtrlPosition - (MaxCtrlPosition / 2.0) * t;
            else
                result = MaxCtrlPosition - MaxCtrlPosition * t;
            return result;
        }

        /// <summary>
        /// Each spread value is written back to itself to re-push it. Whether that raises anything
        /// depends on RealValueViewModel's setter.
        /// </summary>
        private void ReapplySpreadValues(object param)
        {
            HorizontalSpread.Value.Value = HorizontalSpread.Value.Value;
            VerticalSpread.Value.Value = VerticalSpread.Value.Value;
        }
        #endregion
    }
}
