using System.Linq;

namespace SolraLor
{
    using System.Collections.Generic;

    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Connections;
    using PRIRORA.UtilsLib;

    /// <summary>
    /// Finds routes to a destination host
    /// </summary>
    internal sealed class TemplateStreamMemoryResolver : DisposableObject
    {
        private NetTable registry;

        private DynamicPortsRegistry portsRegistry;

        private readonly HostID origin;

        private readonly HostID destination;

        private readonly Signals signals;

        private ushort maxHops;

        private readonly List<HostID> affectedHosts = new List<HostID>();

        /// <summary>Initializes a new instance of the <see cref="TemplateStreamMemoryResolver"/> class</summary>
        /// <param name="registry">
        /// The registry.
        /// </param>
        /// <param name="portsRegistry">
        /// The ports registry.
        /// </param>
        /// <param name="origin">The origin</param>
        /// <param name="destination">The destination</param>
        /// <param name="signals">The signals to be carried by the link</param>
        public TemplateStreamMemoryResolver(NetTable registry, DynamicPortsRegistry portsRegistry, HostID origin, HostID destination, Signals signals)
        {
            this.registry = registry;
            this.portsRegistry = portsRegistry;
            this.origin = origin;
            this.destination = destination;
            this.signals = signals;
        }

        /// <summary>Gets or sets the maximum number of hops allowed for a route</summary>
        public ushort MaxHops
        {
            get { return this.maxHops; }

            set { this.maxHops = value; }
        }

        /// <summary>Gets all the paths from the origin to the destination.</summary>
        public IEnumerable<ConnectionID[]> AllPaths
        {
            // Each enumeration starts a fresh search with its own stack, but all searches share
            // affectedHosts, so two enumerations must not run interleaved.
            get { return this.PathToAndStack(this.origin, new Stack<ConnectionID>()); }
        }

        /// <summary>Gets the links through the dynamic ports of a host</summary>
        /// <param name="host">The host.</param>
        /// <returns>a <see cref="ConnectionID"/> to each compatible port on another host</returns>
        private IEnumerable<ConnectionID> ToChildDomains(HostID host)
        {
            // Ports on the same host are skipped, and so are ports on hosts already on the route.
            return this.portsRegistry.GetDynamicPorts(host, this.signals)
                .SelectMany(t => this.portsRegistry.GetAllCompatiblePorts(t)
                    .Where(p => p.HostID != host)
                    .Where(this.ShouldCheck)
                    .Select(p => new ConnectionID(t, p, SignalFlows.Tx)));
        }

        /// <summary>Gets the connections leaving a host</summary>
        /// <param name="host">The host.</param>
        /// <returns>a <see cref="ConnectionID"/> for each usable connection</returns>
        private IEnumerable<ConnectionID> ParentDomains(HostID host)
        {
            return
                this.registry.Connections.Where(
                    c => c.FromTerminal.HostID == host
                         && !this.affectedHosts.Contains(c.ToTerminal.HostID)
                         && c.CarriesSignalTypes(this.signals)
                         && c.Redundancy.Equals(PRIRORA.NetworkTypes.IODevice.RedundancyRank.Primary))
                    .Select(c => c.NetID);
        }

        /// <summary>The dispose.</summary>
        /// <param name="canDisposeManagedResources">The can dispose managed resources.</param>
        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                {
                    // dispose managed resources
                    this.portsRegistry = null;
                    this.registry = null;
                }
            }
            finally
            {
                // dispose unmanaged resources
                base.Dispose(canDisposeManagedResources);
            }
        }

        /// <summary>
        /// The should check.
        /// </summary>
        /// <param name="registry">
        /// The terminal.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        private bool ShouldCheck(Terminal registry)
        {
            return !this.affectedHosts.Contains(registry.HostID);
        }

        /// <summary>
        /// The to all paths.
        /// </summary>
        /// <param name="host">
        /// The host to start from.
        /// </param>
        /// <param name="path">
        /// The path.
        /// </param>
        /// <returns>
        /// The routes found, each as an array of connections.
        /// </returns>
        private IEnumerable<ConnectionID[]> PathToAndStack(HostID host, Stack<ConnectionID> path)
        {
            // Marks this host as on the current route so neither ParentDomains nor ToChildDomains
            // yields a connection back into it; this is what keeps a route from visiting the same
            // host twice and stops the recursion from cycling.
            this.affectedHosts.Add(host);
            try
            {

            // Both sources are lazy queries over affectedHosts, so they are evaluated against the
            // marks as they stand while this loop runs.
            foreach (var child in Enumerables.Flatten(new[] { this.ParentDomains(host), this.ToChildDomains(host) }))
            {
                path.Push(child); // go down the tree...
                var currentNode = child.To.HostID;

                if (currentNode == this.destination)
                {
                    // search is complete
                    yield return path.Reverse().ToArray();
                }
                else if (path.Count < this.MaxHops)
                {
                    foreach (var route in this.PathToAndStack(
                        currentNode,
                        path))
                    {
                        yield return route;
                    }
                }

                // Popping after every child, whether or not it led anywhere, keeps the shared
                // stack equal to the route down to this host.
                path.Pop();
            }

            }
            finally
            {
            // Unmarking on the way back lets other branches pass through this host again. Because
            // this runs in a finally block, it also runs when a caller stops enumerating early.
            this.affectedHosts.Remove(host);
            }
        }
    }
}
