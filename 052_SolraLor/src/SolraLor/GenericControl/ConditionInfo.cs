/*
 * Holds a gain offset and tells listeners whenever it is pushed to hardware. Offset is simply the
 * current real value, and OffsetChanged is raised with this object as sender, so a subscriber such
 * as DomainScope (through BuildDeployment) can read the new Offset from it. It starts at 0.0 with
 * a decibel knob, no storage and master/slave grouping.
 */
using System;
using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.NetworkTypes;



namespace SolraLor.GenericControl
{
	sealed class ConditionInfo : GainParameterControlRealGenericFunction, IOffsetsValue<double>
	{
		public double Offset
		{
			get
			{
				return CurrentRealValue.RealValue;
			}
		}

		public event EventHandler OffsetChanged;

		protected override void UpdateHardware()
		{
			base.UpdateHardware();
			// Raised after the base update, so handlers reading Offset see the value just sent.
			QuoteRegistry();
		}

		void QuoteRegistry()
		{
			// The local copy keeps the handler from becoming null between the check and the call.
			EventHandler eventHandler = OffsetChanged;
			if (eventHandler != null)
			{
				eventHandler(this, EventArgs.Empty);
			}
		}

		public ConditionInfo(FunctionId currentKeywords)
			: base(0.0)
		{
			SetFunctions(new KnobGenericAssignerFunction(currentKeywords, DisplayAs.DecibelKnob, propStoreCache, this, false, ScaleType.Linear, double.NaN, double.NaN, 1.0, DisplayUnits.InputUnits, KnobGenericAssignerFunction.LinkBehaviour.NoActivityWhenMasterModified, false), new NoGenericStorage(this), new LinkToMasterSlaveGenericGrouping(this));
			GenericAssignerFunction.SetInputValidity(InputValidity.Value, true);
		}

		static readonly string[] propStoreCache = new string[]
		{
			"GnOf",
			"Gain offset"
		};
	}
}
