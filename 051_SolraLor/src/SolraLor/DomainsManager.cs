using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.UtilsLib;
using IOStyle = PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle;

namespace SolraLor
{
    /// <summary>
    /// Base class for helpers working with the domains manager.
    /// </summary>
    internal abstract class VectorQueueConditionSet
    {
        protected VectorQueueConditionSet()
        {
        }

        /// <summary>
        /// Every helper shares the single domains manager exposed by CoreComponentsImporter.
        /// </summary>
        protected DomainsManager InsertBuilder => CoreComponentsImporter.DomainsManager;
    }

    /// <summary>
    /// Provides methods for creating and registering the Io domains of a slot from a logical device.
    /// </summary>
    /// <remarks>See also: <seealso cref="ViewInvokerConditionSet" />.</remarks>
    internal sealed class StoreLoaderConditionSet : VectorQueueConditionSet
    {
        public StoreLoaderConditionSet()
        {
        }

        /// <summary>
        /// Creates and registers an Io domain for each ordered address set of the logical device.
        /// </summary>
        /// <param name="slot">Provides the necessary Io SubPack address components.</param>
        /// <param name="logicalDevice">Provides the set of SubPack addresses to create Io SubPacks for.</param>
        /// <returns>Map from each new Io domain to its ordered address set.</returns>
        /// <exception cref="System.InvalidOperationException">Failed to register logical IO domains.</exception>
        public Dictionary<Io, OrderedAddressSet> GenerateProject(Slot slot, LogicalDevice logicalDevice)
        {
            // Io indices are 1-based, following the position of each ordered address set. The
            // first set gets Io index 1.
            var ioByLogicalOrderedAddressSet = logicalDevice.OrderedAddressSets.Select((s, i) =>
                new ConnectionConditionSet<OrderedAddressSet, Io>(s, CreateIo(slot, i, s)))
                .ToDictionary(t => t.io, t => t.orderedComponentSet);

            var logicalSubDomains = ioByLogicalOrderedAddressSet.Keys.ToArray();
            // If any Io fails to register, an exception is thrown, but Ios that did register are
            // not rolled back here.
            var noRegister = InsertBuilder.Register(logicalSubDomains).ToArray();
            if (noRegister.Length > 0)
            {
                throw new InvalidOperationException("Failed to register logical IO domains: "
                    + noRegister.AsString(false, true));
            }

            return ioByLogicalOrderedAddressSet;
        }

        private static Io CreateIo(Slot slot, int index, OrderedAddressSet orderedComponentSet)
        {
            // The Io name is the description text of its carried signals.
            return new Io(slot, (ushort)(index + 1), orderedComponentSet.IoStyle, orderedComponentSet.CarriedSignals.ToDescription(),
                orderedComponentSet.CarriedSignals, orderedComponentSet.SummingCount);
        }
    }

    /// <summary>
    /// Registers and provides the logicals host domain.
    /// </summary>
    /// <remarks>See also: <seealso cref="ViewInvokerConditionSet" />.</remarks>
    internal sealed class PackageFactoryConditionSet : VectorQueueConditionSet, IProvidesLogicalsHost
    {
        private const string logicalsHostName = "Logicals";

        internal PackageFactoryConditionSet()
        {
            // The host is registered at construction, so a second instance fails when
            // RegisterDomain returns false, and the constructor throws.
            RegisterLogicalsHost();
        }

        /// <summary>
        /// Resolved afresh on every read by name and logical style. It is not cached.
        /// </summary>
        public Address FormatVector => InsertBuilder.Resolve(new DomainName(logicalsHostName), IOStyle.Logical);

        public Host LogicalsHost
        {
            get
            {
                Address logicalsHostAddress = FormatVector;
                // Requires both a host-level address and a Host domain at it. Otherwise it throws,
                // rather than returning null.
                if (logicalsHostAddress.IsHostID && InsertBuilder.GetDomain(logicalsHostAddress) is Host logicalsHost)
                {
                    return logicalsHost;
                }
                throw new InvalidOperationException("Logicals Host is not properly registered");
            }
        }

        private void RegisterLogicalsHost()
        {
            DeviceID logicalsDeviceId = new DeviceID(logicalsHostName);
            IODevice.Classification classification = new IODevice.Classification(logicalsHostName, false);
            Host logicalHost = new Host(logicalsHostName, logicalsDeviceId, classification)
            { NetStatus = NetworkStatus.Online };

            if (!InsertBuilder.RegisterDomain(logicalHost))
                throw new InvalidOperationException("Logicals host domain could not be registered");
        }
    }

    /// <summary>
    /// Provides methods for verifying and manipulating LogicalDevice objects.
    /// </summary>
    internal static class NetworkTableConditionSet
    {
        public static bool HideEmulator(this LogicalDevice logicalDevice, Address domainAddress)
        {
            // True when any address in any ordered address set equals domainAddress or nests in
            // the way EqualsOrNests tests.
            return logicalDevice.OrderedAddressSets
                .Select(s => s.AddressesByIndex.Values)
                .Any(vi => vi.Any(domainAddress.EqualsOrNests));
        }
    }

    /// <summary>
    /// Provides methods for verifying and manipulating DomainsManager objects.
    /// </summary>
    internal static class StreamResolverConditionSet
    {
        /// <summary>
        /// Returns the next avialable subdomain index, used for registering new subdomains to a domain.
        /// </summary>
        /// <param name="domainsManager">Device domains of which to find a valid new subdomain index.</param>
        /// <param name="domain">The domain to find the next available subdomain index to.</param>
        /// <returns>The next available subdomain index of the passed domain. Returns 0 if none found.</returns>
        public static ushort HideEmulator(this DomainsManager domainsManager, Domain domain)
        {
            // Searches 1 to 65534 for the lowest index not yet used. For used indices {1, 2, 4}
            // the result is 3. 0 is reserved to mean full, since FirstOrDefault yields 0 when
            // every index is taken.
            var subDomainIndices = domainsManager.GetSubDomains(domain.Address).Select(d => d.Index).ToArray();
            //Range is set to maximum amount of loops needed to find the next non-zero valid u16.
            return Enumerable.Range(1, ushort.MaxValue - 1).Select(i => (ushort)i).Except(subDomainIndices).FirstOrDefault();
        }
    }
}
