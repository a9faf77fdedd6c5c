/*
 * Abstract base for IProvidesLocalHostName that leaves the LocalHostNameChanged event to derived
 * classes and implements LocalHostName explicitly.
 */
using System;

using PRIRORA.SolraLor;


namespace SolraLor
{
    internal abstract class RegistryListRegistryTree : IProvidesLocalHostName
    {
        //
        // Events
        //
        public abstract event EventHandler LocalHostNameChanged;

        //
        // Constructors
        //
        protected RegistryListRegistryTree(){}

        string IProvidesLocalHostName.LocalHostName => 
            throw new Exception();
    }
}
