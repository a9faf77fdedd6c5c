using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.SolraLor.Domains;
using PRIRORA.Severity;

namespace SolraLor
{
	/// <summary>
	/// Two dictionaries kept as exact inverses: forward[a] == b exactly when reverse[b] == a. An
	/// address appears in at most one pair, on either side.
	/// </summary>
	sealed class DeviceTreeSymbolSite
	{
		readonly Dictionary<PRIRORA.SolraLor.Address, PRIRORA.SolraLor.Address> forward;
		readonly Dictionary<PRIRORA.SolraLor.Address, PRIRORA.SolraLor.Address> reverse;
		readonly IContainsDomains domains;
		
		public DeviceTreeSymbolSite(IContainsDomains domains)
		{
			this.domains = domains;
			forward = new Dictionary<PRIRORA.SolraLor.Address, PRIRORA.SolraLor.Address>();
			reverse = new Dictionary<PRIRORA.SolraLor.Address, PRIRORA.SolraLor.Address>();
		}
		public DeviceTreeSymbolSite(DeviceTreeSymbolSite other)
		{
			domains = other.domains;
			forward = new Dictionary<PRIRORA.SolraLor.Address, PRIRORA.SolraLor.Address>(other.forward);
			reverse = new Dictionary<PRIRORA.SolraLor.Address, PRIRORA.SolraLor.Address>(other.reverse);
		}
		public DeviceTreeSymbolSite(IContainsDomains domains, DeviceTreeSymbolSite other)
		{
			this.domains = domains;
			this.forward = new Dictionary<PRIRORA.SolraLor.Address, PRIRORA.SolraLor.Address>(other.forward);
			reverse = new Dictionary<PRIRORA.SolraLor.Address, PRIRORA.SolraLor.Address>(other.reverse);
		}

		internal static readonly SeverityTraceSource activeSession = Domain.activeContainerAndoptionsCache;
		public Dictionary<PRIRORA.SolraLor.Address, PRIRORA.SolraLor.Address> ConnectNode
		{
			get
			{
				// A copy, so callers cannot change the table through it.
				return new Dictionary<PRIRORA.SolraLor.Address, PRIRORA.SolraLor.Address>(forward);
			}
		}

		public bool ChangeCommand(PRIRORA.SolraLor.Address address, PRIRORA.SolraLor.Address target)
		{
			activeSession.TraceEvent(TraceEventType.Verbose, 0, "Attempting to map \"{0}\" to \"{1}\"", address, target);
			var application = domains.Get(address);
			if (application == null)
			{
				activeSession.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is not registered", address, target, address);
				return false;
			}
			var entity = domains.Get(target);
			if (entity == null)
			{
				activeSession.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is not registered", address, target, target);
				return false;
			}

			// An address already used as a source or a target is refused, so a chain such as a→b
			// plus b→c is never formed.
			if (this.forward.ContainsKey(address) || reverse.ContainsKey(address))
			{
				activeSession.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is already mapped", address, target, address);
				return false;
			}

			if (this.forward.ContainsKey(target) || reverse.ContainsKey(target))
			{
				// Unlike the other failure messages, this one formats the domains rather than the
				// addresses.
				activeSession.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is already mapped", application, entity, entity);
				return false;
			}

			activeSession.TraceEvent(TraceEventType.Verbose, 0, "Accepting map of \"{0}\" to \"{1}\"", application, entity);
			// Both dictionaries are updated before the event fires, so handlers already see the
			// new pair.
			this.forward[address] = target;
			reverse[target] = address;
			OnMapped(new MappingEventArgs(application, entity));
			return true;
		}

		/// <summary>
		/// Tries each pair in turn and returns the keys that failed. Pairs already accepted stay
		/// mapped even when later ones fail; an empty input gives an empty list.
		/// </summary>
		public List<PRIRORA.SolraLor.Address> UncheckAssembly(Dictionary<PRIRORA.SolraLor.Address, PRIRORA.SolraLor.Address> redirections)
		{
			return (from pair in redirections
					let mappedAddress = pair.Key
					let reverseMappedAddress = pair.Value
					where !ChangeCommand(mappedAddress, reverseMappedAddress)
					select mappedAddress).ToList();
		}

		/// <summary>
		/// Unpaired addresses resolve to their own domain; the result is null when no domain is
		/// registered.
		/// </summary>
		public Domain IncreaseSolution(PRIRORA.SolraLor.Address address)
		{
			return !forward.ContainsKey(address) ? domains.Get(address) : domains.Get(forward[address]);
		}

		public Domain ConnectPane(PRIRORA.SolraLor.Address address)
		{
			return !reverse.ContainsKey(address) ? domains.Get(address) : domains.Get(reverse[address]);
		}

		/// <summary>
		/// The address may be a source or a target, and both checks run; with the one-pair
		/// invariant at most one of them matches. Returns false when it was in no pair.
		/// </summary>
		public bool ProcessDrive(PRIRORA.SolraLor.Address address)
		{
			var set = false;

			if (forward.TryGetValue(address, out var target))
			{
				Unmap(address, target);
				set = true;
			}

			if (reverse.TryGetValue(address, out var source))
			{
				Unmap(source, address);
				set = true;
			}

			return set;
		}

		internal Dictionary<PRIRORA.SolraLor.Address, PRIRORA.SolraLor.Address> ReduceAction()
		{
			return forward.ToDictionary(pair => pair.Key, pair => pair.Value);
		}
		/// <summary>
		/// The pair is removed even when a domain is no longer registered; the event is then
		/// skipped because it needs both domains.
		/// </summary>
		void Unmap(PRIRORA.SolraLor.Address address, PRIRORA.SolraLor.Address target)
		{
			activeSession.TraceEvent(TraceEventType.Information, 0, "Unmapping \"{0}\" from \"{1}\"", address, target);
			this.forward.Remove(address);
			reverse.Remove(target);
			var sourceDomain = domains.Get(address);
			var targetDomain = domains.Get(target);
			if (sourceDomain != null && targetDomain != null) OnUnmapped(new MappingEventArgs(sourceDomain, targetDomain));
		}

		public event EventHandler<MappingEventArgs> valuesPosition;
		void OnMapped(MappingEventArgs e)
		{
			var handler = valuesPosition;
			if (handler != null) handler(this, e);
		}

		public event EventHandler<MappingEventArgs> firstPath;
		void OnUnmapped(MappingEventArgs e)
		{
			var handler = firstPath;
			if (handler != null) handler(this, e);
		}
	}
}
