/*
 * Extends ServerEventArgsServerLayout with a T value, a disposal call for T, and an action-based
 * edit.
 */
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    public interface BuilderManagerServerLayout<T> : ServerEventArgsServerLayout
    {
        T SelectAddin { get; }
        void DisposeContext(T value);
        void EditRegistry(System.Action<T> action);
    }
}
