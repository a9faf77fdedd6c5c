/*
 * Declares a contract whose implementers expose a settable FileSetRegistryTree reference.
 */
namespace SolraLor.GenericControl {
    public interface DiskLayoutRegistryTree{
        FileSetRegistryTree DetachBookmarkAndTestStream { get; set; }   
    }
}
