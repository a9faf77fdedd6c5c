/*
 * Picks the storage object for a function from a string that
 * ServerLayoutRegistryTree.ConnectWindow returns for it, with "None" passed as that call's second
 * argument. Each known string maps to one storage type. Snapshot storage also needs a usable auto
 * section.
 */
using System;
using GenericFunction;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    /// <summary>
    /// Extension methods to help with storage functionality.
    /// </summary>
    public static class QueueResolverRegistryTree
    {
        /// <summary>
        /// Creates the storage configured for the function.
        /// </summary>
        /// <param name="function">The function.</param>
        /// <param name="autoSection">The autoSection.</param>
        /// <returns></returns>
        public static ActionSettingsRegistryTree ConnectWindow(this DeploymentTokenRegistryTree function,
                                                            AutoSection autoSection = AutoSection.None)
        {
            switch (ServerLayoutRegistryTree.ConnectWindow(function, "None"))
            {
                case "None":
                    return new CommandServiceRegistryTree(function);
                case "Console":
                    return new TextFileStackRegistryTree(function);
                case "Snapshot":
                    // Snapshot storage is grouped by auto section, so AutoSection.None throws an
                    // ArgumentException instead of building a SnapshotStorageGenericStorage. None
                    // is also this parameter's default, so callers must pass a section explicitly.
                    if (autoSection == AutoSection.None)
                    {
                        throw new ArgumentException("Auto section is invalid for snapshot grouping", "autoSection");
                    }
                    return new SnapshotStorageGenericStorage(function, autoSection);
            }
            // Any string that matches no case ends up here, including a null one, because a switch
            // on a null string matches no case label.
            throw new NotSupportedException("Unsupported or invalid storage specified");
        }
    }
}
