/*
 * Extends ClientSite with an item type: one item exposed, a method taking an item, and a method
 * taking a callback on items.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    public interface ConnectionTable<TMenuItem> : ClientSite
    {
                                                TMenuItem DisconnectActivity { get; }

                                                void ExitStream(TMenuItem item);

                        void ClearClient(Action<TMenuItem> action);
    }
}
