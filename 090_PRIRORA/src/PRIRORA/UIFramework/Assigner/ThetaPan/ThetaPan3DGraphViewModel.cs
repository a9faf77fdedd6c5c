/*
 * Extends ThetaPanGraphViewModel with height and bottom-top controls, each either supplied by the
 * caller or created, owned and added as a child here. Each of the two controls caps the other: a
 * height change recomputes the bottom-top maximum, and a bottom-top change recomputes the height
 * maximum, both on a 0 to 10 scale with a matching range ratio. Processing and scope loading call
 * the base class first, then handle the extra controls.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.Utils;

namespace PRIRORA.UIFramework.Assigner.ThetaPan
{
    public class ThetaPan3DGraphViewModel : ThetaPanGraphViewModel
    {
        private readonly RealAssignerControlViewModel m_panHeight;
        /// <summary>
        /// Set only when the constructor created the control, since LoadInScope builds only owned
        /// controls.
        /// </summary>
        private readonly bool m_ownsPanHeight;
        private readonly RealAssignerControlViewModel m_panBottomTop;
        private readonly bool m_ownsPanBottomTop;

        private const double CtrlMin = 0;
        private const double CtrlMax = 10;
        private const double CtrlRange = 10;
        private double m_panBottomTopCtrlMax;
        private double m_panHeightCtrlMax;

        /// <summary>Gets the pan height control.</summary>
        public RealAssignerControlViewModel PanHeight
            => m_panHeight;

        /// <summary>Gets the pan bottom-top control.</summary>
        public RealAssignerControlViewModel PanBottomTop
            => m_panBottomTop;

        public double PanBottomTopCtrlMin
            => CtrlMin;

        public double PanBottomTopCtrlMax
        {
            get => m_panBottomTopCtrlMax;
            // The Equals check raises PropertyChanged only on a real change, and the ratio is
            // announced alongside because it is derived from this maximum.
            set
            {
                if (!m_panBottomTopCtrlMax.Equals(value))
                {
                    m_panBottomTopCtrlMax = value;
                    OnPropertyChanged();
                    OnPropertyChanged(nameof(PanBottomTopCtrlRangeRatio));
                }
            }
        }

        /// <summary>
        /// Maps the span onto the fixed 10-unit scale, with the span floored at 0.1 so that it
        /// never divides by zero: a maximum of 10 gives 1, a maximum of 5 gives 2, and a maximum of
        /// 0 or below gives 100.
        /// </summary>
        public double PanBottomTopCtrlRangeRatio
            => 10 / Math.Max(0.1, PanBottomTopCtrlMax - PanBottomTopCtrlMin);

        public double PanHeightCtrlMin
            => CtrlMin;

        public double PanHeightCtrlMax
        {
            get => m_panHeightCtrlMax;
            set
            {
                if (!m_panHeightCtrlMax.Equals(value))
                {
                    m_panHeightCtrlMax = value;
                    OnPropertyChanged();
                    OnPropertyChanged(nameof(PanHeightCtrlRangeRatio));
                }
            }
        }

        public double PanHeightCtrlRangeRatio
            => 10 / Math.Max(0.1, PanHeightCtrlMax - PanHeightCtrlMin);

        public ThetaPan3DGraphViewModel(RealAssignerControlViewModel panHeight = null,
                                        RealAssignerControlViewModel panBottomTop = null,
                                        RealAssignerControlViewModel panAngle = null,
                                        RealAssignerControlViewModel panSpread = null,
                                        RealAssignerControlViewModel panWidth = null,
                                        LedAssignerControlViewModel hasRearPanWidth = null,
                                        string ctrlPrefix = "") : base(panAngle,
                                                                       panSpread,
                                                                       panWidth,
                                                                       hasRearPanWidth,
                                                                       ctrlPrefix)
        {
            // The base constructor has already run. A null height or bottom-top gets a control
            // created here and marked as owned.
            if (panHeight == null)
            {
                AddChildren(panHeight = new RealAssignerControlViewModel());
                m_ownsPanHeight = true;
            }

            if (panBottomTop == null)
            {
                AddChildren(panBottomTop = new RealAssignerControlViewModel());
                m_ownsPanBottomTop = true;
            }

            m_panHeight = panHeight;
            m_panBottomTop = panBottomTop;

            // Trigger updates.
            PanHeight.OutputValidityChanged += UpdatePanBottomTopCtrlMax;
            PanHeight.Value.InputValueChanged += UpdatePanBottomTopCtrlMax;

            PanBottomTop.OutputValidityChanged += UpdatePanHeightCtrlMax;
            PanBottomTop.Value.InputValueChanged += UpdatePanHeightCtrlMax;

            // Seeds both maxima, whose fields start at 0, before any control raises an event.
            UpdatePanBottomTopCtrlMax();
            UpdatePanHeightCtrlMax();
        }

        private void UpdatePanBottomTopCtrlMax(object sender = null, EventArgs e = null)
        {
            // An invalid height restores the full maximum of 10.
            if (PanHeight.OutputValid != OutputValidity.Valid)
            {
                PanBottomTopCtrlMax = CtrlMax;
                return;
            }

            // Height is read as a percentage: 30 gives 0.3, so the maximum becomes 10 - 3 = 7. At
            // 100 it reaches 0.
            var heightRange = PanHeight.Value.InputValue / 100.0;
            PanBottomTopCtrlMax = CtrlMax - (heightRange * 10);
        }

        private void UpdatePanHeightCtrlMax(object sender = null, EventArgs e = null)
        {
            if (PanBottomTop.OutputValid != OutputValidity.Valid)
            {
                PanHeightCtrlMax = CtrlMax;
                return;
            }

            // Bottom-top is taken as a fraction without rescaling: 0.25 gives 10 - 2.5 = 7.5, and
            // 1 gives 0.
            var bottomTopRange = (PanBottomTop.Value.InputValue - 0) / 1d;
            PanHeightCtrlMax = CtrlMax - (bottomTopRange * CtrlRange);
        }

        protected override void StartProcessingInput()
        {
            base.StartProcessingInput();

            // The self-assignment below needs PanHeight.Value to be a PropertyViewModel<double>,
            // or the cast throws InvalidCastException.
            PanHeight.Value.StartProcessingInput();

            // Force an update.
            ((PropertyViewModel<double>)PanHeight.Value).Value = ((PropertyViewModel<double>)PanHeight.Value).Value;
            PanBottomTop.Value.StartProcessingInput();
        }

        protected override void StopProcessingInput()
        {
            base.StopProcessingInput();

            PanHeight.Value.StopProcessingInput();
            PanBottomTop.Value.StopProcessingInput();
        }

        public override void LoadInScope(AssignerScope assignerScope)
        {
            // load base
            base.LoadInScope(assignerScope);

            // Uses the same prefix as the base class, so Height and BottomTop sit alongside Angle,
            // Spread and Width.
            var scope = assignerScope.Extend(m_ctrlPrefix);
            if (m_ownsPanHeight)
            {
                scope.BuildAssignerControl(PanHeight, "Height");
            }

            if (m_ownsPanBottomTop)
            {
                scope.BuildAssignerControl(PanBottomTop, "BottomTop");
            }
        }
    }
}
