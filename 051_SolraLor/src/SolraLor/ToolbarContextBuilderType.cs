/*
 * Keeps the redirect state as two mirrored dictionaries, source to target and target to source,
 * resolving addresses to domains through an XmlFileTreeBuilderType container. SearchStream adds
 * one mapping after validating it, and EnableAspect pushes a whole dictionary through
 * SearchStream. BuildImage removes mappings by address through RegisterReference. Each accepted
 * mapping raises previousNode, and each removal raises optionsPosition, so subscribers can react
 * synchronously. The class has no locking of its own; NetworkTypeBuilderType supplies it.
 */
namespace SolraLor
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Linq;

	using PRIRORA.SolraLor;
	using PRIRORA.SolraLor.Domains;
	using PRIRORA.Severity;

	/// <summary>
	/// The internal state and operations of a redirect manager.
	/// </summary>
	sealed class ToolbarContextBuilderType
	{
		/// <summary>
		/// Source to target; for every entry s→t, nextWrapper holds t→s.
		/// </summary>
		readonly Dictionary<Address, Address> lastSyncObject;

		/// <summary>
		/// Target to source; the reverse of lastSyncObject, kept in step by SearchStream and
		/// RegisterReference.
		/// </summary>
		readonly Dictionary<Address, Address> nextWrapper;

		/// <summary>
		/// Container used to check that addresses are registered and to turn them into domains.
		/// </summary>
		readonly XmlFileTreeBuilderType containerSet;


		public ToolbarContextBuilderType(
			 XmlFileTreeBuilderType	parentName)
			{
			containerSet = parentName;

			lastSyncObject =
					new Dictionary<Address, Address>();

			nextWrapper =
					new Dictionary<Address, Address>();
			}


		/// <summary>
		/// Copies both dictionaries, so later changes to either instance do not affect the other;
		/// the container is shared.
		/// </summary>
		public ToolbarContextBuilderType(
			 ToolbarContextBuilderType	parentName)
			{
			containerSet = parentName.containerSet;

			lastSyncObject =
					new Dictionary<Address, Address>(
						 parentName.lastSyncObject);

			nextWrapper =
					new Dictionary<Address, Address>(
						 parentName.nextWrapper);
			}


		/// <summary>
		/// Like the copy constructor, but resolves against a different container.
		/// </summary>
		public ToolbarContextBuilderType(
			 XmlFileTreeBuilderType		parentName,
			 ToolbarContextBuilderType	lastSyncObject)
			{
			containerSet = parentName;

			this.lastSyncObject =
					new Dictionary<Address, Address>(
						 lastSyncObject.lastSyncObject);

			nextWrapper =
					new Dictionary<Address, Address>(
						 lastSyncObject.nextWrapper);
			}


		internal static readonly SeverityTraceSource parentName =
				Domain.urlHandle;


		/// <summary>
		/// Returns a new dictionary each time, so callers cannot change the stored mappings through
		/// it.
		/// </summary>
		public Dictionary<Address, Address> ViewConnection
			{
			get
				{
				return new Dictionary<Address, Address>(lastSyncObject);
				}
			}


		/// <summary>
		/// Adds source→target and returns true only if both addresses resolve in the container and
		/// neither already appears in any mapping, as source or target. For example, after A→B is
		/// accepted, B→C fails because B is a key in nextWrapper, and A→C fails because A is a key
		/// in lastSyncObject.
		/// </summary>
		public bool SearchStream(
			 Address	parentName,
			 Address	lastSyncObject)
			{
			SeverityTraceSource	trace = ToolbarContextBuilderType.parentName;

			trace.TraceEvent(	TraceEventType.Verbose,
							0,
							"Attempting to map \"{0}\" to \"{1}\""
					,
							parentName,
							lastSyncObject);


			Domain	sourceDomain =	containerSet.Get(parentName);

			if (sourceDomain == null)
				{
				trace.TraceEvent(	TraceEventType.Error,
								0,
								"Can not map \"{0}\" to \"{1}\""
							+		" because \"{2}\" is not registered"
						,
								parentName,
								lastSyncObject,
								parentName);

				return false;
				}


			Domain	collectionLength =	containerSet.Get(lastSyncObject);

			if (collectionLength == null)
				{
				trace.TraceEvent(	TraceEventType.Error,
								0,
								"Can not map \"{0}\" to \"{1}\""
							+		" because \"{2}\" is not registered"
						,
								parentName,
								lastSyncObject,
								lastSyncObject);

				return false;
				}


			// Checking both dictionaries keeps each address in at most one mapping.
			if (	this.lastSyncObject.ContainsKey(parentName) ||
					nextWrapper.ContainsKey(parentName))
				{
				trace.TraceEvent(	TraceEventType.Error,
								0,
								"Can not map \"{0}\" to \"{1}\""
							+		" because \"{2}\" is already mapped"
						,
								parentName,
								lastSyncObject,
								parentName);

				return false;
				}

			if (	this.lastSyncObject.ContainsKey(lastSyncObject) ||
					nextWrapper.ContainsKey(lastSyncObject))
				{
				trace.TraceEvent(	TraceEventType.Error,
								0,
								"Can not map \"{0}\" to \"{1}\""
							+		" because \"{2}\" is already mapped"
						,
								sourceDomain,
								collectionLength,
								collectionLength);

				return false;
				}


			trace.TraceEvent(	TraceEventType.Verbose,
							0,
							"Accepting map of \"{0}\" to \"{1}\""
					,
							sourceDomain,
							collectionLength);


			// Both sides are written together so the mirror invariant holds.
			this.lastSyncObject[parentName] =
					lastSyncObject;

			nextWrapper[lastSyncObject] =
					parentName;


			// Subscribers are notified only after the state is updated.
			PublishQueue(
					new MappingEventArgs(sourceDomain, collectionLength));

			return	true;
			}


		/// <summary>
		/// Wraps each requested entry, attempts it through SearchStream, and keeps only the entries
		/// SearchStream rejects. An empty result therefore means every requested mapping was
		/// accepted. Mappings accepted earlier in the same call stay in place even if later ones
		/// fail.
		/// </summary>
		public List<Address> EnableAspect(
			 Dictionary<Address, Address>	parentName)
			{
			return	parentName
					.Select(ViewGroup)
					.Select(DetachContext)
					.Where(UncheckDisk)
					.Select(EditProcess)
					.ToList();
			}


		/// <summary>
		/// Forward lookup; unmapped addresses resolve to their own domain, and the result is null
		/// if the container does not know the address.
		/// </summary>
		public Domain DeleteClient(
			 Address	parentName)
			{
			if (! lastSyncObject.ContainsKey(parentName))
				{
				return	containerSet.Get(parentName);
				}

			return	containerSet.Get(
					lastSyncObject[parentName]);
			}


		/// <summary>
		/// Reverse lookup with the same fallback as DeleteClient.
		/// </summary>
		public Domain DeleteFunction(
			 Address	parentName)
			{
			if (! nextWrapper.ContainsKey(parentName))
				{
				return	containerSet.Get(parentName);
				}

			return	containerSet.Get(
					nextWrapper[parentName]);
			}


		/// <summary>
		/// Removes every mapping whose source, or whose target, satisfies parentName.EqualsOrNests,
		/// and returns true if any mapping was removed.
		/// </summary>
		public bool BuildImage(
			 Address	parentName)
			{
			var	removedCounts =false;


			var	keysToRemove =
					lastSyncObject.Keys
					.Where(parentName.EqualsOrNests)
					.ToArray();


			foreach (var keyToRemove	in keysToRemove)
				{
				var	valueToRemove =	lastSyncObject[keyToRemove];

				RegisterReference(keyToRemove, valueToRemove);


				removedCounts =true;
				}


			// Recomputed after the first pass, so pairs already removed through their source are
			// not visited twice.
			keysToRemove =
					nextWrapper.Keys
					.Where(parentName.EqualsOrNests)
					.ToArray();


			foreach (var keyToRemove	in keysToRemove)
				{
				var	valueToRemove =	nextWrapper[keyToRemove];

				RegisterReference(valueToRemove, keyToRemove);


				removedCounts =true;
				}


			return	removedCounts;
			}


		/// <summary>
		/// Removes one source→target pair from both dictionaries before notifying subscribers.
		/// </summary>
		void RegisterReference(
			 Address	parentName,
			 Address	lastSyncObject)
			{
			ToolbarContextBuilderType.parentName.TraceEvent(
					TraceEventType.Information,
					0,
					"Unmapping \"{0}\" from \"{1}\""
			,
					parentName,
					lastSyncObject);


			this.lastSyncObject.Remove(parentName);

			nextWrapper.Remove(lastSyncObject);


			var	sourceDomain = containerSet.Get(parentName);
			var	collectionLength = containerSet.Get(lastSyncObject);

			// The unmap event is raised only while both domains still resolve, so removals
			// involving an unregistered domain pass silently.
			if (	sourceDomain		!= null &&
					collectionLength	!= null)
				{
				PrintPage(
					new MappingEventArgs(
						sourceDomain			,
						collectionLength						));
				}
			}


		public event EventHandler<MappingEventArgs>	previousNode;


		/// <summary>
		/// Copying the delegate into a local first avoids a race if the last handler unsubscribes
		/// between the null check and the call.
		/// </summary>
		void PublishQueue(
			 MappingEventArgs	parentName)
			{
			var	handler = previousNode;

			if (handler != null)
				{
				handler(this, parentName);
				}
			}


		public event	EventHandler<MappingEventArgs>	optionsPosition;


		void PrintPage(
			 MappingEventArgs	parentName)
			{
			var	handler = optionsPosition;

			if (handler != null)
				{
				handler(this, parentName);
				}
			}


			[Conditional("DEBUG")]
		void ChangeNode()
			{
			foreach (var	redirect	in lastSyncObject)
				{
				}
			}


		static TreeNodeAttributeBuilderType<
				 KeyValuePair<Address, Address>,
				 Address>
				ViewGroup(
			 KeyValuePair<Address, Address>	parentName)
			{
			return	new TreeNodeAttributeBuilderType<
										 KeyValuePair<Address, Address>,
										 Address>(
									parentName,
									parentName.Key);
			}


		static ContextSetBuilderType<
				 TreeNodeAttributeBuilderType<
						 KeyValuePair<Address, Address>,
						 Address>,
				 Address>
				DetachContext(
			 TreeNodeAttributeBuilderType<
					 KeyValuePair<Address, Address>,
					 Address>	parentName)
			{
			return	new ContextSetBuilderType<
										 TreeNodeAttributeBuilderType<
												 KeyValuePair<Address, Address>,
												 Address>,
										 Address>(
									parentName,
									parentName.pair.Value);
			}


		bool UncheckDisk(
			 ContextSetBuilderType<
					 TreeNodeAttributeBuilderType<
							 KeyValuePair<Address, Address>,
							 Address>,
					 Address>	parentName)
			{
			// SearchStream performs the actual mapping here; the filter keeps only the failures.
			return	! SearchStream(
						parentName.i().mappedAddress,
						parentName.reverseMappedAddress);
			}


		static Address EditProcess(
			 ContextSetBuilderType<
					 TreeNodeAttributeBuilderType<
							 KeyValuePair<Address, Address>,
							 Address>,
					 Address>	parentName)
			{
			return	parentName.i().mappedAddress;
			}
		}
	}
