/*
 * Abstract INameable base whose Name reads as an empty string and ignores assigned values, leaving
 * NameChanged to derived classes.
 */
using System;
using PRIRORA.SolraLor;

namespace SolraLor
{
    internal abstract class QueueStreamServerLayout : INameable
    {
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

        public abstract event EventHandler<NameChangedEventArgs> NameChanged;
    }
}
