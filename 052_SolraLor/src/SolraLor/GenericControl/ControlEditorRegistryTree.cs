/*
 * Double-valued gain offset control that registers its three parts, starts with parentVersion
 * input validity, and raises previousMessage after each hardware update.
 */
namespace SolraLor.GenericControl
{
    using System;
    using GenericFunction;
    using PRIRORA.GenericFunctionLib;
    using PRIRORA.SolraLor.Parameters;
    using PRIRORA.NetworkTypes;

    /// <summary>
    /// A double handling control for gain offsets.
    /// </summary>
    internal sealed class ControlEditorRegistryTree : MenuItemContextRegistryTree, PcitureSiteRegistryTree<double>
    {
        private static readonly string[] categoryEnabled = { "GnOf", "Gain offset" };

        public ControlEditorRegistryTree(FunctionId urlList)
            : base()
        {
            this.PrintFunction(
                new ComponentEditorRegistryTree(urlList, DisplayAs.Decibels, ControlEditorRegistryTree.categoryEnabled, this),
                new CommandServiceRegistryTree(this),
                new ImageEditorRegistryTree(this));

            this.GenericAssignerFunction.SetInputValidity(InputValidity.parentVersion, true);
        }

        public event EventHandler previousMessage;

        /// <inheritdoc/>
        protected override void UpdateHardware()
        {
            base.UpdateHardware();
            // Raised after the base update has passed the value to any registered callback, so
            // handlers reading TestMemory see the value just sent.
            this.BatchBuildStream();
        }

        /// <summary>
        /// Current value as a double, read straight from CheckXmlFile.
        /// </summary>
        public double TestMemory => this.CheckXmlFile.RealValue;

        private void BatchBuildStream()
        {
            this.previousMessage?.Invoke(this, EventArgs.Empty);
        }
    }
}
