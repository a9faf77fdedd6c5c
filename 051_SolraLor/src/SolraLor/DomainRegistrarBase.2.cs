/*
 * Gives every registrar the same domains manager, read from CoreComponentsImporter on each access
 * rather than cached.
 */
namespace SolraLor
{
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;

internal abstract class DomainRegistrarBase
{
  protected DomainRegistrarBase()
  {
  }

  protected DomainsManager Domains
  {
    get
    {
      return CoreComponentsImporter.DomainsManager;
    }
  }
}
}
