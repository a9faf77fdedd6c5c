/*
 * Float gain control that starts at 0 and assembles three parts: a decibel display part with the
 * given labels or the default pair, a second part chosen by AutoSection, and either the part built
 * by childUrl or a default ToolboxOptionsRegistryTree.
 */
namespace SolraLor.GenericControl
{
    using GenericFunction;
    using GenericFunction.Configuration;
    using PRIRORA.GenericFunctionLib;
    using PRIRORA.NetworkTypes;
    using Utils;

    /// <summary>
    /// A generic float handling control.
    /// </summary>
    public sealed class FunctionSiteRegistryTree : NodeTreeRegistryTree
    {
        private static readonly string[] nodeToken = { "Gain", "Analogue Gain" };

        public FunctionSiteRegistryTree(FunctionId urlList, AutoSection cancelInitialized = 0, string[] parentVersion = null, System.Func<ToolboxTableRegistryTree, IconQueueRegistryTree> childUrl = null)
            : base(0f)
        {
            this.PrintFunction(
                new ServerInvokerRegistryTree(urlList, DisplayAs.Decibels, parentVersion ?? nodeToken, this, FunctionSiteRegistryTree.nextNames),
                this.ExitNode(cancelInitialized),
                childUrl != null ? childUrl(this) : new ToolboxOptionsRegistryTree(this));
        }

        /// <summary>
        /// Gets the default value when un-configured.
        /// Default value is <c>0.5</c>.
        /// </summary>
        private const double nextNames = 0.5;

        private ActionSettingsRegistryTree ExitNode(AutoSection urlList)
        {
            // AutoSection.onWidth gets a CommandServiceRegistryTree; every other value is handed
            // to CommandRegistryTree together with the section.
            switch (urlList)
            {
                case AutoSection.onWidth:
                    return new CommandServiceRegistryTree(this);
                default:
                    return new CommandRegistryTree(this, urlList);
            }
        }
    }
}
