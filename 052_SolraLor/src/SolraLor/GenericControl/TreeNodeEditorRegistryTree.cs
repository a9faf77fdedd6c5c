/*
 * Three-member enumeration whose members take the default underlying int values 0, 1 and 2.
 */
namespace SolraLor.GenericControl {
    public enum TreeNodeEditorRegistryTree {
        urlList,
        cancelInitialized,
        parentVersion,
    }
}
