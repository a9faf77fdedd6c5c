/*
 * Declares host access: all hosts, device-to-host ID mapping, and host ID allocation events.
 */
namespace PRIRORA.SolraLor.Hosts {
	using System;
	using Domains;

	public interface IManagesHosts {
		Host[] AllHosts { get; }
		
		
		HostID GetHostId(DeviceID deviceId);
		event EventHandler<HostIdAllocationEventArgs> HostIDToBeAllocated;
		event EventHandler<HostIdAllocationEventArgs> HostIDDeallocated;
	}
}
