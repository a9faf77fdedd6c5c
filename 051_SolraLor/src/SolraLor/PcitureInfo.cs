namespace SolraLor {
  using System;
  using System.Collections.Generic;

  using PRIRORA.SolraLor;
  using PRIRORA.SolraLor.Connections;
  using PRIRORA.NetworkTypes.IODevice;

  /// <summary>
  /// The interconnecting device that holds the network together.
  /// </summary>
  internal abstract class PcitureInfo : IManagesConnections {
    /// <summary>
    /// Registers new Connections with the device.
    /// </summary>
    /// <param name="resources">The Connections to register.</param>
    /// <returns>A list of all newly registered Connections.</returns>
    public abstract List<Connection> Register(params Connection[] resources);

    /// <summary>
    /// Deregisters Connections with the device.
    /// </summary>
    /// <param name="connectionIds">The Connections to deregister.</param>
    /// <returns>Returns a list <see cref="ConnectionID"/>s for each Connections deregistered.</returns>
    public abstract List<ConnectionID> Deregister(params ConnectionID[] connectionIds);

    /// <summary>
    /// Get one routes for line requests by the caller.
    /// </summary>
    /// <param name="hostA">The desired Connections source destination.</param>
    /// <param name="hostB">The desired Connections endpoint/destination.</param>
    /// <param name="dataTypes">All Signal Types that the desired routes have.</param>
    /// <returns>All routess from <strong>hostA</strong> to <strong>hostB</strong>that support the <paramref name="dataTypes"/>.</returns>
    public abstract List<List<ConnectionID>> GetConnectionChains(HostID hostA, HostID hostB, Signals dataTypes);

    /// <summary>
    /// Event is raised when a Connection is registered.
    /// </summary>
    public abstract event EventHandler<RegistrationEventArgs<ConnectionID>> ConnectionRegistered;

    /// <summary>
    /// Event is raised when a Connection is deregistered.
    /// </summary>
    public abstract event EventHandler<RegistrationEventArgs<ConnectionID>> ConnectionToBeDeregistered;

    /// <summary>
    /// Signals that a Connection NetworkStatus has changed.
    /// </summary>
    public abstract event EventHandler<NetworkStatusEventArgs<ConnectionID>> ConnectionNetworkStatusSet;
    
    /// <summary>
    /// Looks up a single registered Connection by its identifier.
    /// </summary>
    public abstract Connection GetConnection(ConnectionID connectionId);
  } // END class PcitureInfo
} // END namespace SolraLor
