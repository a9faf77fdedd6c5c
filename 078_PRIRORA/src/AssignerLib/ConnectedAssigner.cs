/*
 * Extends Assigner with network connections. The constructor creates one AssignerClient per
 * requested server location and can also host the Assigner's own service through
 * AssignerServiceManager. Clients are kept in a dictionary keyed by location, where a failed
 * creation is stored as null. WaitForAssignerClientsToConnect polls each client's RegisterConfig
 * until all succeed, the timeout passes or shutdown begins, and WaitForClientsFunctionsToConnect
 * waits on one client's proxy functions. OpenService starts the hosted service.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Sockets;
using System.Threading;
using PRIRORA.NetworkServiceManagerLib;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System.Linq;

namespace PRIRORA.AssignerLib
{
  public class ConnectedAssigner : Assigner
  {
    /// <summary>
    /// One entry per remote server this assigner should connect to as a client.
    /// </summary>
    public class ClientCreationInfo
    {
      public ServerLocation ServerLocation { get; set; }
      public NetworkComponentType ServerNetworkComponentType { get; set; }
      public bool DisableInputTimeout { get; set; }
    }

    public ConnectedAssigner(
      ServerLocation serverLocation,
      ComponentType componentType,
      HostNetworkInfo netInfo,
      AssignerLatencyMode latencyMode = AssignerLatencyMode.Normal,
      bool startServer = false,
      bool serverHasTcpEndpoint = false,
      bool createSyncContextForServer = true,
      IEnumerable<ClientCreationInfo> clientInfo = null
    ) : base(serverLocation, latencyMode)
    {
      this.componentType = componentType;
      if (clientInfo != null)
      {
        // Ordering by "location is not Assigner" sorts false first, so a client for
        // ServerLocation.Assigner is created before all others.
        foreach (var client in clientInfo.OrderBy(x => x.ServerLocation != ServerLocation.Assigner))
        {
          // For a repeated location the first entry wins, and later ones are only logged.
          if (!clients.ContainsKey(client.ServerLocation))
          {
            // CreateClient returns null on failure, and that null is still stored. The location
            // therefore counts in HasClients and is reported as unconnected by
            // WaitForAssignerClientsToConnect.
            clients[client.ServerLocation] = CreateClient(client, netInfo);
          }
          else
          {
            trace.TraceEvent(TraceEventType.Error, 0, "Cannot create a duplicate client for {0}",
              client.ServerLocation);
          }
        }
      }

      try
      {
        if (startServer)
        {
          // Exceptions here are logged and swallowed; when startServer is false, serviceManager
          // stays null.
          serviceManager = new AssignerServiceManager(this, componentType, serverHasTcpEndpoint, createSyncContextForServer);
        }
      }
      catch (Exception error)
      {
        trace.TraceEvent(TraceEventType.Error, 0, "Failed to start assigner service {0}", error);
      }
    }

    #region Parts

    private static readonly SeverityTraceSource trace =
      new SeverityTraceSource("ConnectedAssigner", SourceLevels.Information);

    private readonly AssignerServiceManager serviceManager;

    private readonly ComponentType componentType;

    private readonly Dictionary<ServerLocation, AssignerClient> clients = new Dictionary<ServerLocation, AssignerClient>();

    private AssignerClient CreateClient(
      ClientCreationInfo info,
      HostNetworkInfo netInfo)
    {
      try
      {
        var assignerClient = new AssignerClient(
          info.ServerLocation,
          this,
          componentType,
          netInfo,
          info.ServerNetworkComponentType,
          info.DisableInputTimeout);
        // If creating or installing the client throws, null is returned instead of a client.
        InstallClientForRemoteService(assignerClient);
        return assignerClient;
      }
      catch (Exception e)
      {
        trace.TraceEvent(TraceEventType.Error, 0, "Failed to create AssignerClient for {0} {1}",
          info.ServerLocation, e);
                return null;
            }
        }
        
        public AssignerClient ClientForServerLocation(ServerLocation location)
        {
          // Returns null both for an unknown location and for a location whose client failed to be
          // created.
          return !clients.ContainsKey(location) ? null : clients[location];
        }

        public bool HasClients => clients.Count > 0;

        #endregion

        public List<ServerLocation> WaitForAssignerClientsToConnect(int timeout = -1, List<ServerLocation> ignoreList = null)
        {
            var start = Environment.TickCount;

            // Null clients are left out here and added back into the result at the end.
            var clientList = new List<AssignerClient>(clients.Values.Where(x => x != null));

            if (ignoreList != null)
            {
                clientList.RemoveAll(x => ignoreList.Contains(x.ServerLocationFromClient));
            }
            while (clientList.Count > 0)
            {
                var anySuccess = false;
                foreach (var client in clientList)
                {
                    if (client.RegisterConfig())
                    {
                        // Removing from the list inside foreach works only because the loop breaks
                        // right after. At most one client registers per pass, and the next pass
                        // starts at once without sleeping.
                        clientList.Remove(client);
                        anySuccess = true;
                        trace.TraceEvent(TraceEventType.Information, 0,
                          "Waited {0} for {1} client {2} to connect and subscribe",
                          Environment.TickCount - start, client.ServerLocationFromClient, client.Name);

                        break;
                    }
                }

                // With the default timeout of -1, the loop ends only when all clients register or
                // shutdown begins.
                if (timeout != -1 && Environment.TickCount > start + timeout)
                {
                    trace.TraceEvent(TraceEventType.Information, 0,
                      string.Format("Timed out waiting for clients [{0}] to connect and subscribe", clientList.AsString(false, false, " ")));
                    break;
                }

                if (LifetimeManagement.ApplicationHasBegunShuttingDown)
                {
                  break;
                }

                // Sleeps 100 ms only after a pass in which no client registered.
                if (!anySuccess)
                {
                    Thread.Sleep(100);
                }
            }

            // Example: client A registers, B never does and C failed to be created; with a 500 ms
            // timeout the result is [B, C]. Locations in ignoreList are excluded from both parts.
            return (from client in clientList select client.ServerLocationFromClient)
              .Concat(from pair in clients
                      where pair.Value == null && (ignoreList == null || !ignoreList.Contains(pair.Key))
                      select pair.Key).ToList();
        }

        public bool WaitForClientsFunctionsToConnect(ServerLocation location, int timeout)
        {
            var result = false;

            var start = Environment.TickCount;

            // Without a client for the location, nothing is awaited and false is returned.
            var client = ClientForServerLocation(location);
            if (client != null)
            {
                result = client.WaitForProxyFunctionsToConnect(timeout);

                trace.TraceEvent(TraceEventType.Information, 0,
                  "Waited {0} for {1} client {2} to connect functions success {3}",
                  Environment.TickCount - start, client.ServerLocationFromClient, client.Name, result);
            }
            else
            {
                trace.TraceEvent(TraceEventType.Error, 0,
                  "WaitForClientsFunctionsToConnect: No client for location {0}.",
                  location);

            }

            return result;
        }

        public void OpenService()
        {
            // Requires the server to have been started in the constructor; otherwise
            // serviceManager is null.
            serviceManager.Open();
        }
    }
}
