/*
 * Reports configured ownership: its name, whether sharing is supported and in effect, and whether
 * this instance is the active owner, with change events for three of them.
 */
using System;
using JetBrains.Annotations;

namespace PRIRORA.TempestDante.Ownership
{
    [UsedImplicitly]
    public interface IProvidesConfiguredOwnership
    {
        bool IsSharedOwnershipSupported { [UsedImplicitly] get; }

        event EventHandler OwnershipNameChanged;
        string OwnershipName { get; }

        event EventHandler IsOwnershipSharedChanged;
        bool IsOwnershipShared { get; }

        event EventHandler IsActiveOwnerChanged;
        bool IsActiveOwner { get; }
    }
}
