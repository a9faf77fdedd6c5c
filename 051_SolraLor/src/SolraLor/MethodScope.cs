namespace SolraLor
{
   using PRIRORA.SolraLor;
   using PRIRORA.SolraLor.Domains;
   using PRIRORA.SolraLor.Logicals;
   using PRIRORA.NetworkTypes;
   using PRIRORA.UtilsLib;
   using System;
   using System.Collections.Generic;
   using System.Linq;

   /// <summary>
   /// Provides services to create the components of a logical IO.
   /// </summary>
   internal sealed class MethodScope : FileInfo
   {
      /// <summary>
      /// Creates and registers the components of the specified IO.
      /// </summary>
      /// <param name="rootVersion">The owning IO.</param>
      /// <param name="rootKeywords">The component addresses by index.</param>
      /// <returns>The created components by their source domain.</returns>
      public Dictionary<Domain, Component> ChangeOptions(Io rootVersion, Dictionary<ushort, Address> rootKeywords)
      {
         // Each address is keyed by the domain that already sits at it, so two indices that
         // resolve to the same domain make ToDictionary throw an ArgumentException before anything
         // is created or registered.
         Dictionary<Domain, Component> compositeResult = rootKeywords
            .Select(entry => Tuple.Create(entry.Key, InsertPlugin.GetDomain(entry.Value)))
            .ToDictionary(pair => pair.Item2, pair => GenerateSolution(rootVersion, pair));
         // All components are registered as one batch before any builder is resolved, so a
         // component never resolves against siblings that are not yet in the domains manager.
         JoinComponent(compositeResult.Values);

         // Runs only after registration succeeded; a failed registration throws above and leaves
         // the components unresolved.
         ViewPage(compositeResult);
         return compositeResult;
      }

      /// <summary>
      /// Generates the solution.
      /// </summary>
      /// <param name="rootVersion">The owning IO.</param>
      /// <param name="rootKeywords">The index and source domain.</param>
      /// <returns>The new component.</returns>
      private static Component GenerateSolution(Io rootVersion, Tuple<ushort, Domain> rootKeywords)
      {
         ushort rootItem = rootKeywords.Item1;
         Domain rootIoType = rootKeywords.Item2;

         // The display name is one-based, so the component at index 0 is named "1"; invariant
         // culture keeps the digits the same on every machine.
         string rootName = (rootItem + 1).ToString(System.Globalization.CultureInfo.InvariantCulture);
         // The source domain must implement both ICarriesSignals and ISumsSignals, otherwise these
         // casts throw InvalidCastException.
         Signals rootSignals = ((ICarriesSignals)rootIoType).CarriedSignals;
         uint rootSummingCount = ((ISumsSignals)rootIoType).SummingCount;

         return new Component(rootVersion, rootItem, rootName, rootSignals, rootSummingCount);
      }

      /// <summary>
      /// Joins the component.
      /// </summary>
      /// <param name="rootVersion">The components to register.</param>
      private void JoinComponent(IEnumerable<Component> rootVersion)
      {
         // Register returns the domains it could not register, so an empty result means every
         // component was accepted.
         Domain[] rootItems = InsertPlugin.Register(rootVersion.ToArray<Domain>()).ToArray();
         if (rootItems.Length > 0)
            throw new System.InvalidOperationException("Failed to register component domains: " + rootItems.AsString(false, true));
      }

      /// <summary>
      /// Pairs each new component with the source domain it was built from, so it can resolve its
      /// builder.
      /// </summary>
      private void ViewPage(Dictionary<Domain, Component> rootVersion)
      {
         foreach (var rootItem in rootVersion)
         {
            Component rootIoSet = rootItem.Value;
            Domain rootIoType = rootItem.Key;
            rootIoSet.ResolveBuilder(rootIoType);
         }
      }
   }

   /// <summary>
   /// Base for the builders here, giving them the shared domains manager from
   /// CoreComponentsImporter.
   /// </summary>
   internal abstract class FileInfo
   {
      /// <summary>
      /// Gets the insert plugin.
      /// </summary>
      /// <value>
      /// The insert plugin.
      /// </value>
      protected DomainsManager InsertPlugin => CoreComponentsImporter.DomainsManager;
   }

   /// <summary>
   /// Provides services to create logical IO based on a specified slot.
   /// </summary>
   internal sealed class MenuItemSerializer : FileInfo
   {
      /// <summary>
      /// Creates and registers the IOs of a logical device in the specified slot.
      /// </summary>
      /// <param name="rootVersion">The slot.</param>
      /// <param name="rootKeywords">The logical device.</param>
      /// <returns>The address sets by their created IO.</returns>
      public Dictionary<Io, OrderedAddressSet> UpdateOutline(Slot rootVersion, LogicalDevice rootKeywords)
      {
         // IO indices are one-based by their order in the device, so the first address set becomes
         // IO 1. An IO is keyed by the Io itself, so each set yields its own entry.
         Dictionary<Io, OrderedAddressSet> dictionaryResult = rootKeywords.OrderedAddressSets
            .Select((addressSet, index) => ProcessTextFile(rootVersion, addressSet, index))
            .ToDictionary(site => site.io, site => site.orderedComponentSet);

         Domain[] createdDomains = dictionaryResult.Keys.ToArray();
         // Every IO is registered in one batch; any domain that was refused aborts the whole call
         // with the list of failures.
         Domain[] failedDomains = InsertPlugin.Register(createdDomains).ToArray();
         if (failedDomains.Length > 0)
            throw new System.InvalidOperationException("Failed to register logical IO domains: " + failedDomains.AsString(false, true));

         return dictionaryResult;
      }

      private static StoreSite<OrderedAddressSet, Io> ProcessTextFile(Slot slot, OrderedAddressSet rootVersion, int rootKeywords)
      {
         return new StoreSite<OrderedAddressSet, Io>(rootVersion, ProcessTemplate(slot, rootKeywords, rootVersion));
      }

      private static Io ProcessTemplate(Slot rootVersion, int rootKeywords, OrderedAddressSet generatorCache)
      {
         // The IO name is the text form of the carried signals, so IOs carrying the same signals
         // share a name and differ only by index.
         return new Io(rootVersion, (ushort)(rootKeywords + 1), generatorCache.IoStyle, generatorCache.CarriedSignals.ToDescription(), generatorCache.CarriedSignals, generatorCache.SummingCount);
      }
   }

   internal static class File
   {
      /// <summary>
      /// True when any address of any address set equals the given address or nests it.
      /// </summary>
      public static bool ReplaceContext(this LogicalDevice rootVersion, Address rootKeywords)
      {
         return rootVersion.OrderedAddressSets
                           .Select(addressSet => addressSet.AddressesByIndex.Values)
                           .Any(addresses => addresses
                               .Any(rootKeywords.EqualsOrNests));
      }
   }

   internal static class AssistantEventArgs
   {
      /// <summary>
      /// Gets the smallest index that is not in use.
      /// </summary>
      /// <param name="rootVersion">The insert plugin.</param>
      /// <param name="rootKeywords">The host domain.</param>
      /// <returns>
      /// The smallest index that is not in use, or 0 if none is free.
      /// </returns>
      public static ushort ReplaceContext(this DomainsManager rootVersion, Domain rootKeywords)
      {
         // Lists the indices already used by the host's direct sub-domains, with no filter on IO
         // style or signals.
         ushort[] takenIndices = rootVersion.GetSubDomains(rootKeywords.Address, RoutingAssignerArgs.IoStyle.NotApplicable, Signals.None).Select(domain => domain.Index).ToArray();
         // Searches from 1 to 65534, so 0 never counts as a free index and is kept as the "none
         // free" value that FirstOrDefault returns.
         return Enumerable.Range(1, ushort.MaxValue - 1).Select(value => (ushort)value).Except(takenIndices).FirstOrDefault();
      }
   }

   /// <summary>
   /// Provides services to deal with logical devices.
   /// </summary>
   internal sealed class AddinManager : FileInfo
   {
      internal AddinManager(ReferenceStack referenceStack)
      {
         mReferenceStack = referenceStack;
      }

      /// <summary>
      /// Gets the slots as domains.
      /// </summary>
      public Slot[] ExitEmulator => mReferenceStack.GenerateDeployment
                                .SelectMany(ChangeWindow)
                                .Cast<Slot>()
                                .ToArray();

      /// <summary>
      /// Enables the node.
      /// </summary>
      /// <param name="rootVersion">The root address.</param>
      /// <returns></returns>
      public bool EnableNode(Address rootVersion)
      {
         // The IsSlot check comes first because LoadOutline asserts that the address is a slot.
         return rootVersion.IsSlot
                && LoadOutline(rootVersion) != null;
      }

      /// <summary>
      /// Loads the outline.
      /// </summary>
      /// <param name="rootVersion">The root address.</param>
      /// <returns></returns>
      public Slot LoadOutline(Address rootVersion)
      {
         PriroraAssert.Assert(rootVersion.IsSlot, "logicalDeviceSlotAddress.IsSlot");
         HostID hostId = new HostID(rootVersion.SubHost);
         // Returns null while the sub-host cannot be found, without creating it; false is passed
         // here, while FindMenu passes true.
         if (mReferenceStack.ShowGroup(hostId, false) == null)
            return null;

         return InsertPlugin.GetDomain(rootVersion) as Slot;
      }

      /// <summary>
      /// Finds the board.
      /// </summary>
      /// <param name="rootVersion">The root logical device.</param>
      /// <returns></returns>
      public Slot FindMenu(LogicalDevice rootVersion)
      {
         PriroraAssert.Assert(rootVersion != null, "logicalDevice != null");
         SubHost subHost = mReferenceStack.ShowGroup(rootVersion.OwningHostId, true);
         if (subHost == null)
            throw new InvalidOperationException("Failed to recover logicals sub-host domain");

         // Takes the lowest index under the sub-host that is not in use; 0 means every slot index
         // is taken.
         ushort index = InsertPlugin.ReplaceContext(subHost);
         // When no index is free the slot is null and passed on as such to RegisterDomain.
         Slot rootIoType = index == 0
                            ? null
                            : new Slot(subHost,
                                index,
                                rootVersion.Name,
                                IODevice.Arrangement.Composite);
         // A refused registration throws, so on return the slot is always present in the domains
         // manager.
         if (!InsertPlugin.RegisterDomain(rootIoType))
            throw new InvalidOperationException("Failed to register new slot domain");

         return rootIoType;
      }

      /// <summary>
      /// Splits the queue.
      /// </summary>
      /// <param name="rootVersion">The root slot.</param>
      /// <returns></returns>
      public bool SplitQueue(Slot rootVersion)
      {
         PriroraAssert.Assert(rootVersion != null);
         Address rootLogicalDeviceSlotAddress = rootVersion.Address;
         if (!EnableNode(rootLogicalDeviceSlotAddress))
            return false;

         // Reaching this point means the slot exists, so a deregistration count of zero is treated
         // as an error rather than a false result.
         if (InsertPlugin.Deregister(new[] { rootLogicalDeviceSlotAddress }).Count == 0)
            throw new System.InvalidOperationException("Valid slot domain could not be de-registered");

         return true;
      }

      /// <summary>
      /// Every direct sub-domain of the sub-host is taken, and ExitEmulator then casts each one to
      /// Slot, so a sub-domain that is not a slot makes that cast throw.
      /// </summary>
      private IEnumerable<Domain> ChangeWindow(SubHost rootVersion)
      {
         return InsertPlugin.GetSubDomains(rootVersion.Address, RoutingAssignerArgs.IoStyle.NotApplicable, Signals.None);
      }

      private readonly ReferenceStack mReferenceStack;
   }
}
