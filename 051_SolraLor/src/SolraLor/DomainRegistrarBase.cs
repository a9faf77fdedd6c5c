/*
 * Gives registrar subclasses shared access to the domains manager exposed by
 * CoreComponentsImporter.
 */
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;

namespace SolraLor
{
	internal abstract class DomainRegistrarBase
	{
		protected DomainRegistrarBase()
		{
		}

		protected DomainsManager Domains => CoreComponentsImporter.DomainsManager;
	}
}
