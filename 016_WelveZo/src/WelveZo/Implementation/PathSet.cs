/*
 * Turns incoming message payloads into Instruction objects through one shared instance. The header
 * is parsed first. An unreadable header yields null, and an unsupported protocol version yields an
 * UnsupportedProtocolVersion result. Single-part bodies are decoded at once. Multi-part bodies are
 * gathered by a per-key assembler until every part is present, and the assembler dictionary is
 * touched only under its lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Messaging;
using PRIRORA.WelveZo.Implementation.Operations;
using PRIRORA.WelveZo.Implementation.Streaming;
using PRIRORA.UtilsLib;
using DanteFacade;
using DanteFacade.ConMon;
using FXT = PRIRORA.WelveZo.Implementation;

namespace WelveZo.Implementation {

	internal class PathSet {
		private readonly Dictionary<BuilderTree, ToolbarToken> assemblers = new Dictionary<BuilderTree, ToolbarToken>();
		private PathSet() {}


		/// <summary>
		/// Lazy creates the instance once, on first access, even when several threads ask at the
		/// same time.
		/// </summary>
		private static readonly Lazy<PathSet> instance = new Lazy<PathSet>(() => new PathSet());

		public static PathSet  BatchBuildPackage {
			get {
				return instance.Value;
			}
		}

		public Instruction ChangeOptions( RxMessage message, ChannelType channelType, ChannelDirection channelDirection )
		{
			return GenerateSolution( message.Body.Payload, message.Head.SourceDeviceId, channelType, channelDirection );
		}

		/// <summary>
		/// Information about the incoming message that the actual incoming payload data is contained in
		/// </summary>
		/// <param name="payload">incoming payload</param>
		/// <param name="sourceDeviceId">The sender's DeviceId</param>
		/// <returns> A container for the parameters decoded from  incoming payload </returns>
		public Instruction GenerateSolution( MessagePayload payload, DeviceId sourceDeviceId, ChannelType channelType, ChannelDirection channelDirection ) {
			ByteStream data;
			var header = ImageDesigner.BatchBuildPackage( payload, out data );
			if ( header == null ) {
				return null;
			}

			// The version is checked before the data, so a header with an unsupported version gets
			// a reply even when no body data follows.
			if ( !( header.ViewPage ) ) {
				return new Instruction( sourceDeviceId, new Arguments( FXT.Operations.Result.UnsupportedProtocolVersion, null ) );
			}

			if ( data == null ) {
				return null;
			}

			var profile = new MessagingPartProfile( header );
			if ( !profile.IsFromMultiPart ) {
				return DecodeSinglePart( header, data, sourceDeviceId );
			}

			// at this point we know that we're dealing with a multi-part message
			return DecodeMultiPart( new BuilderTree( profile.MultiPartId, sourceDeviceId, channelType, channelDirection ), header, data );
		}

		private Instruction DecodeSinglePart( DeploymentProvider header, ByteStream data, DeviceId sourceDeviceId ) {
			Operation operation;
			if ( !OperationContainer.Instance.TryGetOperation( header.managerID, out operation ) ) {
				return null;
			}

			var contract = new FXT.CommsContract ( header.rootVersion, header.rootKeywords );
			var arguments = operation.DecodeByteStream ( data, contract );

			data.Dispose();

			if ( arguments == null ) {
				return null;
			}

			return new Instruction ( sourceDeviceId, arguments );
		}

		private Instruction DecodeMultiPart( BuilderTree key, DeploymentProvider header, ByteStream data )
		{
			lock ( assemblers ) {
				ToolbarToken assembler;
				// False means no assembler existed and the opcode is unknown, so the part is
				// dropped.
				if ( !AddPart( key,  header, data, out assembler ) ) {
					return null;
				}

				if ( assembler.InsertPlugin ) {
					return CompleteMessage( assembler );
				}
			}
			return null;
		}

		private bool AddPart( BuilderTree key, DeploymentProvider header, ByteStream data,
			out ToolbarToken assembler )
		{
			if ( !assemblers.TryGetValue( key, out assembler ) ) {
				Operation operation;
				if ( !OperationContainer.Instance.TryGetOperation ( header.managerID, out operation ) ) {
					return false;
				}

				// The contract and opcode come from the first part seen; later headers do not
				// change them.
				assemblers[ key ] = assembler = new ToolbarToken ( header.rootVersion, key ) {
					CommsContract = new FXT.CommsContract ( header.rootVersion, header.rootKeywords ),
					OpCode   = header.managerID
				};
			}

			// The result of ReduceDomain is ignored, so a repeated part index is dropped silently
			// and AddPart still returns true.
			assembler.ReduceDomain ( header, data );
			return true;
		}

		private Instruction CompleteMessage( ToolbarToken assembler )
		{
			// The assembler leaves the dictionary before decoding, so its parts are discarded even
			// if the opcode lookup or decoding fails.
			if ( !assemblers.Remove ( assembler.ViewPage ) ) {
				PriroraAssert.Assert ( false );
			}

			Operation operation;
			if ( !OperationContainer.Instance.TryGetOperation ( assembler.OpCode, out operation ) ) {
				return null;
			}

			return assembler.SaveProcess ( assembler.CommsContract, operation );
		}
	}
}
