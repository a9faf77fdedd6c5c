/*
 * NetTable stores the network model: a domain database of hosts and their nested domains, plus a
 * connection database. It is serialized by data contract, with Domains written first and
 * Connections second. One recursive ReaderWriterLockSlim guards all table reads and writes, and it
 * is shared with the DomainRedirector and AffinityRegistry built over the same domain database.
 * Every added domain or connection is subscribed to OnEntityDataChanged, so any change sets
 * DataChanged until the owner calls ResetDataChanged. Lookups translate between domain names,
 * addresses, host IDs and device IDs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Hosts;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using SolraLor;

namespace PRIRORA.SolraLor
{
	/// <summary>
	/// The domain database is serialized through the private Domains property rather than its
	/// field, so its setter can rebuild the objects that wrap it.
	/// </summary>
	[DataContract]
	public class NetTable : IHasMutableData
	{
		private DomainDatabase      m_domainDatabase  = new DomainDatabase();
		[DataMember( Order = 2, Name = "Connections" )]
		private ConnectionDatabase  m_connectionDatabase = new ConnectionDatabase();
		
		private DomainRedirector m_domainRedirector;
		private AffinityRegistry m_affinityRegistry;

		private DeviceID m_localDeviceId;
		private bool m_dataChanged;

        /// <summary>
        /// Recursion is needed because public members call each other under the lock. For example,
        /// Resolve(DomainName) holds the read lock and calls LocalName, which calls Lookup, which
        /// takes the read lock again. GetDeviceId calls GetDomain the same way.
        /// </summary>
        private ReaderWriterLockSlim LOCK = CreateLock();

		public NetTable()
		{
			// The redirector and the registry get the table's own lock, so their operations
			// serialize with the table's reads and writes.
			m_domainRedirector = new DomainRedirector( m_domainDatabase, LOCK );
			m_affinityRegistry = new AffinityRegistry( m_domainDatabase, LOCK );
		}

        private static ReaderWriterLockSlim CreateLock()
        {
            return new ReaderWriterLockSlim( LockRecursionPolicy.SupportsRecursion );
        }

        internal static readonly Severity.SeverityTraceSource   s_traceSource = new Severity.SeverityTraceSource( "SolraLor.Table" );

		/// <summary>
		/// Field initializers and constructors do not run on data-contract deserialization, so the
		/// lock and the connection database are recreated here; a file without connections loads
		/// with none.
		/// </summary>
		[OnDeserializing]
        private void OnDeserializing( StreamingContext context )
		{
            LOCK = CreateLock();
			m_connectionDatabase = new ConnectionDatabase();
		}


		[OnDeserialized]
        private void OnDeserialized( StreamingContext context )
		{
			// Because constructors do not run on deserialization, the redirector and registry
			// exist here only if the Domains setter ran with a non-null database. A stream without
			// Domains trips these asserts.
			PriroraAssert.Assert( m_domainDatabase    != null, "m_domainDatabase != null" );
			PriroraAssert.Assert( m_connectionDatabase != null, "m_connectionDatabase != null" );
			PriroraAssert.Assert( m_domainRedirector   != null, "m_domainRedirector != null" );
			PriroraAssert.Assert( m_affinityRegistry   != null, "m_affinityRegistry != null" );

			// Event subscriptions are not serialized, so the change handler is attached again to
			// every loaded domain and connection.
			foreach ( var p in m_domainDatabase.GetNestedDomains() )
				p.SerializedDataChanged += this.OnEntityDataChanged;
			foreach ( var c in m_connectionDatabase )
				c.SerializedDataChanged += this.OnEntityDataChanged;
		}


		[DataMember]
		public DeviceID LocalDeviceId
		{
			get { return m_localDeviceId; }
			internal set
			{
				m_localDeviceId = value;
			}
		}


		public HostID LocalId
		{
			// Yields HostID.Default when no host carries the local device ID.
			get { return this.GetHostId( this.LocalDeviceId ); }
		}


		public string LocalName
		{
			get
			{
				// Lookup asserts that the address is qualified beyond DomainField.None.
				return this.Lookup( new Address( this.LocalId ) ).ToString();
			} 
		}
		
		
		
		
		[DataMember( Order = 1, Name = "Domains" )]
		private DomainDatabase Domains
		{
			get { return m_domainDatabase; }
			// During deserialization, OnDeserializing has already replaced LOCK, so the rebuilt
			// redirector and registry share the new lock with the table. A null value leaves the
			// old wrappers in place.
			set
			{
				m_domainDatabase = value;
				if ( m_domainDatabase != null )
				{
					m_domainRedirector = new DomainRedirector( m_domainDatabase, LOCK );
					m_affinityRegistry = new AffinityRegistry( m_domainDatabase, LOCK );
				}
					
			}
		}


		public Domain[] AllDomains
		{
			get
			{
				using ( LOCK.Read() )
				{
					return m_domainDatabase.GetNestedDomains().ToArray();
				}
			}
		}


		public Host[] Hosts
		{
			get
			{
				using ( LOCK.Read() )
				{
					return m_domainDatabase.Hosts;
				}
			}
		}


		
		
		public IRedirectsDomains DomainRedirector
		{
			get { return m_domainRedirector; }
		}


		public IRegistersAffinities AffinityRegistry
		{
			get { return m_affinityRegistry; }
		}
		
		
		
		
		/// <summary>
		/// A host part equal to Host.LocalHostName is first superimposed onto the local host's real
		/// name, so the database resolves the actual local host.
		/// </summary>
		public Address Resolve( DomainName domainName, NetworkTypes.RoutingAssignerArgs.IoStyle ioStyle = NetworkTypes.RoutingAssignerArgs.IoStyle.None )
		{			
			using ( LOCK.Read() )
			{
                if ( domainName.Host == Host.LocalHostName )
                    domainName = new DomainName( this.LocalName ).SuperimposeOn( domainName );

				return m_domainDatabase.Resolve( domainName, ioStyle );
			}
		}
		
		/// <summary>
		/// A string that parses as UInt16 is a child offset: "3" with context A gives A nested at
		/// 3, returned only if a domain exists there. Negative values and values above 65535 fail
		/// the parse and are treated as names. With a fully masked context, a name is matched
		/// against host names, or the local host alias. Otherwise it is matched against the direct
		/// subdomains of the context domain. Names use Equals, so matching is case-sensitive. No
		/// match gives Address.FullyMasked.
		/// </summary>
		public Address Resolve( String arbitraryString, Address contextAddress )
		{
			using ( LOCK.Read() )
			{
				UInt16 offset;
				if ( UInt16.TryParse( arbitraryString, out offset ) )
				{
					Address address = contextAddress.CreateNested( offset );
					return m_domainDatabase.Get( address ) != null ? address : Address.FullyMasked;
				}
				
				
				Domain matchingDomain = null;

                if ( contextAddress.IsFullyMasked )
                {
                    if ( arbitraryString == Host.LocalHostName ) 
                        matchingDomain = m_domainDatabase.Get( new Address( this.LocalId ) );
                    else
                        matchingDomain = m_domainDatabase.Hosts.FirstOrDefault( p => p.Name.Equals( arbitraryString ) );
				}
				else
				{
					Domain contextDomain = m_domainDatabase.Get( contextAddress );
					if ( contextDomain != null )
					{
						var contextDomainContainer = contextDomain as IContainsDomains;
						if ( contextDomainContainer != null )
                            matchingDomain = contextDomainContainer.SubDomains.FirstOrDefault( p => p.Name.Equals( arbitraryString ) );
					}
				}
				
				return matchingDomain != null ? matchingDomain.Address : Address.FullyMasked;
			}
		}


		public DomainName Lookup( Address address )
		{
			PriroraAssert.Assert( address.QualifiedTo > DomainField.None, "address.QualifiedTo > DomainField.None" );

			using ( LOCK.Read() )
			{
				// A fresh list is passed on every call as working storage for the database lookup.
				return m_domainDatabase.Lookup( address, new List<String>() );
			}
		}


		public HostID GetHostId( DeviceID deviceId )
		{
			Host host;
			using ( LOCK.Read() )
			{
                // Only the host search runs under the lock. The host's address is read after the
                // lock is released.
                host = m_domainDatabase.Hosts.FirstOrDefault( p => p.DeviceID.Equals( deviceId ) );
			}

			if ( host == null ) return HostID.Default;

			return host.Address.HostID;
		}


		public DeviceID GetDeviceId( HostID hostId )
		{
			using ( LOCK.Read() )
			{
				// A registered domain that is not a Host gives DeviceID.Default. A
				// KeyNotFoundException from the lookup is rethrown as ArgumentException naming the
				// host.
				try
				{
					var host = this.GetDomain( new Address( hostId ) ) as Host;
					return host == null ? DeviceID.Default : host.DeviceID;
				}
				catch ( KeyNotFoundException e )
				{
					throw new ArgumentException( String.Format( "Host '{0}' is not registered", hostId ), e );
				}
			}
		}


		public bool DomainExists( Address address )
		{
			using ( LOCK.Read() )
			{
				return m_domainDatabase.Get( address ) != null;
			}
		}


		public Domain GetDomain( Address address )
		{
			using ( LOCK.Read() )
			{
				return m_domainDatabase[address];
			}	
		}


		/// <summary>
		/// The result is null when the address is not a domain container. The IO-style and signal
		/// filters apply only when they differ from None. ToArray runs inside the lock, so the lazy
		/// getter and the filters are evaluated while it is held.
		/// </summary>
		internal Domain[] GetDomains( Address signalId, Func<IContainsDomains, IEnumerable<Domain>> getter, NetworkTypes.RoutingAssignerArgs.IoStyle ioStyle, Signals watchedSignals )
		{
			using ( LOCK.Read() )
			{
				var container = m_domainDatabase[signalId] as IContainsDomains;

				if ( container == null )
					return null;

				var domains = getter( container );

				if ( ioStyle != NetworkTypes.RoutingAssignerArgs.IoStyle.None )
					domains = domains.FilterByIOStyle( ioStyle );

				if ( watchedSignals != Signals.None )
					domains = domains.FilterByCarriedSignal( watchedSignals );

				return domains.ToArray();
			}
		}


		public Boolean Add( Domain domain )
		{
			PriroraAssert.Assert( domain != null, "domain != null" );

			using ( LOCK.Write() )
			{
				// A false return from the database leaves the table unchanged, with no
				// subscription and no change flag.
				if ( !m_domainDatabase.Add( domain ) )
					return false;

                PriroraAssert.Assert( m_domainDatabase[domain.Address] != null, "m_domainDatabase[domain.Address] != null" );

                // Subscribes the added domain and everything GetAllDomains returns for it, so
                // changes anywhere in the added subtree mark the table changed.
                foreach ( var p in domain.GetAllDomains() )
                    p.SerializedDataChanged += this.OnEntityDataChanged;

				this.DataChanged = true;
			}

			return true;
		}


		public Boolean Remove( Address address )
		{
			using ( LOCK.Write() )
			{
				Domain domain = m_domainDatabase.Get( address );
				if ( domain == null )
				{
					s_traceSource.TraceEvent( TraceEventType.Warning, 0, "Remove operation was requested for unknown address {0}", address );
					return false;
				}

				// Redirection and affinities for the address are cleared before the record is
				// removed. The Unlocked and Core variants are used because the write lock is
				// already held.
				m_domainRedirector.StopRedirectionUnlocked( address );
				m_affinityRegistry.DeregisterCore( address );

				if ( !m_domainDatabase.Remove( address ) )
					PriroraAssert.Assert( false, "Presence of record was checked but removal still failed" );

				domain.SerializedDataChanged -= this.OnEntityDataChanged;

				this.DataChanged = true;
			}

			return true;
		}


        public bool SetHostAliases(HostID hostId, Alias[] aliases)
        {
			using ( LOCK.Write() )
			{
				// DataChanged is set only when the database reports that the aliases were applied.
				if ( !m_domainDatabase.SetHostAliases( hostId, aliases ) )
					return false;

				this.DataChanged = true;
			}

			return true;
		}


		public IEnumerable<Connection> Connections
		{
			get
			{
				using ( LOCK.Read() )
				{
					// Returns a copy, so callers can enumerate after the read lock is released.
					return m_connectionDatabase.ToArray();
				}
			}
		}


		public Connection GetConnection( ConnectionID connectionId )
		{
			using ( LOCK.Read() )
			{
				return m_connectionDatabase[connectionId];
			}
		}


       		
		internal Boolean AddConnection( Connection connection )
		{
			PriroraAssert.Assert( connection != null, "connection != null" );

			bool ret;
			using ( LOCK.Write() )
			{
                ret = m_connectionDatabase.Add( connection );
				if ( !ret )
					return false;

				PriroraAssert.Assert( m_connectionDatabase[connection.NetID] != null, "m_connectionDatabase[connection.NetID] != null" );

                connection.SerializedDataChanged += this.OnEntityDataChanged;
				this.DataChanged = true;
			}

			return true;
		}

        internal bool RemoveConnection( ConnectionID id )
		{
			using ( LOCK.Write() )
			{
			    // An unknown ID comes back null and the method returns false without changing
			    // anything.
			    var connection = m_connectionDatabase[id];
				if ( connection == null )
					return false;

				if ( !m_connectionDatabase.Remove( id ) )
					return false;

                connection.SerializedDataChanged -= this.OnEntityDataChanged;
				this.DataChanged = true;
			}

			return true;
		}

        /// <summary>
        /// Domains and connections are each copied under a separate read-lock acquisition, so the
        /// combined sequence is not one atomic snapshot.
        /// </summary>
        internal IEnumerable<NetEntity> AllEntities
		{
            get { return Enumerables.Flatten<NetEntity>( this.AllDomains, this.Connections ); }
		}
		
		private void OnEntityDataChanged( Object sender, EventArgs e )
		{
			this.DataChanged = true;
		}


		/// <summary>
		/// Set by every successful add, remove or alias change and by any entity data change. Only
		/// ResetDataChanged clears it.
		/// </summary>
		public Boolean DataChanged
		{
			get { return m_dataChanged; }
			private set { m_dataChanged = value; }
		}


		public void ResetDataChanged()
		{
			this.DataChanged = false;
		}
    }
}
