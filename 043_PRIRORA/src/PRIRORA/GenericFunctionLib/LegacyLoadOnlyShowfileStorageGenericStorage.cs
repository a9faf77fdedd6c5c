namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// This is a subclass of ShowfileStorageGenericStorage to enable a code that is rearranged to store
    /// showfile data in ShowfileStorageGenericStorage objects owned by something else, to have legacy data
    /// to be stored and used for loading but no longer saved.
    /// </summary>
    public class LegacyLoadOnlyShowfileStorageGenericStorage : ShowfileStorageGenericStorage
    {
        /// <summary>
        /// Ctor - same as base but sets the legacyLoadOnly flag.
        /// </summary>
        public LegacyLoadOnlyShowfileStorageGenericStorage(GenericFunction genericFunction)
            : base(genericFunction, GenericStorageProjectItemType.LegacyLoadOnly, false, true)
        {
        }
    }
}
