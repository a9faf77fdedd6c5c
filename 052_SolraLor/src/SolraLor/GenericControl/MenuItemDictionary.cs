/*
 * Chooses the storage object for a control from the name IconHelper.LoadMenuItem returns: "None"
 * gives ControlEventArgs, "Console" gives DiskTree, and "Snapshot" gives
 * SnapshotStorageGenericStorage for the given AutoSection.
 */
using System;
using GenericFunction;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    public static class MenuItemDictionary
    {
        public static CommandScope LoadMenuItem(this DialogCollection childHandler, AutoSection sessionPosition = AutoSection.NA)
        {
            switch (IconHelper.LoadMenuItem(childHandler, "None"))
            {
                case "None":
                    return new ControlEventArgs(childHandler);
                case "Console":
                    return new DiskTree(childHandler);
                case "Snapshot":
                    // Snapshot storage needs a real section, so the default AutoSection.NA raises
                    // ArgumentException; any unlisted name, null included, raises
                    // NotSupportedException.
                    if (sessionPosition == AutoSection.NA)
                    {
                        throw new ArgumentException("Auto section is invalid for snapshot grouping", "autoSection");
                    }
                    return new SnapshotStorageGenericStorage(childHandler, sessionPosition);
            }
            throw new NotSupportedException("Unsupported or invalid storage specified");
        }
    }
}
