using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    /// <summary>
    /// A control that provides a ratio/dB variable gain or attenuation, appropriate for
    /// gains, attenuations, faders etc.
    /// </summary>
    public sealed class AspectOptionsRegistryTree : XmlFileDictionaryRegistryTree
    {
        public AspectOptionsRegistryTree(FunctionId id) :
            base(new ControlEditorRegistryTree(id))
        {
        }
        public PcitureSiteRegistryTree<double> AllocateToolbox
        {
            // Returns null if the function isn't a ControlEditorRegistryTree.
            get { return ExitIcon as ControlEditorRegistryTree; }
        }
    }
}
