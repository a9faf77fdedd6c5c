using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Hosts;

namespace SolraLor
{
    /// <summary>
    /// Base for nameable objects whose name is always empty.
    /// </summary>
    internal abstract class MemoryEditor : INameable
    {
        public string Name
        {
            // The getter always returns an empty string and the setter discards the value, so an
            // assigned name is never read back.
            get { return String.Empty; }
            set { }
        }

        public abstract event EventHandler<NameChangedEventArgs> NameChanged;
    }
}
