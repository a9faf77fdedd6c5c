namespace SolraLor
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Connections;
    using PRIRORA.NetworkTypes.IODevice;

    /// <summary>
    /// Depth-first search over one manager's connections. The visited list is per instance, so two
    /// enumerations running interleaved on the same instance would share and disturb it.
    /// </summary>
    internal class VectorList
    {
        /// <summary>
        /// See the <see cref="NetManager"/> that the component manages routing on.
        /// </summary>
        private readonly NetManager childHandler;

        /// <summary>
        /// The <see cref="HostID"/> of the host to find one of its associated paths.
        /// </summary>
        private readonly ushort sessionPosition;

        /// <summary>
        /// The <see cref="HostID"/> of the host to find chains until.
        /// </summary>
        private readonly ushort idInstance;

        /// <summary>
        /// Signals(s) to route.
        /// </summary>
        private readonly Signals userDataAvailable;

        /// <summary>
        /// Hosts already visited on the chain being searched.
        /// </summary>
        private readonly List<ushort> containerInstance = new List<ushort>();

        /// <summary>
        /// Initializes a new instance of the <see cref="VectorList"/> class.
        /// </summary>
        /// <param name="childHandler">
        /// See the <see cref="NetManager"/> that the component manages routing on.
        /// </param>
        /// <param name="sessionPosition">
        /// The <see cref="HostID"/> of the host to find one of its associated paths.
        /// </param>
        /// <param name="idInstance">
        /// The <see cref="HostID"/> of the host to find chains until.
        /// </param>
        /// <param name="userDataAvailable">
        /// Signals(s) to route.
        /// </param>
        public VectorList(
            NetManager childHandler, 
            ushort sessionPosition,
            ushort idInstance,
            Signals userDataAvailable)
        {
            this.childHandler = childHandler;
            this.sessionPosition = sessionPosition;
            this.idInstance = idInstance;
            this.userDataAvailable = userDataAvailable;
        }

        /// <summary>
        /// Yields all active paths (ways to connection chains) from the managed
        /// <see cref="NetManager"/> lazily on a per chain basis as soon
        /// as the chain is found.
        /// </summary>
        public IEnumerable<List<ConnectionID>> AttachContext
        {
            get
            {
                // Each enumeration starts a new search with an empty chain. Nothing is computed
                // until the result is iterated.
                return this.CloseConfig(this.sessionPosition, new List<ConnectionID>());
            }
        }
        
        /// <summary>
        /// Yields all active paths (ways to connection chains) from the managed
        /// <see cref="NetManager"/> lazily on a per chain basis as soon
        /// as the chain is found.
        /// </summary>
        /// <param name="childHandler">
        /// The <see cref="HostID"/> of the host to continue the chains from.
        /// </param>
        /// <param name="sessionPosition">
        /// The <see cref="List{ConnectionID}"/> of the chain found so far.
        /// </param>
        /// <returns>
        /// An <see cref="IEnumerable{T}"/> of the chains found.
        /// </returns>
        private IEnumerable<List<ConnectionID>> CloseConfig(ushort childHandler, ICollection<ConnectionID> sessionPosition)
        {
            // Only high-redundancy connections carrying every wanted signal are followed. The
            // sending side is TerminalA when the connection's flows include Tx, otherwise
            // TerminalB, so each connection is walked in its signal direction only. Hosts already
            // on the current chain are excluded, which keeps the search from looping.
            var firstVersion =
                from connection in this.childHandler.Connections
                let transmits = connection.NetID.SignalFlows.HasFlag(SignalFlows.Tx)
                let connectionData = new
                    {
                        connection.NetID,
                        FromHost = transmits ? connection.TerminalA.HostID.Value : connection.TerminalB.HostID.Value,
                        ToHost = transmits ? connection.TerminalB.HostID.Value : connection.TerminalA.HostID.Value
                    }
                where connectionData.FromHost == childHandler
                  && !this.containerInstance.Contains(connectionData.ToHost)
                  && connection.Redundancy.Equals(RedundancyRank.High)
                  && connection.CarriesSignalTypes(this.userDataAvailable)
                select connectionData;

            // The host is marked visited before enumerating, and because the query is lazy, the
            // visited check runs as each candidate is reached. That stops deeper recursion from
            // returning to this host.
            this.containerInstance.Add(childHandler);
            try
            {

            foreach (var firstOptions in firstVersion)
            {
                // We need a new list for each chain to find.
                var activeCancel = new List<ConnectionID>(sessionPosition);
                activeCancel.Add(firstOptions.NetID);

                // The search stops at the target host, so a yielded chain never passes through the
                // target and then continues.
                if (firstOptions.ToHost == this.idInstance)
                {
                    yield return activeCancel;
                }
                else
                {
                    foreach (var attentionManager in this.CloseConfig(firstOptions.ToHost, activeCancel))
                    {
                        yield return attentionManager;
                    }
                }
            }

            }
            finally
            {
            // Unmarking on the way back lets other chains pass through this host again, also when
            // a caller stops enumerating early.
            this.containerInstance.Remove(childHandler);
            }
        }
    }
}
