/*
 * Presents one function that forwards to whichever of several switched functions a selector
 * currently picks. The selector's display value is turned into an index by the supplied delegate
 * and looked up in selectionMap. The chosen child's cached prepare data becomes this function's
 * prepare data. Only that child's display changes and this function's input pass between them.
 * Prepare data from every child is cached per child, so switching to a child can apply its data at
 * once.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib.Adaptors
{
	public partial class FunctionForwardingAssignerFunction<TSelectionValueEventArgs> : AssignerFunction where TSelectionValueEventArgs : ValueEventArgs
	{
        #region Private Variables
	    /// <summary>
	    /// Used when no child has supplied prepare data: input and output are invalid, with
	    /// DisplayAs.Max.
	    /// </summary>
	    private static readonly PrepareEventArgs defaultPrepareData = new PrepareEventArgs { InputValid = InputValidity.InputInvalid, OutputValid = OutputValidity.OutputInvalid, DisplayAs = DisplayAs.Max };

        private readonly EventAssignerControl[] selectionMap;
	    /// <summary>
	    /// Input and OnSelectorDisplayChanged copy this field to a local before using it, so each
	    /// of those calls works with a single value.
	    /// </summary>
	    private EventAssignerControl selectedFunction;

        private readonly ValueEventArgsToIndex valueEventArgsToIndex;
        /// <summary>
        /// Latest prepare data per child, read and written only under childLock.
        /// </summary>
        private readonly Dictionary<EventAssignerControl, PrepareEventArgs> childrensPrepareData;
        private readonly object childLock = new object();
        #endregion

        public FunctionForwardingAssignerFunction(string functionName, AssignerRegularity functionRegularity, int functionRegular, int functionIndex, FunctionId selectorFunctionId, AssignerFunctionLocation selectorFunctionLocation, ValueEventArgsToIndex valueEventArgsToIndex, AssignerFunctionLocation switchedFunctionsLocation, params FunctionId[] switchedFunctionsIds)
            : this(new FunctionId(functionName, functionRegularity, functionRegular, functionIndex), selectorFunctionId, selectorFunctionLocation, valueEventArgsToIndex, switchedFunctionsLocation, switchedFunctionsIds)
        {
        }

	    private void SetPrepareData(PrepareEventArgs prepareData)
	    {
	        // Stores a clone as this function's prepare data and re-prepares every attached
	        // control without calling Display.
	        PrepareData = (PrepareEventArgs)prepareData.Clone();
	        PrepareAllControls(AssignableFunction.PrepareDisplayAction.DontCallDisplay);
	    }

        protected override void CollatePrepareData()
	    {
	        if (PrepareData==null)
	        { // must have been nothing switched through
	            PrepareData = defaultPrepareData;
	        }
	    }

        #region EventHandlers
	    private void OnSelectorPrepare(object sender, PrepareEventArgs e)
	    {
	    }

	    private void OnSelectorDisplayChanged(object sender, ValueEventArgs e)
	    {
	        // Example: with three switched functions, indexes 0 to 2 select one, while -1 or 3
	        // clears the selection. When the selection is cleared, PrepareData keeps its last
	        // value.
	        var index = valueEventArgsToIndex(e as TSelectionValueEventArgs);
	        selectedFunction = index >= 0 && index < selectionMap.Length ? selectionMap[index] : null;
	        var activeFunction = selectedFunction;
	        if (activeFunction != null)
	        {
	            PrepareEventArgs prepareData = null;
                lock (childLock)
                {
                    childrensPrepareData.TryGetValue(activeFunction, out prepareData);
                }
                // A child that has not prepared yet leaves PrepareData unchanged; its data is
                // applied later in OnChildPrepare.
                if (prepareData != null)
                {
                    SetPrepareData(prepareData);
                }
                // Asks the newly selected child to resend its display, so this function shows that
                // child's current state.
                activeFunction.RefreshDisplay();
	        }
	    }

	    private void OnChildPrepare(object sender, PrepareEventArgs e)
        {
            var activeFunction = sender as EventAssignerControl;
            if (activeFunction != null)
            {
                lock (childLock)
                {
                    // Replaces any earlier data for this child, keeping one entry per child.
                    childrensPrepareData[activeFunction] = e;
                }
                if (ReferenceEquals(selectedFunction, activeFunction))
                {
                    SetPrepareData(e);
                }
            }
        }

        private void OnChildDisplayChanged(object sender, ValueEventArgs e)
        {
            // Display changes from children that are not selected are dropped.
            if (ReferenceEquals(selectedFunction, sender as EventAssignerControl))
            {
                SendToDisplays(e);
            }
        }
        #endregion

        protected internal override void Input(ValueEventArgs e)
	    {
	        var activeFunction = selectedFunction;
	        if (activeFunction != null)
	        {
                // With no selection, input is discarded.
                activeFunction.Send(e);
	        }
	    }

	    #region Nested Classes / Delegates

        /// <summary>
        /// Maps a selector value to an index into the switched functions. A result outside the
        /// map's range means no selection.
        /// </summary>
        public delegate int ValueEventArgsToIndex(TSelectionValueEventArgs args);

	    #endregion
	}
}
