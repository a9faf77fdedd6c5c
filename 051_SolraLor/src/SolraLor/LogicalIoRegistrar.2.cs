/*
 * Creates one Io under a slot for each ordered address set of a logical device, registers all of
 * them as domains, and returns a map from each Io back to its set.
 */
namespace SolraLor
{
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class LogicalIoRegistrar : DomainRegistrarBase
{
  public LogicalIoRegistrar()
  {
  }

  public Dictionary<Io, OrderedAddressSet> CreateIos(Slot slot, LogicalDevice device)
  {
    // Sets are numbered by position, so the first set gets Io number 1 and the third gets 3. Each
    // pair carries the set with its new Io until ToDictionary splits them into key and value.
    Dictionary<Io, OrderedAddressSet> dictionary = device.OrderedAddressSets.Select<OrderedAddressSet, AssistantStreamGroupAttribute<OrderedAddressSet, Io>>((OrderedAddressSet set, int index) => new AssistantStreamGroupAttribute<OrderedAddressSet, Io>(set, LogicalIoRegistrar.CreateIo(slot, index, set))).ToDictionary<AssistantStreamGroupAttribute<OrderedAddressSet, Io>, Io, OrderedAddressSet>((AssistantStreamGroupAttribute<OrderedAddressSet, Io> pair) => pair.io, (AssistantStreamGroupAttribute<OrderedAddressSet, Io> pair) => pair.orderedComponentSet);
    Domain[] array1 = dictionary.Keys.ToArray<Domain>();
    Domain[] array2 = this.Domains.Register(array1).ToArray<Domain>();
    // Register returns whatever it failed to register, and any failure throws before the map is
    // returned.
    if (array2.Length != 0)
      throw new InvalidOperationException("Failed to register logical IO domains: " + ((IEnumerable<Domain>) array2).AsString<Domain>(false, true, " "));
    return dictionary;
  }

  private static Io CreateIo(Slot slot, int index, OrderedAddressSet set)
  {
    // The Io's text is the description of its carried signals, while style, signals and summing
    // count come straight from the set.
    return new Io(slot, (ushort) (index + 1), set.IoStyle, ((Signals) set.CarriedSignals).ToDescription(), set.CarriedSignals, set.SummingCount);
  }
}
}
