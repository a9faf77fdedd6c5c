/*
 * Supplies no controllers or monitors for any index, leaving only UpdateParameterFamily for
 * subclasses to implement.
 */
namespace SolraLor
{
using PRIRORA.SolraLor.Parameters;
using System.Collections.Generic;
using System.Linq;

internal abstract class ParameterControlProviderBase : IProvidesParameterControl
{
  public abstract void UpdateParameterFamily(int index, Families family);

  protected ParameterControlProviderBase()
  {
  }

  public IEnumerable<IMapsToParameter> GetControllersAndMonitors(int slaveIndex)
  {
    return Enumerable.Empty<IMapsToParameter>();
  }

  public Dictionary<int, IEnumerable<IMapsToParameter>> AllControllersAndMonitors
  {
    get
    {
      // Each read returns a fresh empty dictionary, so adding entries to it changes nothing
      // stored.
      return new Dictionary<int, IEnumerable<IMapsToParameter>>();
    }
  }
}
}
