/*
 * Event arguments that carry an identifier plus a set of parameters.
 */
namespace PRIRORA.SolraLor.Parameters
{
    public class ParametersEventArgs<TId> : IdEventArgs<TId>
        where TId : struct
    {
        #region Constructor/destructor

        public ParametersEventArgs(TId id, Parameter[] parameters)
            : base(id)
        {
            m_parameters = parameters;
        }

        #endregion

        #region Implementation

        public Parameter[] Parameters
        {
            // Each read returns a new shallow copy of the array, so callers cannot replace entries
            // in the stored array, though the Parameter objects themselves are shared.
            get { return (Parameter[]) m_parameters.Clone(); }
        }

        #endregion

        //----------------------------------------------------------------------

        #region Fields

        private readonly Parameter[] m_parameters;

        #endregion
    }
}
