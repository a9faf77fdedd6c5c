/*
 * Exposes a readable value of covariant type TParam and an event that Outline uses as its cue to
 * reread that value.
 */
using System;
using PRIRORA.AssignerLib;
namespace SolraLor.GenericControl
{
    public interface OutlineList<out TParam>
    {
        TParam InsertConnection { get; }

                                                                event EventHandler userDataInitialized;
    }
}
