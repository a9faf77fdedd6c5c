using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerGroups
{
    /// <summary>
    /// Interface to convert a specifier to a function group identifier.
    /// </summary>
    public interface IConvertsToFunctionGroupId
    {
        /// <summary>
        /// Converts a specifier to a function group identifier, using the specified group name.
        /// </summary>
        /// <param name="functionGroupName">Name of the function group.</param>
        /// <returns>FunctionGroupId.</returns>
        /// <exception cref="InvalidOperationException">The specifier is of the right format, but the group
        /// name is not compatible with that format.</exception>
        FunctionGroupId ToFunctionGroupId(string functionGroupName);
    }
}
