/*
 * Defines an integer parameter that starts at -1, may take any int value, and has no storage or
 * grouping. Its assigner is a meter function, and every value set is forwarded to that meter as
 * the number it puts into its MeterEntry.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    internal sealed class PathAttributeMemoryResolver
        :
            ParameterControlIntRealGenericFunction
    {
        public PathAttributeMemoryResolver(FunctionId previousKeywords)
            : base(-1, int.MinValue, int.MaxValue)
        {
            SetFunctions(
                new PluginContextMemoryResolver(previousKeywords, this),
                new NoGenericStorage(this),
                new NoGenericGrouping(this));
        }

        public PluginContextMemoryResolver ExitEmulatorAndJoinDirectory
        {
            get { return GenericAssignerFunction as PluginContextMemoryResolver; }
        }
        /// <summary>
        /// Empty override, so the base hardware update never runs for this parameter.
        /// </summary>
        protected override void UpdateHardware()
        {
        }
        public override void SetValue(int value)
        {
            base.SetValue(value);
            // The meter re-prepares only when this value differs from the one it already holds.
            ExitEmulatorAndJoinDirectory.CleanViewAndJoinDirectory = value;
        }
    }

    internal class DriveSerializerMemoryResolver : ParameterController<int>
    {
        public DriveSerializerMemoryResolver(PathAttributeMemoryResolver previousKeywords)
            : base(previousKeywords)
        {
        }
    }
}
