/*
 * Event arguments pairing an ID of a value type, kept by the IdEventArgs base, with a
 * NetworkStatus. The status is fixed at construction, and ToString prints both.
 */
using System;

namespace PRIRORA.SolraLor
{
	public class NetworkStatusEventArgs<TId> : IdEventArgs<TId>
		where TId : struct
	{
		private NetworkStatus m_status;
		
		public NetworkStatusEventArgs( TId id, NetworkStatus status )
			: base( id )
		{
			this.Status = status;
		}

		public NetworkStatus Status
		{
			get { return m_status; }
			private set { m_status = value; }
		}



		public override string ToString()
		{
			return String.Format( "Network status of {0}: {1}", this.Id, this.Status );
		}
	}
}
