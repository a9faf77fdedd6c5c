/*
 * Meter assigner that never changes its function's value; it only describes one meter source for
 * preparation. Setting CleanControl or SelectEmulator calls PrepareAgain, which leads to
 * CollatePrepareData building a MeterPrepareEventArgs from the meter number and overload mode.
 * PageSerializerEditorSerializer owns one of these and pushes each integer it is set to into
 * CleanControl.
 */
#region Using Directives

using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
#endregion

namespace PRIRORA.SolraLor.GenericControl
{
// ReSharper disable InconsistentNaming
    internal sealed class ConnectionSiteEditorSerializer : GenericAssignerFunction
    // ReSharper restore InconsistentNaming
    {
        /// <summary>
        /// Domain and path type are fixed, so only the meter number varies between prepares.
        /// </summary>
        private const MeterDomain MeterDomain = NetworkTypes.MeterDomain.ExtractionControlSignal;
        private const short PathType = 0;

        private readonly static string[] AssignerCaptions = new[] { "Mtr", "Meter" };

        private MeterOverloadDisplayMode meterOverloadMode;
        /// <summary>
        /// Meter number; it stays 0 until a value is pushed in.
        /// </summary>
        private int meterNumberFull = 0;

        public ConnectionSiteEditorSerializer(FunctionId parentUri, GenericFunction genericFunction)
// ReSharper disable UnitTestsUnbypassedProductionField
			: base(parentUri, DisplayAs.DisplayNumeric, AssignerCaptions, genericFunction, DisplayUnits.dBGain)
// ReSharper restore UnitTestsUnbypassedProductionField
        {
            // Set the input validity
// ReSharper disable UnitTestsUnbypassedProductionField
			SetInputValidity(InputValidity.Real, true);
// ReSharper restore UnitTestsUnbypassedProductionField
        }

        public int CleanControl
        {
            get
            {
                return this.meterNumberFull;
            }
            set
            {
                // Equal values skip PrepareAgain, so setting the same meter number again causes no
                // new prepare.
                if(this.meterNumberFull != value)
                {
                    this.meterNumberFull = value;

                    // Mark that the function needs an update
                    PrepareAgain();
                }
            }
        }

        // ReSharper disable InconsistentNaming
        public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction)
        // ReSharper restore InconsistentNaming
        {
            // Every input is dropped: ignoreAction is true and nothing is returned, so this
            // assigner never drives the value.
            ignoreAction = true;
            return null;
        }

        public MeterOverloadDisplayMode SelectEmulator
		{
			get{ return this.meterOverloadMode; }

			// Unlike CleanControl, every set re-prepares, even when the mode is unchanged.
			set
			{
				this.meterOverloadMode = value;

				PrepareAgain();
			}
        }

        private MeterPrepareEventArgs.SourceInfo GetSourceInfo()
        {
            return new MeterPrepareEventArgs.SourceInfo(new MeterEntry(MeterDomain, PathType, CleanControl), MeterSourceFormattingInfo.FormatUnawareFormattingInfo);
        }

        // ReSharper disable InconsistentNaming
        protected override void CollatePrepareData()
        // ReSharper restore InconsistentNaming
        {
            // ReSharper disable UnitTestsUnbypassedProductionField
			if (PrepareData == null)
			{
				// Created on the first prepare and reused on later ones.
				PrepareData = new MeterPrepareEventArgs();
			}

			MeterPrepareEventArgs mpeArgs = PrepareData as MeterPrepareEventArgs;
			// ReSharper restore UnitTestsUnbypassedProductionField

            mpeArgs.SourceInfoList.Clear();
            // The list is cleared first so it always holds exactly one entry; for example, meter
            // number 3 yields the single entry (ExtractionControlSignal, 0, 3).
            mpeArgs.SourceInfoList.Add(GetSourceInfo());
			mpeArgs.MeterOverloadDisplayMode = this.meterOverloadMode;

			// Call the base class
			base.CollatePrepareData();
        }
    }
}
