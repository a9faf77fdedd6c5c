/*
 * Gives derived builders and managers a shared DomainsManager, read from CoreComponentsImporter on
 * every access.
 */
using PRIRORA.SolraLor.Domains;

namespace PRIRORA.SolraLor.Logicals
{
    internal abstract class DomainsManagerUser
    {
        protected DomainsManagerUser() { }
        protected DomainsManager DomainsManager
        {
            get { return CoreComponentsImporter.DomainsManager; }
        }
    }
}
