using System;
using System.Collections.Generic;
using System.Linq;

using PRIRORA.UtilsLib;


using DanteFacade;


using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Operations;
using PRIRORA.WelveZo.Implementation.Streaming;


namespace WelveZo.Implementation
{
	/// <summary>
	/// Efficiently handles the accumulation of a multipart message
	/// </summary>
	internal class SymbolSerializer : IDisposable
	{
		#region Fields

		/// <summary>
		/// A dictionary of all <see cref="ByteStream"/> instances related to the current multipart message indexed by their <see cref="ProcessToken"/>
		/// </summary>
		private readonly Dictionary<ProcessToken,ByteStream> parts = new Dictionary<ProcessToken,ByteStream>();

		/// <summary>
		/// The next expected protocol version
		/// </summary>
		private readonly PRIRORA.WelveZo.Version protocolVersion;
		
		/// <summary>
		/// The domain queue
		/// </summary>
		private readonly DomainQueue domainQueue;

		/// <summary>
		/// The cached value of the communication contract associated with this message
		/// </summary>
		private CommsContract commsContract;

		/// <summary>
		/// The cached value of the opcode associated with this multipart message
		/// </summary>
		private uint opCode;

		#endregion


		#region Constructors

		/// <summary>
		/// Construct an instance with the specified protocol version and domain queue.
		/// </summary>
		/// <param name="version">The protocol version expected within this multipart message</param>
		/// <param name="queue">The domain queue</param>
		public SymbolSerializer(PRIRORA.WelveZo.Version version, DomainQueue queue)
		{
			protocolVersion = version;
			domainQueue = queue;
		}

		#endregion


		#region Properties

		/// <summary>
		/// Gets the domain queue
		/// </summary>
		public DomainQueue ResolveGroup { get { return domainQueue; } }

		/// <summary>
		/// Gets or sets the communication contract
		/// </summary>
		public CommsContract CommsContract { get { return commsContract; } set { commsContract = value; } }

		/// <summary>
		/// Gets or sets the protocol opcode identifier
		/// </summary>
		public uint OpCode { get { return opCode; } set { opCode = value; } }

		/// <summary>
		/// True if this instance is complete and ready to use otherwise false
		/// </summary>
		public bool ResolveRegistry
		{
			get
			{
				lock(parts)
				{
					// The first key's total is used as the expected count, so every part of one
					// message is assumed to carry the same total.
					return (parts.Count > 0) && (parts.Keys.First().currentSyncObject == MultiPartTotal);
				}
			}
		}

		/// <summary>
		/// The total number of parts in a multipart message
		/// </summary>
		private int MultiPartTotal
		{
			get
			{
				int count = parts.Count;

				if (count == 0)
				{
					throw new InvalidOperationException("Unable to determine multipart messaging total");
				}

				// With the initial protocol version one more part is held than the total counts,
				// so 4 held parts match a total of 3; with any other version, 3 parts match a
				// total of 3.
				if (protocolVersion.Equals(PRIRORA.WelveZo.ProtocolVersions.InitialVersion))
				{
					return count - 1;
				}
				else
				{
					return count;
				}
			}
		}

		/// <summary>
		/// Get the accumulated <see cref="ByteStream"/> if the multipart message is complete otherwise null if it is not
		/// </summary>
		private ByteStream AccumulatedStream
		{
			get
			{
				lock(parts)
				{
					// Parts are concatenated in part index order, not arrival order, so parts may
					// arrive out of sequence.
					return ResolveRegistry ? new ByteStream(parts.OrderBy(pair => pair.Key.filterHeader).Select(pair => pair.Value)) : null;
				}
			}
		}

		#endregion


		/// <summary>
		/// Batch the specified <see cref="ByteStream"/> with the associated part index as identified in the specified <see cref="ProcessToken"/>
		/// </summary>
		/// <param name="token">The <see cref="ProcessToken"/> identifying this messages part index</param>
		/// <param name="stream">The <see cref="ByteStream"/></param>
		/// <returns>False if a part with the same index is already held otherwise true</returns>
		public bool BatchBuildAspect(ProcessToken token, ByteStream stream)
		{
			lock (parts)
			{
				// A duplicate part index is refused so the first copy is kept and the held count
				// is not inflated past the total.
				if (parts.Keys.Any(key => key.filterHeader == token.filterHeader))
				{
					return false;
				}
				else
				{
					parts[token] = stream;
					return true;
				}
			}
		}

		/// <summary>
		/// Construct a <see cref="Instruction"/> using the specified <see cref="CommsContract"/>,
		/// the specified operation, and the accumulated <see cref="ByteStream"/>.
		/// This operation will return null if this instance is not complete.
		/// </summary>
		/// <returns>Result</returns>
		public Instruction CopyLine(CommsContract contract, Operation operation)
		{
			ByteStream stream = AccumulatedStream;

			// Incomplete messages yield null without decoding anything.
			if (stream == null)
			{
				// if this instance is not complete just return null
				return null;
			}

			Arguments arguments = operation.DecodeByteStream(stream, contract);

			if (arguments == null)
			{
				return null;
			}
			else
			{
				// The instruction is addressed with the domain queue's dialog value rather than a
				// device id passed in by the caller.
				return new Instruction(domainQueue.UnregisterDialog, arguments);
			}
		}

		#region IDisposable implementation...

		/// <summary>
		/// Dispose this instance
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
		}

		/// <summary>
		/// Dispose in managed and/or native resources
		/// </summary>
		/// <param name="canDisposeManagedResources">true  indicates that the implementation should dispose in managed and native resources, false indicates that only native resources should be disposed.</param>
		protected virtual void Dispose(bool canDisposeManagedResources)
		{
			if (canDisposeManagedResources)
			{
				lock(parts)
				{
					// Both the cached contract and the held parts are cleared under the same lock
					// that guards reads of the parts.
					CommsContract = null;
					parts.Clear();
				}
			}
		}

		#endregion
	}
}
