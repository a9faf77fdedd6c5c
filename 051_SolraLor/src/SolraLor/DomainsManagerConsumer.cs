/*
 * Gives subclasses the shared domains manager from CoreComponentsImporter, read anew on each
 * access.
 */
using JetBrains.Annotations;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;

namespace SolraLor
{
    internal abstract class DomainsManagerConsumer
    {
        [NotNull]
        protected DomainsManager DomainsManager => CoreComponentsImporter.DomainsManager;
    }
}
