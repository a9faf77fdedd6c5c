/*
 * Holds the NetTable created with the provider, together with a lock object for registration.
 * NetManager takes its table from here through CoreComponentsImporter.
 */
using System;
using System.ComponentModel.Composition;

namespace PRIRORA.SolraLor
{
	public sealed class NetTableProvider
	{
		#region Fields

		private readonly NetTable m_netTable = new NetTable();
		private readonly Object m_registrationLock = new Object();
			
		#endregion
    
    	#region Accessors
    
		internal NetTable NetTable
		{
			get { return m_netTable; }
		}
    
		internal object RegistrationLock
		{
			get { return m_registrationLock; }
		}
    
		#endregion	
	}
}
