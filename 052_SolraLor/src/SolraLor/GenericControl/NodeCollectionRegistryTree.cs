using GenericFunction;

namespace SolraLor.GenericControl
{
    /// <summary>
    /// Extension methods to help with generic controls.
    /// </summary>
    static class NodeCollectionRegistryTree
    {
        /// <summary>
        /// Gets a value indicating whether the <see cref="DeploymentTokenRegistryTree" /> has a storage other than the empty one.
        /// </summary>
        /// <param name="function">The function.</param>
        /// <returns></returns>
        public static bool ConnectWindow(this DeploymentTokenRegistryTree function)
        {
            // A null function is reported as having no real storage rather than throwing.
            if (function == null) return false;

            ActionSettingsRegistryTree storage = function.GenericStorage;
            // The empty storage is a CommandServiceRegistryTree, so a storage of any other type
            // counts as real storage.
            return storage != null && (storage as CommandServiceRegistryTree) == null;
        }
    }
}
