/*
 * Function end of an assigner variable created in this process, with no display and both
 * validities set valid. A GenericValueEventArgs input has its value cast to T and raised through
 * ValueSet, which AssignerVariable<T> subscribes to.
 */
using System;

using PRIRORA.NetworkTypes;
using PRIRORA.AssignerLib;

namespace PRIRORA.AssignerLib
{
    internal class AssignerVariableFunction<T> : AssignerFunction
    {
        #region Constructors and Destructors

        // constructor
        public AssignerVariableFunction(string name, int regular, AssignerRegularity regularity, int index)
            : base(name, regularity, regular, index, DisplayAs.DisplayAsNothing, null, InputValidity.InputValid, OutputValidity.OutputValid, DisplayUnits.DisplayUnitsUnknown, baseColour: LedColourType.Red, addFunction: true)
        {
        }
        #endregion

        #region Public Events

        // event invoked when value is set, used by associated variable
        public event Action<T> ValueSet;

        #endregion

        #region Protected Members and Methods

        protected internal override void Input(ValueEventArgs e)
        {
            // Other argument types are ignored silently; a carried value that is not a T makes the
            // cast throw.
            if (e is GenericValueEventArgs genericValueEventArgs)
                ValueSet?.Invoke((T)genericValueEventArgs.Value);
        }
        #endregion
    }
}
