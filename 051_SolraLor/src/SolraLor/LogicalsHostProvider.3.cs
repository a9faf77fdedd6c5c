/*
 * Registers a single online host named Logicals when constructed and later finds it again by
 * resolving that name.
 */
using System;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;

namespace SolraLor
{
	/// <summary>
	/// Implements the IProvidesLogicalsHost interface.
	/// </summary>
	internal sealed class LogicalsHostProvider : DomainRegistrarBase, IProvidesLogicalsHost
	{
		private const string LogicalsName = "Logicals";

		internal LogicalsHostProvider()
		{
			// Registration runs in the constructor, so a failure surfaces as an exception from
			// construction.
			RegisterLogicalsHost();
		}

		/// <summary>
		/// Resolved by name on every access rather than stored.
		/// </summary>
		public Address LogicalsHostAddress => Domains.Resolve(new DomainName(LogicalsName), RoutingAssignerArgs.IoStyle.General);

		public Host LogicalsHost
		{
			get
			{
				Address ioAddress = LogicalsHostAddress;
				// Throws unless the resolved address is a host ID whose domain is a Host.
				if (ioAddress.IsHostID && Domains.GetDomain(ioAddress) is Host result) return result;
				throw new InvalidOperationException("Logicals Host is not properly registered");
			}
		}

		private void RegisterLogicalsHost()
		{
			var secondaryId = new DeviceID(LogicalsName);
			var sortOrder = new Classification(LogicalsName, false);
			var logicalsHost = new Host(LogicalsName, secondaryId, sortOrder) {NetStatus = NetworkStatus.Online};
			if (!Domains.RegisterDomain(logicalsHost)) throw new InvalidOperationException("Logicals host domain could not be registered");
		}
	}
}
