/*
 * Integer parameter control built with -1, `int.MinValue` and `int.MaxValue` as its base
 * arguments. It installs an `EmulatorQueueBuilderType` meter assigner with no storage and no
 * grouping, and forwards every value set on it to that meter as its meter index.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.SolraLor.GenericControl;

namespace SolraLor.GenericControl
{
    internal sealed class BookmarkConverterBuilderType : ParameterControlIntRealGenericFunction
    {
        public BookmarkConverterBuilderType(FunctionId functionId)
            : base(-1, int.MinValue, int.MaxValue)
        {
            SetFunctions
                (
                new EmulatorQueueBuilderType(functionId, this),
                new NoGenericStorage(this),
                new NoGenericGrouping(this)
                );
        }

        /// <summary>
        /// Returns null if the installed assigner is not an `EmulatorQueueBuilderType`.
        /// </summary>
        public EmulatorQueueBuilderType AllocateEditor
        {
            get { return GenericAssignerFunction as EmulatorQueueBuilderType; }
        }

        /// <summary>
        /// Intentionally empty: a new value reaches the meter through `SetValue` instead.
        /// </summary>
        protected override void UpdateHardware()
        {
        }

        public override void SetValue(int value)
        {
            base.SetValue(value);

            // The meter's setter skips values equal to the current index and re-prepares the meter
            // for any other value.
            AllocateEditor.EnablePaneAndClearCommand = value;
        }
    }
}
