/*
 * Supplies an abstract local-host-name provider whose change event is left to subclasses and whose
 * explicit LocalHostName getter always throws a plain Exception.
 */
namespace SolraLor
{
    using System;

    internal abstract class PluginHelperServerLayout : PRIRORA.SolraLor.IProvidesLocalHostName
    {
        public abstract event EventHandler LocalHostNameChanged;

        protected PluginHelperServerLayout()
        {
        }

        string PRIRORA.SolraLor.IProvidesLocalHostName.LocalHostName
        {
            get
            {
                throw new Exception();
            }
        }
    }
}
