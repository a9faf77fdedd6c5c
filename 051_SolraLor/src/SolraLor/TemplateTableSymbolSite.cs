using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;

namespace SolraLor
{
    /// <summary>
    /// Base for the assembly-time helpers; all of them share the one domains manager from the core
    /// importer.
    /// </summary>
    internal abstract class TemplateTableSymbolSite
    {
        /// <summary>
        /// The domains manager being used to assist with assembly-time construction.
        /// </summary>
        protected DomainsManager ChangeCommand
        {
            get
            {
                return CoreComponentsImporter.DomainsManager;
            }
        }
    }
}
