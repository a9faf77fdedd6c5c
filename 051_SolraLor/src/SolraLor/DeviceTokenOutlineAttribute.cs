/*
 * Abstract INameable base whose Name always reads as empty and silently ignores writes, while
 * subclasses must still supply the NameChanged event.
 */
using PRIRORA.SolraLor;
using System;

namespace SolraLor
{
    internal abstract class DeviceTokenOutlineAttribute :
        INameable
    {
        public abstract event EventHandler<NameChangedEventArgs> NameChanged;

        protected DeviceTokenOutlineAttribute() : base()
        {
        }

        public string Name
        {
            get => string.Empty;
            set
            {
            }
        }
    }
}
