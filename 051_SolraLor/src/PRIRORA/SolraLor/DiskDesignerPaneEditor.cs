/*
 * An abstract INameable base whose Name always reads as an empty string and ignores assignments;
 * subclasses must supply NameChanged.
 */
using PRIRORA.NetworkTypes;
using System;

namespace PRIRORA.SolraLor
{
    abstract class DiskDesignerPaneEditor : SolraLor.INameable
    {
        public abstract event EventHandler<NameChangedEventArgs> NameChanged;
        public string Name
        {
            get
            { return string.Empty; }
            set
            {
            }
        }
    }
}
