/*
 * Keeps a graph calculator, and the graph's validity and colour, in step with up to four
 * real-valued controls that derived classes assign through the protected properties. Each
 * control's value change is pushed into the CompDynGraphCalc created in the constructor. Validity
 * changes recompute GraphOutputValidity, and colour changes recompute GraphColour. Any control may
 * be null; null controls are skipped by every handler and by the validity check.
 */
using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Assigner.Dynamics
{
    /// <summary>
    /// Represents the <see cref="TransferFunctionViewModel"/> for all <see cref="DynamicsSectionViewModel"/>s that
    /// use the comp functions.
    /// </summary>
    public abstract class DynamicsSectionCompTransferFunctionViewModel : 
        DynamicsSectionTransferFunctionViewModel
    {

        #region --- Private Fields ---

        private RealAssignerControlViewModel m_threshold;
        private RealAssignerControlViewModel m_ratio;
        private RealAssignerControlViewModel m_knee;
        private RealAssignerControlViewModel m_makeUp;

        #endregion

        /// <summary>
        /// Is null if GraphCalculator is replaced by anything other than a CompDynGraphCalc; the
        /// value handlers use it without a check, so they depend on the instance set in the
        /// constructor.
        /// </summary>
        private PRIRORA.DisplayUtils.CompDynGraphCalc CompGraphCalculator
            => GraphCalculator as PRIRORA.DisplayUtils.CompDynGraphCalc;

        protected RealAssignerControlViewModel ThresholdRealVm
        {
            get => m_threshold;

            // Unsubscribing from the old control before subscribing to the new one stops a
            // replaced control from driving the graph, and reassigning the same instance leaves
            // one subscription rather than two. Assigning does not push the current value or
            // refresh validity or colour; that happens only when the control next raises an event
            // or a derived class calls the update methods.
            set
            {
                if (m_threshold != null)
                {
                    m_threshold.Value.InputValueChanged -= OnThresholdChanged;
                    m_threshold.OutputValidityChanged -= OnOutputValidityChanged;
                    m_threshold.MainColourChanged -= OnMainColourChanged;
                }

                m_threshold = value;

                if (m_threshold != null)
                {
                    m_threshold.Value.InputValueChanged += OnThresholdChanged;
                    m_threshold.OutputValidityChanged += OnOutputValidityChanged;
                    // Only the threshold control subscribes to colour changes, so it alone sets
                    // the graph colour.
                    m_threshold.MainColourChanged += OnMainColourChanged;
                }
            }
        }

        protected RealAssignerControlViewModel RatioRealVm
        {
            get => m_ratio;

            set
            {
                if (m_ratio != null)
                {
                    m_ratio.Value.InputValueChanged -= OnRatioChanged;
                    m_ratio.OutputValidityChanged -= OnOutputValidityChanged;
                }

                m_ratio = value;

                if (m_ratio != null)
                {
                    m_ratio.Value.InputValueChanged += OnRatioChanged;
                    m_ratio.OutputValidityChanged += OnOutputValidityChanged;
                }
            }
        }

        protected RealAssignerControlViewModel KneeRealVm
        {
            get => m_knee;

            set
            {
                if (m_knee != null)
                {
                    m_knee.Value.InputValueChanged -= OnKneeChanged;
                    m_knee.OutputValidityChanged -= OnOutputValidityChanged;
                }

                m_knee = value;

                if (m_knee != null)
                {
                    m_knee.Value.InputValueChanged += OnKneeChanged;
                    m_knee.OutputValidityChanged += OnOutputValidityChanged;
                }
            }
        }

        protected RealAssignerControlViewModel MakeUpRealVm
        {
            get => m_makeUp;

            set
            {
                if (m_makeUp != null)
                {
                    m_makeUp.Value.InputValueChanged -= OnMakeUpChanged;
                    m_makeUp.OutputValidityChanged -= OnOutputValidityChanged;
                }

                m_makeUp = value;

                if (m_makeUp != null)
                {
                    m_makeUp.Value.InputValueChanged += OnMakeUpChanged;
                    m_makeUp.OutputValidityChanged += OnOutputValidityChanged;
                }
            }
        }

        protected DynamicsSectionCompTransferFunctionViewModel(int numPlotPoints) : base(numPlotPoints)
        {
            // The calculator has to be a CompDynGraphCalc, because CompGraphCalculator casts to
            // that type.
            GraphCalculator = new PRIRORA.DisplayUtils.CompDynGraphCalc(NumPlotPoints, 80.0);
        }

        protected void UpdateGraphOutputValidity()
        {
            // Becomes Invalid as soon as any non-null control reports Invalid. Null controls count
            // as valid, so with no controls assigned the result is Valid, and any other state a
            // control reports also leaves it Valid.
            GraphOutputValidity = (m_threshold != null && m_threshold.OutputValid == OutputValidity.Invalid) ||
                                  (m_ratio != null && m_ratio.OutputValid == OutputValidity.Invalid) ||
                                  (m_knee != null && m_knee.OutputValid == OutputValidity.Invalid) ||
                                  (m_makeUp != null && m_makeUp.OutputValid == OutputValidity.Invalid)
                                      ? OutputValidity.Invalid
                                      : OutputValidity.Valid;
        }

        protected void UpdateGraphColour()
        {
            // With no threshold control, GraphColour keeps its previous value.
            if (m_threshold != null)
            {
                GraphColour = m_threshold.MainColour;
            }
        }

        private void OnOutputValidityChanged(object sender, EventArgs e)
        {
            UpdateGraphOutputValidity();
        }

        private void OnMainColourChanged(object sender, EventArgs e)
        {
            UpdateGraphColour();
        }

        private void OnThresholdChanged(object sender, EventArgs e)
        {
            if (m_threshold != null)
            {
                // SetValues takes its settings by position, as the four handlers pass them: ratio
                // first, make-up second, threshold third, knee fourth. Each handler fills only its
                // own slot and passes null in the slots before it.
                CompGraphCalculator.SetValues(null, null, m_threshold.Value.InputValue);
            }
        }

        private void OnRatioChanged(object sender, EventArgs e)
        {
            if (m_ratio != null)
            {
                CompGraphCalculator.SetValues(m_ratio.Value.InputValue);
            }
        }

        private void OnKneeChanged(object sender, EventArgs e)
        {
            if (m_knee != null)
            {
                CompGraphCalculator.SetValues(null, null, null, m_knee.Value.InputValue);
            }
        }

        private void OnMakeUpChanged(object sender, EventArgs e)
        {
            if (m_makeUp != null)
            {
                CompGraphCalculator.SetValues(null, m_makeUp.Value.InputValue);
            }
        }
    }
}
