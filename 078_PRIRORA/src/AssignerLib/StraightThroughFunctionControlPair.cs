using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// Simple class that creates a pair of StraightThroughFunction and EventAssignerControl.
    /// </summary>
    public class StraightThroughFunctionControlPair
    {
        // Note that I'm doing this the opposite way to most of the Functions and Controls.
        // StraightThroughFunction has the EventAssignerControls and most Functions have
        // Controls which have the Functions.  In this case this class makes more sense and
        // is easier to write.
        readonly EventAssignerControl m_assignerControl;
        /// <summary>
        /// Typed as the base class because only Id is needed. The StraightThroughFunction
        /// subscribes to the control's events, so the pair stays connected for the control's
        /// lifetime.
        /// </summary>
        readonly AssignerFunction m_function;

        /// <summary>
        /// Public constructor.
        /// </summary>
        /// <param name="functionId">Id to give created StraightThroughFunction.</param>
        /// <param name="controlId">Id to give created EventAssignerControl.</param>
        public StraightThroughFunctionControlPair(FunctionId functionId, ControlId controlId)
        {
            // The control must exist before the function, because the function subscribes to its
            // events in its constructor.
            m_assignerControl = new EventAssignerControl(controlId);
            m_function = new StraightThroughFunction(functionId, m_assignerControl);
        }

        /// <summary>
        /// Id of the provided StraightThroughFunction.
        /// </summary>
        public FunctionId FunctionId { get { return m_function.Id; } }

        /// <summary>
        /// Id of the provided EventAssignerControl.
        /// </summary>
        public ControlId ControlId { get { return m_assignerControl.Id; } }
    }
}
