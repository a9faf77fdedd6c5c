/*
 * Builds an analogue gain control that starts at 0.0. Its knob moves in 0.5 dB steps and shifts
 * its values by an external offset through OffsetKnobAssignerFunction. It is stored in snapshots
 * only when its auto section is enabled, and it is grouped through master/slave linking.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    internal sealed class AnalogueGainGenericFunction : GainParameterControlRealGenericFunction
    {
        private const double gainStep = 0.5;

        public AnalogueGainGenericFunction(FunctionId functionId, AutoSection autoSection)
            : base(0.0)
        {
            SetFunctions(new OffsetKnobAssignerFunction(functionId, DisplayAs.Real, names, this, gainStep),
                CreateStorage(autoSection), CreateGrouping());
        }

        private static readonly string[] names = new[] { "Gain", "Analogue Gain" };

        private GenericStorage CreateStorage(AutoSection autoSection)
        {
            // A disabled auto section gets NoGenericStorage, which HasStorage reports as having no
            // storage.
            if (autoSection == AutoSection.Disabled)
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
