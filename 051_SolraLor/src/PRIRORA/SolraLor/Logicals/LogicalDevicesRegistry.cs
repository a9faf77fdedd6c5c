/*
 * Lazily created singleton, exported through MEF, that registers logical devices as slot domains
 * under the logical sub-host of their owning host. Registration fills in a missing owner with the
 * local host id, registers the slot, builds its IO and component domains, and has the format
 * labeller label them. If that building throws, the slot is deregistered before the exception is
 * rethrown. The registry also listens to the domains manager, so that a component domain about to
 * be deregistered takes its aliasing slot with it.
 */
using System;
using System.ComponentModel.Composition;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using System.Linq;
using System.Diagnostics;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.Severity;

namespace PRIRORA.SolraLor.Logicals
{
    public sealed class LogicalDevicesRegistry
    {
        private static readonly SeverityTraceSource DebugTrace = new SeverityTraceSource("LogicalDevicesRegistry");

        /// <summary>
        /// Lazy's default thread-safe mode runs the constructor once, on first access to Instance,
        /// even with concurrent callers.
        /// </summary>
        private static readonly Lazy<LogicalDevicesRegistry> SingletonInstance =
            new Lazy<LogicalDevicesRegistry>(() => new LogicalDevicesRegistry());

        private readonly IProvidesLocalHost m_localHostProvider;

        private readonly FormatsLabeller m_commandLabeller;

        [Export]
        public static LogicalDevicesRegistry Instance { get { return SingletonInstance.Value; } }

        private LogicalDevicesRegistry()
        {
            // Captured once, so the local host used for ownership is the provider's host at
            // construction time.
            m_localHostProvider = LocalHostProviderManager.Instance.LocalHostProvider;

            m_commandLabeller = new FormatsLabeller();
            // From construction on, every domain the manager is about to deregister is passed to
            // DeregisterAliasingSlot.
            DomainsManager.DomainToBeDeregistered += OnDomainToBeDeregistered;
        }

        private LogicalDomainsProviders LogicalDomainsProviders
        {
            get { return LogicalDomainsProviders.Instance; }
        }

        private DomainsManager DomainsManager { get { return CoreComponentsImporter.DomainsManager; } }

        public Slot[] AllLogicalDeviceDomains
        {
            get { return LogicalDomainsProviders.SlotDomainsProvider.Slots; }
        }

        public Slot GetLogicalDeviceContainingAddress(Address address)
        {
            // Returns the first slot whose address equals or nests the given one. A component
            // address under a slot yields that slot, and null is returned when none matches.
            return LogicalDomainsProviders.SlotDomainsProvider.Slots.FirstOrDefault(
                slot => slot.Address.EqualsOrNests(address));
        }

        public Component GetAliasedComponent(Component logicalDeviceComponent)
        {
            PriroraAssert.Assert(logicalDeviceComponent != null);

            var aliasedAddress = logicalDeviceComponent.Aliasing;
            if (aliasedAddress != Domain.NoAlias)
            {
                // Yields null as well when the aliased domain is not a Component.
                return DomainsManager.GetDomain(aliasedAddress) as Component;
            }
            return null;
        }

        public Slot RegisterLogicalDevice(LogicalDevice logicalDevice)
        {
            PriroraAssert.Assert(logicalDevice != null);

            // Must run before RegisterSlot, which uses OwningHostId to find or create the sub-host
            // the slot goes under.
            AssignOwningHost(logicalDevice);

            var logicalDeviceSlot = LogicalDomainsProviders.SlotDomainsProvider.RegisterSlot(logicalDevice);

            try
            {
                // Each entry pairs an Io domain with the ordered address set of its formats, which
                // LabelIoFormats turns into components.
                foreach (var entry in LogicalDomainsProviders.IoDomainsProvider.CreateIoDomains(logicalDeviceSlot, logicalDevice))
                {
                    LabelIoFormats(entry.Key, entry.Value);
                }
            }
            catch (Exception)
            {
                // Rolls back the slot registration, then rethrows with the original stack trace.
                LogicalDomainsProviders.SlotDomainsProvider.DeregisterSlot(logicalDeviceSlot);
                throw;
            }

            // The event fires only after every IO domain has been labelled.
            OnLogicalDeviceRegistered(new RegistrationEventArgs<Address>(logicalDeviceSlot.Address));

            return logicalDeviceSlot;
        }

