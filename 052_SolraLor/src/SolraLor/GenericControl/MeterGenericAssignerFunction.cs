using System.Linq;

using PRIRORA.NetworkTypes;
using PRIRORA.GenericFunctionLib;
using PRIRORA.AssignerLib ;

namespace SolraLor.GenericControl
{
	/// <summary>
	/// A Physical Control to capture and display the meter readings from a desk
	/// </summary>
	sealed class MeterGenericAssignerFunction : GenericAssignerFunction
	{
        /// <summary>
        /// Every meter of this kind reads from this domain and subdomain; only MeterIndex chooses
        /// the channel.
        /// </summary>
        const MeterDomain meterDomain = MeterDomain.AutomationDevice;
		const short meterSubDomain = 0;
		
        readonly static string [] abbrevSpeech = new [] {"Mtr", "Meter"} ;

        public MeterGenericAssignerFunction(FunctionId id,
        		GenericFunction genericFunction) :
        							base( id, DisplayAs.Meter,
		                                  abbrevSpeech, genericFunction,
		                                  DisplayUnits.Generic)
		{
			// Marked as connected at construction so the meter works even though it takes no
			// surface input.
			this.SetInputValidity(InputValidity.Connected, true);
		}
		
		int meterIndex;
		MeterOverloadDisplayMode overloadDisplayMode;
		
		public int MeterIndex {
			get {
				return meterIndex;
			}
			set {
				// Skips the prepare when the index has not changed; the OverloadDisplayMode setter
				// has no such check.
				if (meterIndex==value)
					return;
				meterIndex = value;
				PrepareAgain();
			}
		}
		
		public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue,
		                                              ValueEventArgs currentUngroupedValue,
		                                              ValueEventArgs linkedRawInputVal, out bool ignoreAction) {
			// this function only captures meter data and does not pass anything back
			// to the surface, thus always ignore any action from hardware input to this function;
			// any control values are left as they are in this case
			ignoreAction = true;
			// Null together with ignoreAction = true tells the base to leave the current control
			// value as it is.
			return null;
		}
		
		public MeterOverloadDisplayMode OverloadDisplayMode {
			get {
				return overloadDisplayMode;
			}
			set {
				overloadDisplayMode = value;
				PrepareAgain();
			}
		}

		MeterPrepareEventArgs.SourceInfo CreateSourceInfo() {
			return new MeterPrepareEventArgs.SourceInfo(new MeterEntry(meterDomain,
		         meterSubDomain, MeterIndex, 0),
				MeterSourceFormattingInfo.FormatUnawareFormattingInfo);
		}
		
		protected override void CollatePrepareData()
		{
			// Created on first use. Later calls reuse the same object, so the source list must be
			// cleared before it is filled again.
			if (PrepareData==null) {
				PrepareData = new MeterPrepareEventArgs();
			}
			MeterPrepareEventArgs p;
			p = PrepareData as MeterPrepareEventArgs;

			p.SourceInfoList.Clear();
			p.SourceInfoList.Add(CreateSourceInfo());
			p.MeterOverloadDisplayMode = overloadDisplayMode;
			
			// Base is called last so that it publishes the meter-specific data filled in above.
			base.CollatePrepareData();
		}
	}
}
