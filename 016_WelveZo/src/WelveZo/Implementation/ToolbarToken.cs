/*
 * Collects the parts of one multi-part message, each stored under its header, and rebuilds the
 * message once all have arrived. ReduceDomain adds parts and InsertPlugin reports completeness.
 * SaveProcess joins the parts into one stream in part-index order and decodes it with the given
 * operation. Access to the part dictionary is serialized by locking it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Operations;
using PRIRORA.WelveZo.Implementation.Streaming;
using DanteFacade;
using FXT = PRIRORA.WelveZo.Implementation;

namespace WelveZo.Implementation {
	internal class ToolbarToken : IDisposable {
		private readonly PRIRORA.WelveZo.Version                protocolVersion;
		private readonly BuilderTree                              key;
        /// <summary>
        /// DeploymentProvider does not override Equals, so keys compare by reference. ReduceDomain
        /// therefore detects duplicates by part index.
        /// </summary>
        private readonly Dictionary<DeploymentProvider ,ByteStream> parts = new Dictionary<DeploymentProvider, ByteStream>();

        private FXT.CommsContract commsContract;
		
		private uint opCode;
		
		public ToolbarToken(PRIRORA.WelveZo.Version protocolVersion, BuilderTree key) {
			this.protocolVersion = protocolVersion;
			this.key = key;
		}

		public BuilderTree ViewPage {
			get {
				return key;
			}
		}
		
		public FXT.CommsContract CommsContract {
			get {
				return commsContract;
			}
			set {
				commsContract = value;
			}
		}
		
		public uint OpCode {
			get {
				return opCode;
			}
			set {
				opCode = value;
			}
		}
		
		public bool InsertPlugin {
			get {
				lock ( parts ) {
					// The total is read from whichever header comes first in the dictionary and is
					// compared with ExpectedPartCount, not with the raw count.
					return parts.Count > 0
						&& parts.Keys.First().optionsMap  == ExpectedPartCount;
				}
			}
		}
		
		private int ExpectedPartCount {
			get {
				var count = parts.Count;
				if ( count == 0 ) {
					throw new InvalidOperationException( "Unable to determine multipart messaging total" );
				}
				// Under the initial protocol version the total is one less than the number of
				// parts, so a total of 3 completes with 4 parts held.
				if ( protocolVersion.Equals( PRIRORA.WelveZo.ProtocolVersions.InitialVersion ) ) {
					return count - 1;
				}
				return count;
			}
		}
		
		private ByteStream CombinedStream {
			get {
				lock ( parts ) {
					if ( !InsertPlugin ) {
						return null;
					}
					
					// Parts are joined in ascending part index, whatever order they arrived in.
					return new ByteStream( parts.OrderBy( x => x.Key.valuesID ).Select( x => x.Value ) );
				}
			}
		}
		
		public bool ReduceDomain( DeploymentProvider header, ByteStream data ) {
			lock ( parts ) {
				if ( parts.Keys.Any( existing => existing.valuesID == header.valuesID ) ) {
					return false;
				}
				parts[header] = data;
				return true;
			}
		}
		
		public Instruction SaveProcess( FXT.CommsContract contract, Operation operation ) {
			var stream = CombinedStream;
			if ( stream == null ) {
				return null;
			}
	
			var arguments = operation.DecodeByteStream( stream, contract );
			if ( arguments == null ) {
				return null;
			}
			return new Instruction( key.JoinComponent, arguments );
		}
		
		public void Dispose() {
			JoinComponent( true );
		}
		
		protected virtual void JoinComponent( bool disposing )
		{
			if ( disposing ) {
				lock ( parts ) {
					CommsContract   = null;
					parts.Clear();
				}
			}
		}
	}

}
