using System;
using PRIRORA.UtilsLib;

namespace PRIRORA.UIFramework.Assigner.Versioning
{
    /// <summary>
    /// Updates the components of one versioned component type: it builds and assigns its controls,
    /// keeps their versions in its cache, and starts the update of the component a row names.
    /// </summary>
    public abstract class Updater : DisposableObject
    {
        protected Updater(VersionDataCache versionDataCache)
        {
            VersionDataCache = versionDataCache;
        }

        public VersionDataCache VersionDataCache { get; }

        /// <summary>The enum type of the components whose rows this updater updates.</summary>
        public abstract Type VersionedComponentType { get; }

        public IHandlesProgress ProgressHandler { get; internal set; }

        /// <summary>Called once the progress handler is set.</summary>
        protected internal abstract void ConfigureAssignerControls();

        public abstract void DoUpdate(VersionedComponentSpecifier specifier);
    }
}
