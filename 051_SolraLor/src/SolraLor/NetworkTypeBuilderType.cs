/*
 * Wraps a ToolbarContextBuilderType redirect state behind a ReaderWriterLockSlim supplied by the
 * caller. Mapping and unmapping through the IRedirectsDomains interface take the write lock, and
 * domain lookups take the read lock. DetachMethod and RebuildOutline reach the same state without
 * locking. On construction the wrapper subscribes to the state's map and unmap events. When a
 * redirection is accepted, the source domain's parameters are associated with the target, and when
 * one is removed, the target's parameters are cleared. Those handlers run synchronously inside the
 * mapping call, so under the write lock when called through the interface.
 */
namespace SolraLor
{
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Linq;
	using System.Threading;

	using PRIRORA.SolraLor;
	using PRIRORA.SolraLor.Domains;
	using PRIRORA.SolraLor.Parameters;
	using PRIRORA.Severity;

	/// <summary>
	/// A redirect manager that uses locking to protect its operations.
	/// </summary>
	sealed class NetworkTypeBuilderType :
			IRedirectsDomains
		{
		/// <summary>
		/// Lock guarding lastSyncObject; it is passed in, so several wrappers may share it.
		/// </summary>
		readonly ReaderWriterLockSlim	nextWrapper;

		/// <summary>
		/// Mapping state; all reads and writes through the interface pass through the lock above.
		/// </summary>
		readonly ToolbarContextBuilderType	lastSyncObject;


		public NetworkTypeBuilderType(
			 XmlFileTreeBuilderType parentName			,
			 ReaderWriterLockSlim					lastSyncObject	)
			: this(
					new ToolbarContextBuilderType(parentName), lastSyncObject)
			{
			}


		/// <summary>
		/// Starts from a copy of another wrapper's current mappings, but resolves addresses against
		/// the new container and uses the new lock.
		/// </summary>
		public NetworkTypeBuilderType(
			 XmlFileTreeBuilderType parentName			,
			 ReaderWriterLockSlim         lastSyncObject			,
			 NetworkTypeBuilderType  nextWrapper)
			: this(
					new ToolbarContextBuilderType(
							 parentName,
							 nextWrapper.lastSyncObject),
					lastSyncObject)
			{
			}


		NetworkTypeBuilderType(
			 ToolbarContextBuilderType	parentName	,
			 ReaderWriterLockSlim					lastSyncObject	)
			{
			nextWrapper =	lastSyncObject;

			this.lastSyncObject =	parentName;


			// Raised after each accepted mapping, so parameters are wired from source to target.
			this.lastSyncObject
			.previousNode	+=	ViewConnection;


			// Raised after each removed mapping whose two domains still resolve, so the target's
			// parameters are cleared.
			this.lastSyncObject
			.optionsPosition	+=	SearchStream;
			}


		internal static readonly SeverityTraceSource parentName =
				Domain.urlHandle;


		/// <summary>
		/// Returns whatever EnableAspect reports for the requested map; the write lock is released
		/// in finally even if mapping throws.
		/// </summary>
		List<Address> IRedirectsDomains.StartRedirection(
			 Dictionary<Address, Address> parentName)
			{
			nextWrapper.EnterWriteLock();

			try
				{
				return	lastSyncObject.EnableAspect(parentName);
				}
			finally
				{
				nextWrapper.ExitWriteLock();
				}
			}


		internal List<Address> DetachMethod(
			 Dictionary<Address, Address> parentName)
			{
			return
					// No need for protection.
					lastSyncObject.EnableAspect(parentName);
			}


		bool IRedirectsDomains.StopRedirection(
			 Address parentName)
			{
			nextWrapper.EnterWriteLock();

			try
				{
				return lastSyncObject.BuildImage(parentName);
				}
			finally
				{
				nextWrapper.ExitWriteLock();
				}
			}


		internal bool RebuildOutline(
			 Address	parentName)
			{
			return
					// No need for protection.
					lastSyncObject.BuildImage(parentName);
			}


		/// <summary>
		/// Returns the target domain if the address is a mapped source, otherwise the address's own
		/// domain; readers can run concurrently.
		/// </summary>
		public Domain GetRedirectedDomain(
			 Address	address)
			{
			nextWrapper.EnterReadLock();

			try
				{
				return lastSyncObject.DeleteClient(address);
				}
			finally
				{
				nextWrapper.ExitReadLock();
				}
			}


		public Domain[] GetRedirectedDomains(
			 IEnumerable<Address> addresses)
			{
			nextWrapper.EnterReadLock();

			try
				{
				return	addresses
						.Select(
							lastSyncObject.DeleteClient)
						.ToArray();
				}
			finally
				{
				nextWrapper.ExitReadLock();
				}
			}


		public Domain GetOriginalDomain(
			 Address	address)
			{
			nextWrapper.EnterReadLock();

			try
				{
				return lastSyncObject.DeleteFunction(address);
				}
			finally
				{
				nextWrapper.ExitReadLock();
				}
			}


		public Domain[] GetOriginalDomains(
			 IEnumerable<Address> addresses)
			{
			nextWrapper.EnterReadLock();

			try
				{
				return	addresses
						.Select(lastSyncObject.DeleteFunction)
						.ToArray();
				}
			finally
				{
				nextWrapper.ExitReadLock();
				}
			}


		/// <summary>
		/// Copies the source domain's parameter set onto the target; nothing is associated when the
		/// source has none.
		/// </summary>
		static void ReduceBuilder(
			 Domain	parentName,
			 Domain	lastSyncObject)
		{
			NetworkTypeBuilderType.parentName.TraceEvent(TraceEventType.Verbose, 0,
					"Configuring redirection of parameters from \"{0}\""
				+		" to \"{1}\"", parentName, lastSyncObject);


			var	connectionParam =
					parentName.FindPathAndClearCommand;

			if (connectionParam != null)
				{
				lastSyncObject.AssociateParameters(connectionParam);
				}
			}


		/// <summary>
		/// Clears the parameters of the mapping's target domain.
		/// </summary>
		static void ListBookmark(
			 Domain	parentName)
			{
			NetworkTypeBuilderType.parentName.TraceEvent(TraceEventType.Verbose, 0,
					"Deconfiguring redirection of parameters of \"{0}\" ",
			parentName);


			parentName.ClearParameters();
			}


		void ViewConnection(
			 object		parentName	,
			 MappingEventArgs	lastSyncObject	)
			{
			var	connectionParam = lastSyncObject.First;
			var	connectionInfo = lastSyncObject.Second;


			ReduceBuilder(connectionParam, connectionInfo);
			}


		void SearchStream(
			 object		parentName	,
			 MappingEventArgs	lastSyncObject	)
			{
			var	connectionInfo = lastSyncObject.Second;


			ListBookmark(connectionInfo);
			}
		}
	}
