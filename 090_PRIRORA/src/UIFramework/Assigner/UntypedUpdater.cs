/*
 * Updaters built on a version-data cache that have no versioned component type.
 */
namespace UIFramework.Assigner
{
    abstract class UntypedUpdater : PRIRORA.UIFramework.Assigner.Versioning.Updater
    {
        protected UntypedUpdater(PRIRORA.UIFramework.Assigner.Versioning.VersionDataCache versionDataCache)
            : base(versionDataCache)
        {
        }

        /// <summary>
        /// Any read of this property throws, so these updaters cannot report the component type.
        /// </summary>
        public override System.Type VersionedComponentType
        {
            get
            {
                throw new System.NotSupportedException();
            }
        }
    }
}
