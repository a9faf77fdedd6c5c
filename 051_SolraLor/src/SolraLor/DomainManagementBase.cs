/*
 * Base for the logical-domain helpers. Every subclass reaches the DomainsManager held statically
 * by CoreComponentsImporter, which is read anew on each access, so all subclasses work against the
 * same manager.
 */
using System.Diagnostics.CodeAnalysis;
using JetBrains.Annotations;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;

namespace SolraLor
{
    [SuppressMessage("ReSharper", "StyleCop.SA1402")]
    [SuppressMessage("ReSharper", "StyleCop.SA1649")]
    internal abstract class DomainManagementBase
    {
        protected DomainManagementBase()
        {
        }

        [NotNull]
        protected DomainsManager DomainsManager => CoreComponentsImporter.DomainsManager;
    }
}
