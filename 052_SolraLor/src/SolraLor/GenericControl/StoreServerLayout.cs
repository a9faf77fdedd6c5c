/*
 * Contract over a struct T: test a value, or produce one from a flag.
 */
namespace SolraLor.GenericControl
{
    public interface StoreServerLayout<T> where T : struct
    {
        bool EnablePane(T value);
        T LoadPage(bool flag);
    }
}
