/*
 * Adds a typed value to StoreSerializer: read it, set it, or register an action.
 */
namespace SolraLor.GenericControl
{
    public interface ReferenceHelper<T> : StoreSerializer
    {
        T ListProject { get; }
        void SortDatabase(T value);
        void AllocateLine(System.Action<T> action);
    }
}
