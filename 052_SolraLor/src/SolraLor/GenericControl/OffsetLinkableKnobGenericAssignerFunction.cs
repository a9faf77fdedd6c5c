using System;
using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace SolraLor.GenericControl {

/// <summary>
/// Follows an IOffsetsValue&lt;double>, meaning something which has an Offset and an OffsetChanged.
/// 
/// The intention is quite simply that it offsets its display value by that Offset, updated on
/// IOffsetsValue&lt;double>.OffsetChanged. E.g. you may have a destination knob which displays values
/// between 0 and 100 and a source knob which after calculation could result in values between 40
/// and 200. An OffsetLinkableKnobGenericAssignerFunction can be used to offset the output of the source knob by
/// 40. This will give a displayed range of 0 to 100. Matching Offset to the destination knob Gain
/// also allows it to share a common offset value.
/// </summary>
sealed class OffsetLinkableKnobGenericAssignerFunction : ActionLinkableKnobGenericAssignerFunction {
	public OffsetLinkableKnobGenericAssignerFunction(FunctionId id, DisplayAs displayAs, string[] abbrevSpeech,
			RealGenericFunction displayer, double nodeLength) : base(id, displayAs, abbrevSpeech,
			displayer, false, ScaleType.DestinationLinear, nodeLength, DisplayUnits.Generic) {
	}
    
    /// <summary>
    /// Written only under offsetLock in HandleOffsetChanged; the knob's min/max limits and value
    /// conversions read it under the same lock, so they see one consistent offset.
    /// </summary>
    double offset;
    readonly object offsetLock = new object();
    
    public double Offset {
        get => offset;
        private set => offset = value;
    }

    /// <summary>
    /// Only adds a handler; there is no unfollow, so calling this twice for the same source applies
    /// each offset change twice.
    /// </summary>
    public void FollowOffset(IOffsetsValue<double> offsetsValue) {
        offsetsValue.OffsetChanged += HandleOffsetChanged;
    }
    
    void HandleOffsetChanged(object sender, EventArgs e) {
        // The handler depends on the sender being the offset source, so it reads the new offset
        // from the sender instead of from the event args.
        IOffsetsValue<double> p = sender as IOffsetsValue<double> ;
		PriroraAssert.Assert(p != null);
		
		lock (offsetLock) {
			Offset = p.Offset;
			// must also be able to recalculate min/max values when leader changes
			// but don't display
			PrepareAgainNoDisplay();
			GenericFunction.RefreshOutputs(); // causes refresh
		}
    }
    
    /// <summary>
    /// Shifts the base limits by Offset. For example, leader limits of -20 to 60 with Offset 10
    /// give this knob limits of -10 to 70.
    /// </summary>
    protected override void CollatePrepareData() {
        // call base first, so that any limits from the linked leader can be used
        // as a basis for the displayed knob limits
        base.CollatePrepareData();
        
        // must ensure that knob limits are distanced from leader's by this knob's offset
        var pm = PrepareData as RealPrepareEventArgs ;
        if (pm == null)
            return;
        
        lock (offsetLock) {
            // Scaled and travel limits must all move by the same amount; otherwise the display
            // range and the knob travel no longer match.
            pm.ScaledMax += Offset;
            pm.ScaledMin += Offset;
            pm.TravelMax += Offset;
            pm.TravelMin += Offset;
        }
    }
    
    /// <summary>
    /// Inverse of GetLinkedInputValue: a linked raw value of 50 with Offset 10 reaches the base as
    /// 40.
    /// </summary>
    public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue,
    		ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal,
    		out bool ignoreAction) {
        
        lock (offsetLock) {
            // remove offset from linked value to achieve a common offset range with leader
            var p = new RealValueEventArgs((linkedRawInputVal as RealValueEventArgs).RealValue -
			Offset );
                
            return base.AssignerAction(currentDisplayValue,
    			currentUngroupedValue, p, out ignoreAction);
        }
    }
    
    /// <summary>
    /// Both the display value and the current value are shifted, so the base sees them in the same
    /// offset range.
    /// </summary>
    public override ValueEventArgs ConvertToOutput(ValueEventArgs currentDisplayVal,
    		ValueEventArgs currentUngroupedVal, ValueEventArgs currentVal) {

        lock (offsetLock) {
            // add offset to output value to achieve a common offset range with leader
            var p = new RealValueEventArgs((currentDisplayVal as RealValueEventArgs).RealValue +
			Offset );
            var m = new RealValueEventArgs((currentVal as RealValueEventArgs).RealValue + Offset );
                
            return base.ConvertToOutput(p, currentUngroupedVal, m);
        }
    }

    /// <summary>
    /// Adds Offset to whatever the base returns. Other value types pass through unchanged, apart
    /// from the assert.
    /// </summary>
    protected override ValueEventArgs GetLinkedInputValue(ValueEventArgs inputFunctionPreviousDisplayValue,
    		ValueEventArgs inputFunctionNewDisplayValue, ValueEventArgs inputFunctionNewUngroupedValue,
    		ValueEventArgs rawInputValue) {
        		
        		var result = base.GetLinkedInputValue(inputFunctionPreviousDisplayValue, inputFunctionNewDisplayValue,
    		inputFunctionNewUngroupedValue, rawInputValue);
    		
    		var rr = result as RealValueEventArgs ;
    		
    		if (rr != null) {
    			// add offset to linked input value to get common offset range
    			result = new RealValueEventArgs(rr.RealValue + this.Offset);
    		} else {
    			// unexpected value type
    			PriroraAssert.Assert(false);
    		}
    		
    		return result;
    }
}
}
