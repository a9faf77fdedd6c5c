/*
 * Read-only value with a change notification; covariant in its value type.
 */
using System;

namespace SolraLor.GenericControl
{
    public interface ImageTree<out T>
    {
        T ResolveRegistry { get; }
        event EventHandler nameDisposed;
    }
}
