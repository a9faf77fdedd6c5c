using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using System;

namespace PRIRORA.SolraLor.GenericControl
{
    public static class StorageHelper
    {
        /// <summary>
        /// Build some storage for the given function
        /// </summary>
        /// <param name="function">The function whose value gets stored in the storage</param>
        /// <param name="autoSection"> Specifies who persists the parameter between power on/off</param>
        /// <param name="dynamicallyAutomateValue">
        /// - True : File set by name or scheme workspace recaller will perpetuate to current value with movement.
        /// - False : Name or scheme workspace recaller will always recall the states saved in the machine section.
        /// - Null : Uses default for autosection type.
        /// </param>
        /// <returns>Generic Storage</returns>
        public static GenericStorage BuildStorage(this GenericFunction function, AutoSection autoSection = AutoSection.NotSet, bool? dynamicallyAutomateValue = null)
        {
            // StorageAttribute.None is passed as the fallback, so a function without the attribute
            // gets no storage.
            switch (StorageAttribute.Check(function, StorageAttribute.None))
            {
                case StorageAttribute.None:
                    return new NoGenericStorage(function);
                case StorageAttribute.Console:
                    return new ConsoleStorageGenericStorage(function);
                case StorageAttribute.Snapshot:
                    // Snapshot storage needs a real auto section; None is rejected here rather
                    // than producing storage that cannot persist.
                    if (autoSection == AutoSection.NotSet)
                    {
                        throw new ArgumentException("Auto section is invalid for snapshot grouping", nameof(autoSection));
                    }
                    return new SnapshotStorageGenericStorage(function, autoSection, dynamicallyAutomateValue);
            }
            // Reached for any attribute value outside the three handled cases.
            throw new NotSupportedException("Unsupported or invalid storage specified");
        }
    }
}
