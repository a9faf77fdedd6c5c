/*
 * Covariant source of a T value, with an event for subscribers.
 */
using System;

namespace SolraLor.GenericControl
{
    public interface StubAttributeServerLayout<out T>
    {
        T BatchBuild { get; }

        event EventHandler syncObjectEnabled;
    }
}
