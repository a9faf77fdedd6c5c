/*
 * Returns false when the function is null, its storage is null, or its storage is a
 * NoGenericStorage.
 */
using PRIRORA.GenericFunctionLib;

namespace SolraLor.GenericControl {
  static class DiskListActivityService {
    public static bool BuildMemory(this GenericFunction categoryHeader) {
      if (categoryHeader == null) {
        return false;
      }
      GenericStorage e = categoryHeader.GenericStorage;
      return e != null && (e as NoGenericStorage) == null;
    }
  }
}
