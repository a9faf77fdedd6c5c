using GenericFunction;

namespace SolraLor.GenericControl
{
    /// <summary>
    /// Implemented by controls that can be paired with a remote function.
    /// </summary>
    public interface ConditionCollectionRegistryTree
    {
        /// <summary>
        /// Gets the controlled GenericFunction.
        /// </summary>
        /// <value>The controlled GenericFunction.</value>
        DeploymentTokenRegistryTree GenericFunction { get; }

        /// <summary>
        /// Gets or sets the remote GenericFunction.
        /// </summary>
        /// <value>The remote GenericFunction.</value>
        MenuItemDictionaryRegistryTree ClearDomain { get; set; }
    }
}
