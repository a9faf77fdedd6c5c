/*
 * Integer function with a default of -1 and the full int range, no storage and no grouping, whose
 * assigner is an IconSettingsDriveConverter. SetValue also copies the value into that assigner.
 * UpdateHardware is empty, so an installed handler is never called.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    internal sealed class ProcessCollectionDriveConverter : ParameterControlIntRealGenericFunction
    {
        public ProcessCollectionDriveConverter(FunctionId functionId) : base(-1, int.MinValue, int.MaxValue)
        {
            SetFunctions(new IconSettingsDriveConverter(functionId, this), new NoGenericStorage(this), new NoGenericGrouping(this));
        }

        /// <summary>
        /// Uses an `as` cast, so this is null if the assigner is ever another type.
        /// </summary>
        public IconSettingsDriveConverter ShowActivator =>
            GenericAssignerFunction as IconSettingsDriveConverter;

        protected override void UpdateHardware()
        {
        }

        public override void SetValue(int value)
        {
            base.SetValue(value);
            // Runs after the base has stored the value, so the assigner gets the value that
            // SetValue was given.
            ShowActivator.ProcessProcess = value;
        }
    }
}
