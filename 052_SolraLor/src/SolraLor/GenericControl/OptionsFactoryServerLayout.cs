using System;
using GenericFunction;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    /// <summary>
    /// Class containing extension methods for the assigner function types
    /// </summary>
    public static class OptionsFactoryServerLayout
    {
        /// <summary>
        /// Create a generic storage for the specified assigner function
        /// </summary>
        /// <param name="nextPropStore"></param>
        /// <param name="syncObjectCache"></param>
        /// <returns></returns>
        public static GenericFunction.NodeSet EnablePane(this IconDesigner nextPropStore, AutoSection syncObjectCache = AutoSection.None)
        {
            // An absent setting counts as "None".
            switch (MenuList.EnablePane(nextPropStore, "None"))
            {
                case "None": return new StubStack(nextPropStore);
                case "Console": return new RegistryEventArgs(nextPropStore);
                case "Snapshot":
                    {
                        // Snapshot storage needs a real auto section; None is rejected here
                        // instead of creating a storage with no section.
                        if (syncObjectCache == AutoSection.None)
                        {
                            throw new ArgumentException("Auto section is invalid for snapshot grouping", "autoSection");
                        }

                        return new SnapshotStorageGenericStorage(nextPropStore, syncObjectCache);
                    }
            }

            // Any storage name other than the three handled above ends here.
            throw new NotSupportedException("Unsupported or invalid storage specified");
        }
    }
}
