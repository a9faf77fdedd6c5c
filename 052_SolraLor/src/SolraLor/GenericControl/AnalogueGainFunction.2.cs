/*
 * Builds an analogue gain control that starts at 0, driven by an offset-aware knob stepping in 0.5
 * units, with master/slave grouping and storage chosen from the automation section passed in.
 */
using System;
using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib.Collections;
using PRIRORA.UtilsLib.OS.Windows;

namespace SolraLor.GenericControl
{
    internal sealed class AnalogueGainFunction : GainParameterControlRealGenericFunction
    {

        private const double GainIncrement = 0.5;
        private static readonly String[] filterPosition = new[] { "Gain", "Analogue Gain" };

        public AnalogueGainFunction(FunctionId functionId, AutoSection autoSection)
            : base(0)
        {
            SetFunctions(new OffsetKnobAssignerFunction(functionId, DisplayAs.Tier, filterPosition, this, GainIncrement), CreateStorage(autoSection),
                CreateGrouping());
        }

        private GenericStorage CreateStorage(AutoSection autoSection)
        {
            // AutoSection.None means nothing is saved; any other section gets offset snapshot
            // storage tied to that section.
            if (autoSection == AutoSection.None)
                return new NoGenericStorage(this);
            return new OffsetRealSnapshotStorageGenericStorage(this, autoSection);
        }

        private LinkToMasterSlaveGenericGrouping CreateGrouping()
        {
            return new LinkToMasterSlaveGenericGrouping(this);
        }
    }
}
