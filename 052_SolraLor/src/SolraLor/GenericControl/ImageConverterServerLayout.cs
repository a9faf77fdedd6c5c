/*
 * Enumeration with three named values, numbered 0, 1 and 2 by default.
 */
namespace SolraLor.GenericControl
{
    public enum ImageConverterServerLayout
    {
        nextPropStore,
        syncObjectCache,
        activeManager
    }
}
