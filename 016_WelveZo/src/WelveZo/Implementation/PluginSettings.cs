/*
 * Decodes received message payloads into Instruction objects through one shared instance.
 * FreeAssembly asks PaneEditor for a token and byte stream and rejects unusable input. It then
 * either decodes a single-part message directly or hands each part of a multipart message to a
 * SymbolSerializer in the serializers map. That map is keyed by multipart id, source device,
 * channel type and direction. When a serializer reports completion, it is removed and its combined
 * stream is decoded with the operation looked up by opcode. Null is returned while parts are still
 * pending or whenever decoding cannot go on.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using PRIRORA.UtilsLib;


using DanteFacade;
using DanteFacade.ConMon;


using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Operations;
using PRIRORA.WelveZo.Implementation.Streaming;


namespace WelveZo.Implementation
{
	/// <summary>
	/// Handles the processing of <see cref="Instruction"/> objects
	/// </summary>
	internal class PluginSettings
	{
		#region Constructors

		/// <summary>
		/// Construct a process instance
		/// </summary>
		private PluginSettings()
		{
		}

		#endregion
		/// <summary>
		/// Multipart messages in progress; an entry lives from its first part until
		/// CompleteMultiPart removes it, and is only touched while locked in AccumulateMultiPart.
		/// </summary>
		private readonly Dictionary<DomainQueue,SymbolSerializer> serializers = new Dictionary<DomainQueue,SymbolSerializer>();


		#region Singleton implementation...

		/// <summary>
		/// Singleton implementation
		/// </summary>
		private static readonly Lazy<PluginSettings> instance = new Lazy<PluginSettings>(() => new PluginSettings());
		
		/// <summary>
		/// Singleton implementation
		/// </summary>
		public static PluginSettings ReplaceMemory { get { return instance.Value; } }


		/// <summary>
		/// Extracts the message from the given buffer
		/// </summary>
		/// <param name="message">Buffer containing received message</param>
		/// <param name="channelType">Type of the channel</param>
		/// <param name="channelDirection">Direction of the channel</param>
		/// <returns>Instruction provided by the gateway</returns>	
		public Instruction ExtractAssembly(RxMessage message, ChannelType channelType, ChannelDirection channelDirection)
		{
			// The header's source device id becomes the sender of the resulting instruction.
			return FreeAssembly(message.Body.Payload, message.Head.SourceDeviceId, channelType, channelDirection);
		}

		/// <summary>
		/// Extracts the message from the given buffer
		/// </summary>
		/// <param name="payload">Payload of the received message</param>
		/// <param name="sourceDeviceId">Id of the device that sent the message</param>
		/// <param name="channelType">Type of the channel</param>
		/// <param name="channelDirection">Direction of the channel</param>
		/// <returns>Instruction provided by the gateway</returns>
		public Instruction FreeAssembly(MessagePayload payload, DeviceId sourceDeviceId, ChannelType channelType, ChannelDirection channelDirection)
		{
			ByteStream stream;

			ProcessToken token = PaneEditor.ReplaceMemory(payload, out stream);

			// A null token ends processing with a null result.
			if (token == null)
			{
				return null;
			}
			else if (!token.ResolveGroup)
			{
				// Unlike the other rejections this returns an Instruction, so the caller gets an
				// UnsupportedProtocolVersion result rather than nothing.
				return new Instruction(sourceDeviceId, new Arguments(Result.UnsupportedProtocolVersion, null));
			}
			else if (stream == null)
			{
				return null;
			}
			else
			{
				// A token whose part total is zero counts as single-part.
				PRIRORA.WelveZo.Implementation.Messaging.MessagingPartProfile partProfile = new PRIRORA.WelveZo.Implementation.Messaging.MessagingPartProfile(token);

				if (!partProfile.IsFromMultiPart)
				{
					return DecodeSinglePart(token, stream, sourceDeviceId);
				}
				else
				{
					// Parts sharing a multipart id but arriving from another device, channel type
					// or direction go to a separate serializer, because all four values form the
					// key.
					return AccumulateMultiPart(new DomainQueue(partProfile.MultiPartId, sourceDeviceId, channelType, channelDirection), token, stream);
				}
			}
		}

		private Instruction DecodeSinglePart(ProcessToken token, ByteStream stream, DeviceId sourceDeviceId)
		{
			Operation operation;

			// An unknown opcode drops the message.
			if (!OperationContainer.Instance.TryGetOperation(token.previousUri, out operation))
			{
				return null;
			}

			CommsContract contract = new CommsContract(token.currentKeywords, token.activeUserData);

			Arguments arguments = operation.DecodeByteStream(stream, contract);

			// Single-part streams are disposed here after decoding, while multipart streams stay
			// with their serializer.
			stream.Dispose();

			if (arguments == null)
			{
				return null;
			}
			else
			{
				return new Instruction(sourceDeviceId, arguments);
			}
		}

		private Instruction AccumulateMultiPart(DomainQueue domainQueue, ProcessToken token, ByteStream stream)
		{
			// The lock makes lookup, insert, the completion check and removal one step, so two
			// parts arriving together cannot create two serializers for one key or complete a
			// message twice.
			lock(serializers)
			{
				SymbolSerializer serializer;

				if (!TryAddPart(domainQueue, token, stream, out serializer))
				{
					return null;
				}

				if (serializer.ResolveRegistry)
				{
					return CompleteMultiPart(serializer);
				}
			}

			return null;
		}
		#endregion
		
		private bool TryAddPart(DomainQueue domainQueue, ProcessToken token, ByteStream stream, out SymbolSerializer serializer)
		{
			// Whichever part arrives first, in any index order, creates the serializer, so its
			// keywords, contract and opcode are used for the whole message.
			if (!serializers.TryGetValue(domainQueue, out serializer))
			{
				Operation operation;

				// If the opcode is unknown nothing is stored and the part is dropped.
				if (!OperationContainer.Instance.TryGetOperation(token.previousUri, out operation))
				{
					return false;
				}

				Dictionary<DomainQueue,SymbolSerializer> target = serializers;

				DomainQueue key = domainQueue;

				SymbolSerializer created = new SymbolSerializer(token.currentKeywords, domainQueue){ CommsContract = new CommsContract(token.currentKeywords, token.activeUserData), OpCode = token.previousUri };

				SymbolSerializer result = created;

				target[key] = created;

				serializer = result;
			}
			
			serializer.BatchBuildAspect(token, stream);

			return true;
		}

		private Instruction CompleteMultiPart(SymbolSerializer serializer)
		{
			// Removal comes before decoding, so a later part with the same key starts a new
			// message even if decoding below fails.
			if (!serializers.Remove(serializer.ResolveGroup))
			{
				PriroraAssert.Assert(false);
			}

			Operation operation;

			// Uses the opcode cached when the first part arrived.
			if (!OperationContainer.Instance.TryGetOperation(serializer.OpCode, out operation))
			{
				return null;
			}

			// The serializer orders its parts by index and decodes them as one stream.
			return serializer.CopyLine(serializer.CommsContract, operation);
		}
	}
}
