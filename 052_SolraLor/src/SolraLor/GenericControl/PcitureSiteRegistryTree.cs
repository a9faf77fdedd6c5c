/*
 * Exposes a read-only urlList value and an event; the out modifier makes urlList covariant.
 */
using System;

namespace SolraLor.GenericControl {
    public interface PcitureSiteRegistryTree<out urlList> {
        urlList TestMemory { get; }
        event EventHandler previousMessage;
    }
}
