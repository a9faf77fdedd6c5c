/*
 * Reassembles incoming multipart messages into instructions and splits outgoing data into
 * size-limited payloads. MultiPartMessageReceiver is a lazily created singleton that reads the
 * header of each payload. It decodes single-part messages at once and routes multipart parts into
 * a MultiPartMessageAssembly keyed by multipart id, source device, channel type and direction.
 * Each assembly collects parts until its count matches the header total; the receiver then removes
 * it, joins the parts in index order and decodes them with the operation found by op code.
 * MultiPartPayloadBuilder works the other way, packing bytes into payloads that each leave room
 * for a header.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Messaging;
using PRIRORA.WelveZo.Implementation.Operations;
using PRIRORA.WelveZo.Implementation.Streaming;
using PRIRORA.UtilsLib;
using Version = PRIRORA.WelveZo.Version;

namespace WelveZo.Implementation
{
    /// <summary>
    /// Collects the parts of one multipart message, keyed by their headers, until the received
    /// count matches the total; the receiver sets CommsContract and OpCode from the first part it
    /// sees.
    /// </summary>
    internal class MultiPartMessageAssembly : DisposableObject
    {
        /// <summary>
        /// Protocol version of the first part; it decides whether ReceivedPartCount discounts one
        /// stored part.
        /// </summary>
        private readonly Version version;

        private readonly ClientToken token;

        private CommsContract commsContract;

        private UInt32 opCode;

        /// <summary>
        /// Guarded by locking on itself; parts are keyed by header, but AddPart rejects duplicates
        /// by PartIndex rather than by key.
        /// </summary>
        private readonly Dictionary<MessageHeader, ByteStream> parts = new Dictionary<MessageHeader, ByteStream>();

        public MultiPartMessageAssembly( Version version, ClientToken token )
        {
            this.version = version;
            this.token = token;
        }

        public ClientToken Token
        {
            get { return token; }
        }

        public CommsContract CommsContract
        {
            get { return commsContract; }
            set { commsContract = value; }
        }

        public UInt32 OpCode
        {
            get { return opCode; }
            set { opCode = value; }
        }

        public Boolean IsComplete
        {
            get
            {
                lock ( parts )
                {
                    // The total is read from whichever header the dictionary yields first, so
                    // every part is expected to carry the same total. An empty assembly is never
                    // complete, which also keeps ReceivedPartCount from throwing.
                    return ( parts.Count > 0 ) && ( parts.Keys.First().MultiPartTotal == ReceivedPartCount );
                }
            }
        }

        /// <summary>
        /// Takes no lock itself; it is read only inside the lock already taken by IsComplete.
        /// </summary>
        private Int32 ReceivedPartCount
        {
            get
            {
                var count = parts.Count;
                if ( count == 0 ) { throw new InvalidOperationException( "Unable to determine multipart messaging total" ); }
                // Under the initial protocol version one stored part is not counted, so a total of
                // 3 needs 4 stored parts; later versions need exactly 3.
                if ( version.Equals( ProtocolVersions.InitialVersion ) ) { return count - 1; }
                return count;
            }
        }

        private ByteStream CombinedStream
        {
            get
            {
                lock ( parts )
                {
                    // Joins the part streams in ascending PartIndex order whatever their arrival
                    // order, and returns null while parts are missing. Calling IsComplete
                    // re-enters the same lock, which C# allows on the same thread.
                    return ( !IsComplete ) ? null : new ByteStream( parts.OrderBy( part => part.Key.PartIndex ).Select( part => part.Value ) );
                }
            }
        }

        public Boolean AddPart( MessageHeader header, ByteStream stream )
        {
            lock ( parts )
            {
                // A second part with an index already stored is dropped and the first copy is
                // kept.
                if ( parts.Keys.Any( existing => existing.PartIndex == header.PartIndex ) ) { return false; }
                parts[header] = stream;
                return true;
            }
        }

        public Instruction Decode( CommsContract contract, Operation operation )
        {
            // Null here means parts are still missing, and Decode returns null without calling the
            // operation.
            var stream = CombinedStream;
            if ( stream == null ) { return null; }
            var arguments = operation.DecodeByteStream( stream, contract );
            if ( arguments == null ) { return null; }
            // The instruction is addressed with token.PublishXmlFile, not with a device id as in
            // the single-part path.
            return new Instruction( token.PublishXmlFile, arguments );
        }

        protected override void Dispose( Boolean canDisposeManagedResources )
        {
            try
            {
                if ( canDisposeManagedResources )
                {
                    // Clearing under the lock keeps a concurrent AddPart or IsComplete from seeing
                    // a half-cleared dictionary.
                    lock ( parts )
                    {
                        CommsContract = null;
                        parts.Clear();
                    }
                }
            }
            finally
            {
                // Runs in finally so that base disposal still happens if clearing throws.
                base.Dispose( canDisposeManagedResources );
            }
        }
    }

    internal class MultiPartMessageReceiver
    {
        /// <summary>
        /// Open assemblies keyed by ClientToken; all reads and writes happen under a lock on this
        /// dictionary.
        /// </summary>
        private readonly Dictionary<ClientToken, MultiPartMessageAssembly> assemblies = new Dictionary<ClientToken, MultiPartMessageAssembly>();

        private MultiPartMessageReceiver() { }

        /// <summary>
        /// A Lazy&lt;T&gt; built from a factory alone initialises once, even under concurrent first
        /// access.
        /// </summary>
        private static readonly Lazy<MultiPartMessageReceiver> instance = new Lazy<MultiPartMessageReceiver>( () => new MultiPartMessageReceiver() );

        public static MultiPartMessageReceiver Instance
        {
            get { return instance.Value; }
        }

        public Instruction ProcessMessage( DanteFacade.ConMon.RxMessage message, DanteFacade.ConMon.ChannelType channelType, DanteFacade.ConMon.ChannelDirection channelDirection )
        {
            return ProcessPayload( message.Body.Payload, message.Head.SourceDeviceId, channelType, channelDirection );
        }

        public Instruction ProcessPayload( DanteFacade.ConMon.MessagePayload payload, DanteFacade.DeviceId sourceDeviceId, DanteFacade.ConMon.ChannelType channelType, DanteFacade.ConMon.ChannelDirection channelDirection )
        {
            ByteStream stream;
            // DockingPaneSite.AddWindow supplies the header and the body stream; a null header
            // drops the payload.
            var header = DockingPaneSite.AddWindow( payload, out stream );
            if ( header == null ) { return null; }
            // The version check comes before the stream check, so an unreadable version yields an
            // UnsupportedProtocolVersion instruction for the sender even when no body stream came
            // back.
            if ( !header.IsVersionComprehensible ) { return new Instruction( sourceDeviceId, new Arguments( Result.UnsupportedProtocolVersion, (IEnumerable<ParameterStateCollection>)null ) ); }
            if ( stream == null ) { return null; }
            var profile = new MessagingPartProfile( header );
            if ( !profile.IsFromMultiPart ) { return DecodeSinglePart( header, stream, sourceDeviceId ); }
            // The token combines the multipart id with source device, channel type and direction,
            // so equal ids from different senders or channels build separate assemblies.
            return DecodeMultiPart( new ClientToken( profile.MultiPartId, sourceDeviceId, channelType, channelDirection ), header, stream );
        }

        private Instruction DecodeSinglePart( MessageHeader header, ByteStream stream, DanteFacade.DeviceId sourceDeviceId )
        {
            Operation operation;
            // An unknown op code drops the message with a null result.
            if ( !OperationContainer.Instance.TryGetOperation( header.OpCode, out operation ) ) { return null; }
            var contract = new CommsContract( header.ProtocolVersion, header.CompatibleVersion );
            var arguments = operation.DecodeByteStream( stream, contract );
            // The stream is disposed once decoded, whether or not decoding produced arguments.
            stream.Dispose();
            if ( arguments == null ) { return null; }
            return new Instruction( sourceDeviceId, arguments );
        }

        private Instruction DecodeMultiPart( ClientToken token, MessageHeader header, ByteStream stream )
        {
            // Adding a part and checking completeness share one lock, so only one caller can see
            // an assembly complete and remove it.
            lock ( assemblies )
            {
                MultiPartMessageAssembly assembly;
                if ( !TryAddPart( token, header, stream, out assembly ) ) { return null; }
                if ( assembly.IsComplete ) { return CompleteAssembly( assembly ); }
            }

            return null;
        }

        private Boolean TryAddPart( ClientToken token, MessageHeader header, ByteStream stream, out MultiPartMessageAssembly assembly )
        {
            if ( !assemblies.TryGetValue( token, out assembly ) )
            {
                Operation operation;
                // The first part of a new multipart message must carry a known op code; otherwise
                // nothing is stored and the part is dropped.
                if ( !OperationContainer.Instance.TryGetOperation( header.OpCode, out operation ) ) { return false; }
                var created = new MultiPartMessageAssembly( header.ProtocolVersion, token )
                {
                    CommsContract = new CommsContract( header.ProtocolVersion, header.CompatibleVersion ), OpCode = header.OpCode,
                };
                // Op code and contract are fixed from this first part; later parts only add their
                // data.
                assembly = assemblies[token] = created;
            }

            assembly.AddPart( header, stream );
            return true;
        }

        private Instruction CompleteAssembly( MultiPartMessageAssembly assembly )
        {
            // The assembly is removed before decoding, so a failed decode does not leave it in the
            // map; if it is absent here, the assert trips.
            if ( !assemblies.Remove( assembly.Token ) ) { PriroraAssert.Assert( false ); }
            Operation operation;
            if ( !OperationContainer.Instance.TryGetOperation( assembly.OpCode, out operation ) ) { return null; }
            // Decoding runs while the caller still holds the assemblies lock.
            return assembly.Decode( assembly.CommsContract, operation );
        }
    }

    /// <summary>
    /// Packs outgoing bytes into a list of payloads, each capped at the message payload limit minus
    /// the header size.
    /// </summary>
    internal class MultiPartPayloadBuilder : DisposableObject
    {
        private readonly UInt32 maxPayloadSize;

        /// <summary>
        /// Null until the first CompletePayload creates it.
        /// </summary>
        private List<List<Byte>> completedPayloads;

        /// <summary>
        /// The payload being filled; it joins the completed payloads only through CompletePayload.
        /// </summary>
        private List<Byte> workingPayload = new List<Byte>();

        public MultiPartPayloadBuilder( UInt16 headerSize )
        {
            maxPayloadSize = DanteFacade.ConMon.MessagePayload.MaxSizeBytes - headerSize;
        }

        public UInt32 MaxPayloadSize
        {
            get { return maxPayloadSize; }
        }

        public UInt16 PayloadCount
        {
            get
            {
                var count = 0;
                if ( completedPayloads != null ) { count += completedPayloads.Count; }
                // An empty working payload is not counted, so a builder with nothing added reports
                // 0.
                if ( workingPayload.Count > 0 ) { count++; }
                return (UInt16)count;
            }
        }

        public UInt32 RemainingCapacity
        {
            // Example: with a cap of 100 and 60 bytes in the working payload, this is 40.
            get { return (UInt32)( MaxPayloadSize - workingPayload.Count ); }
        }

        /// <summary>
        /// Yields completed payloads in order, then the working payload if it holds data. It is
        /// evaluated lazily, so each enumeration reflects the builder's state at that time.
        /// </summary>
        public IEnumerable<IEnumerable<Byte>> Payloads
        {
            get
            {
                if ( completedPayloads != null )
                {
                    foreach ( var payload in completedPayloads ) { yield return payload; }
                }

                if ( workingPayload.Count > 0 ) { yield return workingPayload; }
            }
        }

        public void CompletePayload()
        {
            // Completing an empty payload throws, so no empty payload is ever stored.
            if ( workingPayload.Count == 0 ) { throw new InvalidOperationException( "Working payload has not had any data added to it" ); }
            if ( completedPayloads == null ) { completedPayloads = new List<List<Byte>> { workingPayload }; }
            else { completedPayloads.Add( workingPayload ); }
            workingPayload = new List<Byte>();
        }

        public Boolean TryAdd( ICollection<Byte> data )
        {
            // All or nothing: with 40 bytes left, a 41-byte block returns false and adds none of
            // it. A block larger than MaxPayloadSize never fits, even in an empty payload.
            if ( !CanFit( (UInt32)data.Count ) ) { return false; }
            workingPayload.AddRange( data );
            return true;
        }

        public Boolean CanFit( UInt32 size )
        {
            return size <= RemainingCapacity;
        }

        protected override void Dispose( Boolean canDisposeManagedResources )
        {
            try
            {
                // Drops both lists so that their bytes can be collected.
                workingPayload = null;
                completedPayloads = null;
            }
            finally
            {
                base.Dispose( canDisposeManagedResources );
            }
        }
    }
}
