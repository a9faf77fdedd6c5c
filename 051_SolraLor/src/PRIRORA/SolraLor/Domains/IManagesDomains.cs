namespace PRIRORA.SolraLor.Domains {
	using System.Collections.Generic;
	using Groups;

	public interface IManagesDomains {
		#region List<Domain> Register(params Domain[] domainsToRegister);
		///<returns>All domains that were actually registered</returns>
		List<Domain> Register(params Domain[] domainsToRegister);
		#endregion
		#region List<Domain> Deregister(params Address[] addresses);
		///<returns>
		///All <b>Other</b> addresses that were affected by the deregisteration (e.g. sub-domains).
		///<b>Not</b> any of the addresses that were specified to be deregistered (unless it was as a side effect of deregisterations).
		///</returns>
		List<Domain> Deregister(params Address[] addresses);
		#endregion
		#region Domain[] DeregisterNestedDomains(Address address);
		///<returns>
		///All registered host domains that were nested within the given address, in addition
		///to any of their sub-domains.  This method <b>does not</b> return the given address itself.
		///</returns>
		Domain[] DeregisterNestedDomains(Address address);
		#endregion
		
		
		IRedirectsDomains Redirector { get; }
		IRegistersAffinities AffinityRegistry { get; }
		
		
		Domain GetDomain(Address address);
		/// <summary>
		/// Defaults are input style with no signal filter, so callers that omit them get the input
		/// view.
		/// </summary>
		Domain[] GetSubDomains(Address address, NetworkTypes.RoutingAssignerArgs.IoStyle ioStyle = NetworkTypes.RoutingAssignerArgs.IoStyle.None, Signals signals = Signals.None);
		Domain[] GetNestedDomains(Address address, NetworkTypes.RoutingAssignerArgs.IoStyle ioStyle = NetworkTypes.RoutingAssignerArgs.IoStyle.None, Signals signals = Signals.None);
		Address Resolve(DomainName domainName);
		/// <summary>
		/// The context address anchors resolution of a free-form string, unlike the DomainName
		/// overload, which takes no context.
		/// </summary>
		Address Resolve(string arbitraryString, Address context);
		DomainName Lookup(Address address);
		
		
		/// <summary>
		/// Both group calls return false when the change is not applied.
		/// </summary>
		bool AssignToGroup(Address address, GroupingID newGroupingId);
		bool ChangeIndexInGroup(Address address, Index indexInGroup);
		
																	event System.EventHandler<RegistrationEventArgs<Address>> DomainRegistered;
																	/// <summary>
																	/// Raised before removal, while the domain can still
																	/// be read; DomainUnregistered follows once it is
																	/// gone.
																	/// </summary>
																	event System.EventHandler<RegistrationEventArgs<Address>> DomainToBeDeregistered;
																	event System.EventHandler<RegistrationEventArgs<Address>> DomainUnregistered;
																	event System.EventHandler<NameChangedEventArgs<Address>>  DomainNameChanged;
																	event System.EventHandler<NetworkStatusEventArgs<Address>>  DomainNetworkStatusChanged;
																	event System.EventHandler<LayersEventArgs<Address>> DomainLayersChanged;
	}
}
