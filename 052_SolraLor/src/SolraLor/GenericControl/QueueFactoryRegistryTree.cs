/*
 * Converts between bool and a urlList that the struct constraint limits to value types.
 */
namespace SolraLor.GenericControl {
    public interface QueueFactoryRegistryTree<urlList> where urlList : struct {
        bool ToBool(urlList value);
        urlList ToEnum(bool status);
    }
}
