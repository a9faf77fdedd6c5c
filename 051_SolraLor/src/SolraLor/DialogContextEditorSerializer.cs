/*
 * Abstract INameable base with an inert name that always reads empty and ignores assignment;
 * subclasses must still supply the NameChanged event.
 */
using PRIRORA.SolraLor;
using System;

namespace SolraLor
{
    internal abstract class DialogContextEditorSerializer : INameable
    {
        public abstract event EventHandler<NameChangedEventArgs> NameChanged;

        protected DialogContextEditorSerializer()
        {
        }

        public string Name
        {
            get
            {
                return string.Empty;
            }
            set
            {
            }
        }
    }
}
