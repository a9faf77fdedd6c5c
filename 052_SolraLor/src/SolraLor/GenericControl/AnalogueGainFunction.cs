/*
 * Defines an analogue gain parameter that starts at 0 and is adjusted through an offset-aware knob
 * in steps of 0.5, shown as relative decibels and grouped by master/slave link. Whether its value
 * is kept in snapshots depends on the automation section passed to the constructor.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    internal sealed class AnalogueGainFunction
        : GainParameterControlRealGenericFunction
    {
        private static readonly string[] Names = { "Gain", "Analogue Gain" };
        private const double Increment = 0.5;

        public AnalogueGainFunction(FunctionId functionId,
                                    AutoSection autoSection)
            : base(0)
        {
            SetFunctions(
                new OffsetKnobAssignerFunction(functionId, DisplayAs.DecibelsRelative, Names, this,
                                           Increment), CreateStorage(autoSection),
                CreateGrouping());
        }

        private GenericStorage CreateStorage(AutoSection autoSection)
        {
            // With automation off the value is not stored; any other section gets offset snapshot
            // storage tied to that section.
            if (autoSection == AutoSection.Off)
            {
                return new NoGenericStorage(this);
            }

            return new OffsetRealSnapshotStorageGenericStorage(this, autoSection, false);
        }

        private LinkToMasterSlaveGenericGrouping CreateGrouping()
        {
            return new LinkToMasterSlaveGenericGrouping(this);
        }
    }
}
