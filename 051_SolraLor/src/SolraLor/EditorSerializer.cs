/*
 * Creates one IO domain per ordered address set of a logical device and registers them all at once
 * within a given slot. The returned dictionary ties each new IO domain to the address set it was
 * built from.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.UtilsLib;

namespace SolraLor
{
  internal sealed class EditorSerializer : ControlProvider
  {
    public EditorSerializer ()
    {
    }

    public Dictionary<Io, OrderedAddressSet> UnregisterPane (Slot slot, LogicalDevice device)
    {
      // Sets are numbered by position, and CloneProject turns the position into a 1-based IO
      // index.
      var outputAddressSetsByCarriedIo =
        device.OrderedAddressSets
              .Select((orderedAddressSet, i) =>
                          new
                          {
                            Io = CloneProject (slot, i, orderedAddressSet)
                            ,
                            OrderedComponentSet = orderedAddressSet,
                          })
              .ToDictionary (t => t.Io, t => t.OrderedComponentSet);

      var newDomains = outputAddressSetsByCarriedIo.Keys.ToArray();
      // All domains go to the registry in one call, and any that it reports back as failed are
      // collected.
      var failedDomains = ResolveRegistry.Register (newDomains).ToArray();

      if (failedDomains.Length > 0)
      {
        // A single failure aborts with an exception that names every failed domain, and the
        // mapping is not returned.
        throw new System.InvalidOperationException ("Failed to register logical IO domains: " +
                                                    failedDomains.AsString());
      }

      return outputAddressSetsByCarriedIo;
    }

    private static Io CloneProject (Slot slot, int idx, OrderedAddressSet outputSetPlusNesting)
    {
      // The index is 1-based: the set at position 0 becomes IO 1, and the set at position 2
      // becomes IO 3. The IO's description is taken from its carried signals.
      return new Io (slot, (ushort) (idx + 1), outputSetPlusNesting.IoStyle,
                     outputSetPlusNesting.CarriedSignals.ToDescription(), outputSetPlusNesting.CarriedSignals,
                     outputSetPlusNesting.SummingCount);
    }
  }
}
