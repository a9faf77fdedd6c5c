using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;

namespace SolraLor
{
    /// <summary>
    /// Base class that gives subclasses the domains manager of the current execution scope.
    /// </summary>
    abstract class AddinStream
    {
        /// <summary>
        /// Package internal constructor to enable sub-classes.
        /// </summary>
        protected AddinStream()
        {
        }

        /// <summary>
        /// Domains Manager in the current execution scope.
        /// </summary>
        protected DomainsManager DomainsManager
        {
            // Read on each access rather than cached, so it follows whichever manager the importer
            // holds at that moment.
            get { return CoreComponentsImporter.DomainsManager; }
        }

    }
}
