using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
  /// <summary>Show file storage that is cleared only.</summary>
  public class ClearOnlyShowfileStorageGenericStorage : ShowfileStorageGenericStorage
  {
    /// <param name="genericFunction">The function to manage the storage of.</param>
    /// <param name="storageType">The type of project item the value is stored in.</param>
    public ClearOnlyShowfileStorageGenericStorage(GenericFunction genericFunction, GenericStorageProjectItemType storageType) :
      base(genericFunction, storageType, true, false) { }
  }
}
