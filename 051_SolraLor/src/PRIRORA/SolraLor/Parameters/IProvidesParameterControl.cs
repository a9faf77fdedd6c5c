namespace PRIRORA.SolraLor.Parameters
{
    using System.Collections.Generic;

    /// <summary>
    /// Encapsulates the management of remote controllers and how they interact with the parameters they gather from the remote controllers. (PC or Mobile application for exampe.)
    /// </summary>
    public interface IProvidesParameterControl
    {
        /// <summary>
        /// Updates the family of remote controller for a given index.
        /// </summary>
        /// <param name="index">The index to update.</param>
        /// <param name="family">The family we want to set the index to be part of.</param>
        void UpdateParameterFamily(int index, Families family);

        /// <summary>
        /// Gets the remote controller objects that exist in a given family.
        /// </summary>
        /// <param name="index">The index the controllers and monitors are registered under.</param>
        /// <returns>The collection of controllers and monitors that exist in the index.</returns>
        IEnumerable<IMapsToParameter> GetControllersAndMonitors(int index);

        /// <summary>
        /// Gets all the controllers and monitors across all families.
        /// </summary>
        Dictionary<int, IEnumerable<IMapsToParameter>> AllControllersAndMonitors { get; }
    }
}
