/*
 * A MEF part, shared so that one instance exists per composition container, which holds six
 * imported collaborators. These are a StubResolverActivityService, the domain, host, connection
 * and permission managers, and the global tag registry.
 */
using PRIRORA.SolraLor.Connections;

using PRIRORA.SolraLor.Domains;

using PRIRORA.SolraLor.Hosts;

using PRIRORA.SolraLor.Permissions;

using PRIRORA.SolraLor.Tagging;

using System.ComponentModel.Composition;


namespace SolraLor
{
	[Export]
	[PartCreationPolicy(CreationPolicy.Shared)]
	internal sealed class DomainResolverActivityService
	{
		/// <summary>
		/// Each import is set through its private setter during composition. Until then the
		/// property is null, and no code outside this class can replace it.
		/// </summary>
		[Import]
		public StubResolverActivityService NetTableProvider
		{
			get
			{
				return categoryHeader;
			}
			private set
			{
				categoryHeader = value;
			}
		}
		
		[Import]
		public DomainsManager DomainsManager
		{
			get
			{
				return containerInstance;
			}
			private set
			{
				containerInstance = value;
			}
		}
		
		[Import]
		public HostsManager HostsManager
		{
			get
			{
				return logCount;
			}
			private set
			{
				logCount = value;
			}
		}
		
		[Import]
		public ConnectionsManager ConnectionsManager
		{
			get
			{
				return versionAvailable;
			}
			private set
			{
				versionAvailable = value;
			}
		}
		
		[Import]
		public PermissionsManager PermissionsManager
		{
			get
			{
				return managerList;
			}
			private set
			{
				managerList = value;
			}
		}
		
		[Import]
		public GlobalTagsRegistry GlobalTagsRegistry
		{
			get
			{
				return dataInitialized;
			}
			private set
			{
				dataInitialized = value;
			}
		}
		/// <summary>
		/// Backing fields written only by the matching setters above.
		/// </summary>
		StubResolverActivityService categoryHeader;
		DomainsManager containerInstance;
		HostsManager logCount;
		ConnectionsManager versionAvailable;
		PermissionsManager managerList;
		GlobalTagsRegistry dataInitialized;
	}
}
