/*
 * Shared MEF part that manages slot domains under the sub-hosts it gets from the imported
 * MenuDictionaryBuilderType. EditProcess asks that provider for a logical device's owning
 * sub-host, picks a free index with SearchDevice and registers a new Slot. UncheckGroup first uses
 * DetachContext to confirm that an address is a slot whose sub-host the provider returns, then
 * deregisters it. ViewGroup flattens the sub-domains of every sub-host in SplitNetwork into one
 * Slot array.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.NetworkTypes;

namespace SolraLor
{
	[PartCreationPolicy(CreationPolicy.Shared)]
	[Export]
	internal sealed class DomainListBuilderType : ServerScopeBuilderType
	{
		private readonly MenuDictionaryBuilderType subHostDomainsProvider;

		public Slot[] ViewGroup
		{
			get
			{
				// Cast<Slot> throws InvalidCastException if any sub-domain is not a Slot.
				return (
					from slot in (
						from subHost in this.subHostDomainsProvider.SplitNetwork
						from domain in this.GetSubHostDomains(subHost)
						select domain).Cast<Slot>()
					select slot).ToArray<Slot>();
			}
		}

		[ImportingConstructor]
		private DomainListBuilderType([Import] MenuDictionaryBuilderType subHostDomainsProvider)
		{
			this.subHostDomainsProvider = subHostDomainsProvider;
		}

		public bool DetachContext(Address address)
		{
			if (!address.IsSlot)
			{
				return false;
			}
			return this.UncheckDisk(address) != null;
		}

		public Slot UncheckDisk(Address address)
		{
			
			// The false argument is passed unchanged, while EditProcess passes true. When no
			// sub-host comes back, the domain lookup is skipped and null is returned.
			if (this.subHostDomainsProvider.ChangeActivator(new HostID(address.SubHost), false) == null)
			{
				return null;
			}
			return this.DomainsManager.GetDomain(address) as Slot;
		}

		public Slot EditProcess(LogicalDevice logicalDevice)
		{
			
			
			SubHost logicalsSubHost = this.subHostDomainsProvider.ChangeActivator(logicalDevice.OwningHostId, true);
			if (logicalsSubHost == null)
			{
				throw new InvalidOperationException("Failed to recover logicals sub-host domain");
			}
			// SearchDevice returns 0 when no index in 1..65534 is free. In that case domain stays
			// null and is still handed to EnableAction.
			ushort slotIndex = this.DomainsManager.SearchDevice(logicalsSubHost);
			Slot domain = slotIndex != 0 ? new Slot(logicalsSubHost, slotIndex, logicalDevice.Name, IODevice.Arrangement.LogicalDevices) : null;
			if (!this.DomainsManager.EnableAction(domain))
			{
				throw new InvalidOperationException("Failed to register new slot domain");
			}
			return domain;
		}

		public bool UncheckGroup(Slot slot)
		{
			Address address = slot.Address;
			if (!this.DetachContext(address))
			{
				return false;
			}
			// DetachContext has already confirmed the slot, so an empty result from Deregister is
			// treated as an error rather than returning false.
			if (this.DomainsManager.Deregister(new Address[] { address }).Count == 0)
			{
				throw new InvalidOperationException("Valid slot domain could not be deregistered");
			}
			return true;
		}

		private IEnumerable<Domain> GetSubHostDomains(SubHost subHost)
		{
			return this.DomainsManager.GetSubDomains(subHost.Address, RoutingAssignerArgs.IoStyle.Default, Signals.None);
		}
	}
}
