using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;

namespace SolraLor
{
    /// <summary>
    /// Provides access to the domains manager
    /// </summary>
    internal abstract class DomainsManagerAccessor
    {
        protected DomainsManagerAccessor() { }

        /// <summary>
        /// All accessors share the single manager exposed by CoreComponentsImporter.
        /// </summary>
        protected DomainsManager DomainsManager
        {
            get { return CoreComponentsImporter.DomainsManager; }
        }
    }
}
