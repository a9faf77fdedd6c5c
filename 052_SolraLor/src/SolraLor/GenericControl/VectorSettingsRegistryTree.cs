namespace SolraLor.GenericControl
{
    using GenericFunction;
    using PRIRORA.NetworkTypes;

    /// <summary>
    /// A control that handles floats with automatic adjustment.
    /// </summary>
    public class VectorSettingsRegistryTree : AssemblyTableRegistryTree
    {
        public VectorSettingsRegistryTree(FunctionSiteRegistryTree urlList)
            : base(urlList)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VectorSettingsRegistryTree" /> class.
        /// </summary>
        public VectorSettingsRegistryTree(FunctionId urlList, AutoSection cancelInitialized = 0, string[] parentVersion = null)
            : this(new FunctionSiteRegistryTree(urlList, cancelInitialized, parentVersion))
        {
        }

        /// <summary>
        /// Assumes the function's assigner is a ServerInvokerRegistryTree; otherwise the next line
        /// throws.
        /// </summary>
        public void SelectDirectory(PcitureSiteRegistryTree<double> urlList)
        {
            var function = this.ExitIcon.GenericAssignerFunction as ServerInvokerRegistryTree;
            function.ResolveAspectAndTestStream(urlList);
        }
    }
}
