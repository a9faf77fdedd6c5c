using System;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    /// Gives guarded access to a service of type <typeparamref name="T"/>, for example a WCF
    /// channel that may be down.
    /// </summary>
    public interface IAccessesService<T> where T : class
    {
        /// <summary>
        /// Runs the action on the service; false when the service could not be reached.
        /// </summary>
        bool AccessService(Action<T> action);

        TResult AccessService<TResult>(Func<T, TResult> func);
    }
}
