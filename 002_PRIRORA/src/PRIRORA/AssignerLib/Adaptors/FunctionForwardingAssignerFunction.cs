/*
 * Forwards input to one of several switched controls, chosen by mapping the selector control's
 * display value to an index with a caller-supplied delegate. When the selector's display changes,
 * the chosen control becomes current, its cached prepare data (if any) is applied, and its display
 * is refreshed. Prepare changes from every switched control are cached per control under a lock,
 * but only the current control's prepare and display changes reach this function. Input goes to
 * the current control, or is dropped when none is selected.
 */
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib.Adaptors
{
	public partial class FunctionForwardingAssignerFunction<TSelectionValueEventArgs> : AssignerFunction
		where TSelectionValueEventArgs : ValueEventArgs
	{
		/// <summary>
		/// Maps a selector value to an index into switchedControls; a negative or too-large result
		/// leaves no control selected.
		/// </summary>
		public delegate int ValueEventArgsToIndex(TSelectionValueEventArgs args);

	    /// <summary>
	    /// Builds the FunctionId from its four parts and chains to the constructor that takes a
	    /// FunctionId.
	    /// </summary>
	    public FunctionForwardingAssignerFunction(
			string functionName,
			AssignerRegularity functionRegularity,
			int functionRegular,
			int functionIndex,
			FunctionId selectorFunctionId,
			AssignerFunctionLocation selectorFunctionLocation,
			ValueEventArgsToIndex valueEventArgsToIndex,
			AssignerFunctionLocation switchedFunctionsLocation,
			params FunctionId[] switchedFunctionsIds)
			: this(new FunctionId(functionName, functionRegularity, functionRegular, functionIndex), selectorFunctionId, selectorFunctionLocation, valueEventArgsToIndex, switchedFunctionsLocation, switchedFunctionsIds)
		{
		}

        private void ApplyPrepareData(PrepareEventArgs prepareData)
        {
            // Stores a clone rather than the cached instance, then re-prepares the controls with
            // the display step suppressed.
            PrepareData = (PrepareEventArgs)prepareData.Clone();
            PrepareAllControls(AssignableFunction.PrepareDisplayAction.DontCallDisplay);
        }

        protected override void CollatePrepareData()
        {
            // Existing prepare data is kept; the default, with input and output both invalid, is
            // used only when none has been applied yet.
            if (PrepareData != null) return;

            PrepareData = DefaultPrepareData;
        }

        /// <summary>
        /// The selector's prepare changes are ignored; only its display value drives selection.
        /// </summary>
        private void SelectorControl_PrepareChanged(object sender, PrepareEventArgs e)
        {
        }

        private void SelectorControl_DisplayChanged(object sender, ValueEventArgs valueEventArgs)
        {
            TSelectionValueEventArgs e = valueEventArgs as TSelectionValueEventArgs;
            PriroraAssert.Assert(e != null,
                "FunctionForwardingAssignerFunction.SelectorControl_DisplayChanged: e must be non-null and of type TSelectionValueEventArgs.");
            // With three switched controls, an index of 2 selects switchedControls[2], while 3 or
            // -1 gives null.
            int i = valueEventArgsToIndex(e);
            currentControl = (i >= 0 && i < switchedControls.Length) ? switchedControls[i] : null;

            // Works on one snapshot of currentControl for the rest of the handler.
            var control = currentControl;
            if (control != null)
            {
                PrepareEventArgs prepareData = null;
                // The lock guards the dictionary that SwitchedControl_PrepareChanged also writes.
                lock (prepareDataLock)
                {
                    prepareDataByControl.TryGetValue(control, out prepareData);
                }

                // A control that has never reported prepare data leaves the current PrepareData
                // unchanged.
                if (prepareData != null)
                {
                    ApplyPrepareData(prepareData);
                }
                control.RefreshDisplay();
            }
            else
            {
                // Traced as Error in development mode and as Information otherwise; currentControl
                // stays null, so Input drops events until a valid index arrives.
                global::Assigner.WindowLayout.windowID.TraceEvent(ProcessUtil.IsInDevelopmentMode ? TraceEventType.Error : TraceEventType.Information, string.Format("SelectorControl for {0} yielded invalid Control index {1}", Id, i));
            }
        }

        private void SwitchedControl_PrepareChanged(object sender, PrepareEventArgs e)
        {
            var eventAssignerControl = sender as EventAssignerControl;
            if (eventAssignerControl != null)
            {
                lock (prepareDataLock)
                {
                    // Only the latest prepare data per control is kept, so it can be reapplied
                    // when that control is selected later.
                    prepareDataByControl[eventAssignerControl] = e;
                }

                // Inactive controls only update the cache.
                if (currentControl == eventAssignerControl)
                {
                    ApplyPrepareData(e);
                }
            }
        }

        private void SwitchedControl_DisplayChanged(object sender, ValueEventArgs e)
        {
            // Displays from controls that are not currently selected are suppressed.
            if (currentControl == (sender as EventAssignerControl)) SendToDisplays(e);
        }

        protected internal override void Input(ValueEventArgs e)
        {
            var activeControl = currentControl;
            // With no control selected the input is discarded.
            activeControl?.Send(e);
        }

        private EventAssignerControl currentControl;
        private readonly ValueEventArgsToIndex valueEventArgsToIndex;
        private readonly EventAssignerControl[] switchedControls;
        private readonly Dictionary<EventAssignerControl, PrepareEventArgs> prepareDataByControl = new Dictionary<EventAssignerControl, PrepareEventArgs>();
        private readonly object prepareDataLock = new object();

        /// <summary>
        /// Shared by all instances as the fallback for CollatePrepareData.
        /// </summary>
        private static readonly PrepareEventArgs DefaultPrepareData = new PrepareEventArgs
        {
            InputValid = InputValidity.Invalid,
            OutputValid = OutputValidity.Invalid
        };
	}
}
