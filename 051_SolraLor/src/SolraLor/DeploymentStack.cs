/*
 * Abstract parameter-control provider that exposes no controllers or monitors; derived classes
 * only supply UpdateParameterFamily.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Parameters;

namespace SolraLor
{
  internal abstract class DeploymentStack : IProvidesParameterControl
  {
    protected DeploymentStack ()
    {
    }

    /// <summary>
    /// The index is ignored and the sequence is always empty.
    /// </summary>
    public IEnumerable<IMapsToParameter> GetControllersAndMonitors (int slaveIndex)
    {
      return Enumerable.Empty<IMapsToParameter>();
    }

    /// <summary>
    /// Each access returns a new empty dictionary, so entries a caller adds are not kept.
    /// </summary>
    public Dictionary<int, IEnumerable<IMapsToParameter>> AllControllersAndMonitors =>
      new Dictionary<int, IEnumerable<IMapsToParameter>>();

    public abstract void UpdateParameterFamily (int index, Families family);
  }
}
