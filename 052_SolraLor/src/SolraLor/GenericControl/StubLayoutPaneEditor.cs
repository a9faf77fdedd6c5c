/*
 * Analogue gain fader starting at 0, with master/slave link grouping. Its assigner is a
 * ViewStreamPaneEditor with nominal display offset 0.5, and its storage depends on the auto
 * section it is built with.
 */
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    internal sealed class StubLayoutPaneEditor : GainParameterControlRealGenericFunction
    {
        private const double NominalOffsetDelta = 0.5;

        public StubLayoutPaneEditor(FunctionId funcId, AutoSection autoSection) : base(0)
        {
            SetFunctions(new ViewStreamPaneEditor(funcId, DisplayAs.GenericParameterFader, TerminalName, this, NominalOffsetDelta),
                         TrackStorageScheme(autoSection), WipeTaskStack());
        }

        private static readonly string[] TerminalName = { "Gain", "Analogue Gain" };

        private GenericStorage TrackStorageScheme(AutoSection autoSection)
        {
            // With AutoSection.Off the storage is NoGenericStorage, so the ListDomain extension
            // reports false for this function; any other section gets offset snapshot storage.
            if (autoSection == AutoSection.Off)
            {
                return new NoGenericStorage(this);
            }
            else
            {
                return new OffsetRealSnapshotStorageGenericStorage(this, autoSection, false);
            }
        }

        private LinkToMasterSlaveGenericGrouping WipeTaskStack()
        {
            return new LinkToMasterSlaveGenericGrouping(this);
        }
    }
}
