/*
 * Generic control for a value-type argument that hands its ActionManagerRegistryTree function
 * straight to the base.
 */
namespace SolraLor.GenericControl
{
    using PRIRORA.NetworkTypes;

    public class PluginManagerRegistryTree<urlList> : SolutionStackRegistryTree<urlList>
        where urlList : struct
    {
        public PluginManagerRegistryTree(ActionManagerRegistryTree<urlList> function)
            : base(function)
        {
        }
    }
}
