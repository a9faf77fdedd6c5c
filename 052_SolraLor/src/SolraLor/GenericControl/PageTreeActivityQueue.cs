/*
 * Two gain knob parameters. The achieved-gain knob starts at 100 on a console and at 0 elsewhere,
 * with a plain knob assigner, no storage and master/slave grouping. The analogue-gain knob uses an
 * offset-linkable knob assigner, so its displayed value and limits shift by whatever offset it
 * follows, and keeps snapshot storage unless its automation section is disabled.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.TempestUtils;

namespace SolraLor.GenericControl
{
    sealed class AchievedGainParameterControlGenericFunction : GainParameterControlRealGenericFunction
    {
        static readonly String[] abbrevSpeech = new[] { "AcGn", "Achieved Gain" };

        /// <summary>
        /// The pretend flag counts as being on a console, so it also switches the default gain to
        /// 100.
        /// </summary>
        internal static bool IsOnConsole {
			// true, if running on a console
			get { return (ProcessUtil.IsOnAConsole || ProcessUtil.PretendOnAConsole); }
		}

		/// <summary>
		/// For example, off a console with no pretend flag this returns 0, which becomes the base
		/// starting gain.
		/// </summary>
		static double GetDefaultGain() {
			if (!IsOnConsole)
			    return 0;
			return 100;
		}

	    public AchievedGainParameterControlGenericFunction(FunctionId id) :
            base(GetDefaultGain()) {
            this.SetFunctions(new KnobGenericAssignerFunction(
                    id,
                    DisplayAs.Knob,
                    abbrevSpeech,
                    this,
                    false,
                    ScaleType.DestinationLinear,
                    Double.NaN, Double.NaN, 1.0, DisplayUnits.Generic,
                    KnobGenericAssignerFunction.LinkBehaviour.SnapshotWhileHolding,
                    false, false, 1.0
                ),
                new NoGenericStorage(this),
                new LinkToMasterSlaveGenericGrouping(this)
            );
        }
    }

    /// Analogue gain knob which can follow a gain offset
    sealed class AnalogueGainParameterControlGenericFunction : GainParameterControlRealGenericFunction {
        static readonly string[] abbrevSpeech = new string[] { "Gain", "Analogue Gain" };
        /// <summary>
        /// Passed to the offset-linkable knob assigner as its node length.
        /// </summary>
        const double nodeLength = 0.5;

        public AnalogueGainParameterControlGenericFunction(FunctionId id, AutoSection autoSection) : base(0.0) {
            this.SetFunctions(new OffsetLinkableKnobGenericAssignerFunction(
                    id,
                    DisplayAs.Knob,
                    abbrevSpeech,
                    this,
                    nodeLength
                ),
                CreateStorage(autoSection),
                CreateGrouping()
            );
        }

        /// <summary>
        /// With automation disabled the knob gets the placeholder, so HasGenericStorage reports
        /// false for it; otherwise an OffsetRealSnapshotStorageGenericStorage for that section.
        /// </summary>
        GenericStorage CreateStorage(AutoSection autoSection) {
            if (autoSection == AutoSection.Disabled)
                return new NoGenericStorage(this);
            return new OffsetRealSnapshotStorageGenericStorage(this, autoSection, false);
        }

        LinkToMasterSlaveGenericGrouping CreateGrouping() {
            return new LinkToMasterSlaveGenericGrouping(this);
        }
    }
}
