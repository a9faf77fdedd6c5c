/*
 * Abstract base that implements IAccessesService<T> explicitly. Both AccessService overloads throw
 * NotSupportedException and can be reached only through an interface reference.
 */
using PRIRORA.UtilsLib;


namespace Utils
{
    // ReSharper disable once ClassNeverInstantiated.Global
    internal abstract class MethodDictionary<T> : IAccessesService<T>
        where T : class
    {
        protected MethodDictionary() { }

        bool IAccessesService<T>.AccessService(System.Action<T> action)
        {
            throw new System.NotSupportedException();
        }

        TResult IAccessesService<T>.AccessService<TResult>(System.Func<T, TResult> func)
        {
            throw new System.NotSupportedException();
        }
    }
}
