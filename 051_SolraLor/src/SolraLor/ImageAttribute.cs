/*
 * Abstract INameable base whose Name always reads empty and discards any value assigned to it.
 */
using System;
using PRIRORA.SolraLor;

namespace SolraLor
{
    internal abstract class ImageAttribute : INameable
    {
        public abstract event EventHandler<NameChangedEventArgs> NameChanged;

        public string Name { get { return string.Empty; } set { } }
    }
}
