/*
 * Defines a gain function that starts at 0.0 and is driven through a GroupContextDriveConverter
 * with a 0.5 step. The auto section chooses its storage, and its grouping links it to a master.
 */
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.GenericFunctionLib;

namespace SolraLor.GenericControl
{
    internal sealed class TextFileSerializerDriveConverter : GainParameterControlRealGenericFunction
    {
        private const double AssignerStep = 0.5;

        public TextFileSerializerDriveConverter(FunctionId functionId, AutoSection autoSection)
            : base(0.0)
        {
            // The storage and grouping builders are instance methods called in the constructor
            // body, after the base constructor has run. This is why they may pass this on.
            SetFunctions(
                new GroupContextDriveConverter(functionId, DisplayAs.Gain, ThresholdLegends, this, AssignerStep),
                CreateStorage(autoSection),
                CreateGrouping()
            );
        }

        private static readonly string[] ThresholdLegends = {"Gain", "Analogue Gain"};

        /// <summary>
        /// AutoSection.None gives no storage. Any other value, including NotSet, gets offset
        /// snapshot storage with the final flag false.
        /// </summary>
        private GenericStorage CreateStorage(AutoSection autoSection)
        {
            if (autoSection == AutoSection.None)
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
