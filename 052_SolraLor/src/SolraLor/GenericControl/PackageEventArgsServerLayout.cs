using System;
using PRIRORA.AssignerLib;
using PRIRORA.SolraLor;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    /// <summary>
    /// Base class for output only audio functions i.e. functions that do not support input
    /// </summary>
    public abstract class PackageEventArgsServerLayout : AssignerFunction
    {
        #region Construction

        /// <summary>
        /// Protected constructor
        /// </summary>
        /// <param name="nextPropStore"></param>
        /// <param name="syncObjectCache"></param>
        /// <param name="activeManager"></param>
        protected PackageEventArgsServerLayout(FunctionId nextPropStore, DisplayAs syncObjectCache, ValueEventArgs activeManager = null)
            : base(nextPropStore, syncObjectCache, activeManager, InputValidity.None, OutputValidity.Double, DisplayUnits.Normalised, LedColourType.Output, true)
        {
        }

        /// <summary>
        /// Convenience overload that builds the function id from its name, regularity and the two
        /// integers.
        /// </summary>
        protected PackageEventArgsServerLayout(string nextPropStore, 
            AssignerRegularity syncObjectCache,
            int activeManager, 
            int wrapperDisposed, 
            DisplayAs firstName, 
            ValueEventArgs filterInitialized = null)
            : this(new FunctionId(nextPropStore, syncObjectCache, activeManager, wrapperDisposed), firstName, filterInitialized)
        {
        }
        #endregion

        #region Overrides

        /// <summary>
        /// Only output only is allowed
        /// </summary>
        /// <param name="e"></param>
        protected sealed override void Input(ValueEventArgs e)
        {
            // Sealed so that no derived class can accept input. Any input that reaches it is
            // treated as an error.
            throw new InvalidOperationException("Can not provide input to an OutputOnlyAssignerFunction");
        }

        /// <summary>
        /// Always returns false and ignores the arguments, so input validity can never be changed
        /// after construction.
        /// </summary>
        public sealed override bool SetInputValidity(InputValidity validity, bool prepareAgain = true)
        {
            //You cannot set the input validity of an output only assigner function
            return false;
        }
        #endregion
    }
}
