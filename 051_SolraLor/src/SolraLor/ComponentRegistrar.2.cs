/*
 * Turns a map of numbered addresses into registered components, keyed by the domain that each
 * address resolves to in the shared domains manager. CreateComponents builds one Component per
 * resolved domain, registers the whole batch as domains, and then links each component to its
 * source domain. A failed registration throws before any linking starts.
 */
namespace SolraLor
{
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class ComponentRegistrar : DomainRegistrarBase
{
  public ComponentRegistrar()
  {
  }

  public Dictionary<Domain, Component> CreateComponents(Io io, Dictionary<ushort, Address> addresses)
  {
    // Each pair becomes (key, resolved domain), and ToDictionary keys the result by domain, so two
    // addresses that resolve to the same domain throw an ArgumentException.
    Dictionary<Domain, Component> dictionary = addresses.Select<KeyValuePair<ushort, Address>, Tuple<ushort, Domain>>((KeyValuePair<ushort, Address> pair) => Tuple.Create<ushort, Domain>(pair.Key, this.Domains.GetDomain(pair.Value))).ToDictionary<Tuple<ushort, Domain>, Domain, Component>((Tuple<ushort, Domain> entry) => entry.Item2, (Tuple<ushort, Domain> entry) => ComponentRegistrar.CreateComponent(io, entry));
    this.RegisterComponents((IEnumerable<Component>) dictionary.Values);
    this.LinkComponents(dictionary);
    return dictionary;
  }

  private static Component CreateComponent(Io io, Tuple<ushort, Domain> entry)
  {
    ushort index = entry.Item1;
    Domain domain = entry.Item2;
    // The name is one-based: index 0 gives "1" and index 4 gives "5".
    string baseName = (index + 1).ToString((IFormatProvider) System.Globalization.CultureInfo.InvariantCulture);
    // Both casts throw InvalidCastException when the domain lacks the interface.
    Signals carriedSignals = ((ICarriesSignals) domain).CarriedSignals;
    uint summingCount = ((ISumsSignals) domain).SummingCount;
    return new Component(io, index, baseName, carriedSignals, summingCount);
  }

  private void RegisterComponents(IEnumerable<Component> components)
  {
    // Register returns the domains it could not register, and any such entry aborts the call with
    // their names in the message.
    Domain[] array = this.Domains.Register(components.ToArray<Domain>()).ToArray<Domain>();
    if (array.Length != 0)
      throw new InvalidOperationException("Failed to register component domains: " + ((IEnumerable<Domain>) array).AsString<Domain>(false, true, " "));
  }

  private void LinkComponents(Dictionary<Domain, Component> components)
  {
    foreach (KeyValuePair<Domain, Component> keyValuePair in components)
    {
      Component value = keyValuePair.Value;
      Domain key = keyValuePair.Key;
      value.ListGroupAndClearServer(key, false);
    }
  }
}
}