        private void LabelIoFormats(Io commands, OrderedAddressSet labels)
        {
            var formatDomainsByIndex = labels.AddressesByIndex;

            var formatDomains = LogicalDomainsProviders.ComponentDomainsProvider
                                        .CreateComponents(commands, formatDomainsByIndex).Values.ToArray();

            // The set's FormatId is handed to the labeller as the fingerprint for these formats.
            var fingerprint = labels.FormatId;
            m_commandLabeller.LabelFormats(commands, formatDomains, fingerprint);
        }

        public bool ReconfigureLogicalComponentAlias(Component logicalComponent, Domain physicalDomain)
        {
            // Any existing alias target is unaliased first. A null lookup skips that step.
            var logicalAliased = DomainsManager.GetDomain(logicalComponent.Aliasing);

            if (logicalAliased != null)
            {
                logicalComponent.Unalias(logicalAliased);
            }
            return logicalComponent.AliasTo(physicalDomain, false);
        }

        public bool DeregisterLogicalDevice(Address logicalDeviceAddress)
        {
            PriroraAssert.Assert(logicalDeviceAddress.IsSlot);

            var logicalDevices = LogicalDomainsProviders.SlotDomainsProvider;
            var logicalDeviceSlot = logicalDevices.GetSlot(logicalDeviceAddress);

            if (logicalDeviceSlot == null)
            {
                return false;
            }

            // The address is read before deregistering so the event can report it once the slot is
            // gone.
            var deregisteringLogicalDeviceAddress = logicalDeviceSlot.Address;
            if (!logicalDevices.DeregisterSlot(logicalDeviceSlot))
            {
                return false;
            }
            OnLogicalDeviceDeregistered(new RegistrationEventArgs<Address>(deregisteringLogicalDeviceAddress));
            return true;
        }

        private void AssignOwningHost(LogicalDevice logicalDevice)
        {
            PriroraAssert.Assert(logicalDevice != null);
            // Only the default id is replaced, and an owner set explicitly by the caller is kept.
            if (logicalDevice.OwningHostId == HostID.Default)
            {
                logicalDevice.OwningHostId = m_localHostProvider.LocalHost.Address.HostID;
            }
        }

        private void DeregisterAliasingSlot(Address logicalDeviceAddress)
        {
            // Only component addresses can drag an aliasing slot with them. Every other address
            // returns at once.
            if (!logicalDeviceAddress.IsComponent)
            {
                return;
            }

            var aliasedBy = DomainsManager.GetDomain(logicalDeviceAddress).AliasedBy;
            if (aliasedBy != Domain.NoAlias)
            {
                // Cuts the aliasing address down to host, sub-host and slot, so the whole aliasing
                // slot is removed rather than one of its components.
                var aliasedDomainAddress = new Address(aliasedBy.HostID, aliasedBy.SubHost, aliasedBy.Slot);
                // The slot is deregistered only if it is still registered.
                if (DomainsManager.GetDomain(aliasedDomainAddress) != null)
                {
                    DebugTrace.TraceEvent(TraceEventType.Information, 0, 
                        $"Deregistering domain {aliasedDomainAddress} due to Address {logicalDeviceAddress}");  

                    DomainsManager.Deregister(new[] { aliasedDomainAddress });
                }
            }
        }

        private void OnDomainToBeDeregistered(object sender, RegistrationEventArgs<Address> args)
        {
            DeregisterAliasingSlot(args.Item);
        }

        public event EventHandler<RegistrationEventArgs<Address>> LogicalDeviceRegistered;

        private void OnLogicalDeviceRegistered(RegistrationEventArgs<Address> e)
        {
            // Copying the delegate first means a handler unsubscribing between the check and the
            // call cannot cause a null invocation.
            var handler = LogicalDeviceRegistered;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public event EventHandler<RegistrationEventArgs<Address>> LogicalDeviceDeregistered;

        private void OnLogicalDeviceDeregistered(RegistrationEventArgs<Address> e)
        {
            var handler = LogicalDeviceDeregistered;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
