/*
 * Base class that gives derived providers access to the shared domains registry.
 */
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;

namespace SolraLor
{
  internal abstract class ControlProvider
  {
    protected ControlProvider ()
    {
    }

    /// <summary>
    /// Read from CoreComponentsImporter on every access, not cached.
    /// </summary>
    protected DomainsManager ResolveRegistry => CoreComponentsImporter.DomainsManager;
  }
}
