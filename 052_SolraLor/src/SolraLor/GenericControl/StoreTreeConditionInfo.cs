/*
 * Analogue gain control starting at 0 whose assigner is the offset-aware
 * EmulatorDictionaryConditionInfo. Storage follows the auto section: None yields NoGenericStorage,
 * and any other level yields an offset snapshot storage at that level. Grouping links to
 * master/slave.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor.GenericControl;

namespace SolraLor.GenericControl
{
    internal sealed class StoreTreeConditionInfo : GainParameterControlRealGenericFunction
    {
        /// <summary>
        /// Passed to the assigner as its centiseconds argument.
        /// </summary>
        private const double Centiseconds = 0.5d;
        private static readonly string[] abbreviatedAutomatedNames = { "Gain", "Analogue Gain" };

        public StoreTreeConditionInfo(FunctionId functionId, AutoSection storageLevel)
            : base(0)
        {
            SetFunctions(
                new EmulatorDictionaryConditionInfo(functionId, DisplayAs.Decibels, abbreviatedAutomatedNames, this, Centiseconds),
                CreateStorage(storageLevel),
                CreateGrouping());
        }


        private GenericStorage CreateStorage(AutoSection storageLevel)
        {
            // With no auto section the value is not stored, so HasStorage reports false for it.
            if (storageLevel == AutoSection.None)
            {
                return new NoGenericStorage(this);
            }
            // The storage level is handed on unchanged.
            return new OffsetRealSnapshotStorageGenericStorage(this, storageLevel);
        }


        private LinkToMasterSlaveGenericGrouping CreateGrouping()
        {
            return new LinkToMasterSlaveGenericGrouping(this);
        }
    }
}
