using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkAuthentication;
using PRIRORA.NetworkClientManagerLib;
using PRIRORA.NetworkConnectionManagerLib;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkServiceManagerLib;
using PRIRORA.NetworkUtils;
using PRIRORA.UtilsLib;
using Xunit;

/// <summary>
/// The networking parts on this machine: no host network provider is set in tests, so every
/// net.tcp address the service manager builds is on 127.0.0.1.
/// </summary>
[Collection("Console")]
public class NetworkManagerTests
{
    [ServiceContract]
    public interface IGreeter : IKeepAlive
    {
        [OperationContract]
        string Greet(string name);
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class Greeter : KeepAliveService, IGreeter
    {
        public string Greet(string name)
        {
            return "Hello " + name;
        }
    }

    private static string Type(string input)
    {
        return CmdInterpTests.Type(input);
    }

    [Fact]
    public void HostedServiceAnswersThroughTheManagedClientAndBothAreListed()
    {
        PRIRORA.NetworkServiceManagerLib.NetworkServiceManager.Instance.SetComponentTypePart("Tests");
        using (var service = new SingletonManagedService<IGreeter>(new Greeter(), new[] { DefaultBindings.MakeDefaultTcpBinding() }, null))
        {
            service.OpenService();
            var address = new Uri(service.BaseAddresses.Single());
            Assert.Equal("127.0.0.1", address.Host);

            using (var client = new SimplexManagedClient<IGreeter>(address, true, DefaultBindings.MakeDefaultTcpBinding()))
            {
                Assert.True(client.ConnectedOk);
                Assert.Equal("Hello world", client.Client.Greet("world"));

                string output = Type("Network Services Show\nNetwork Clients Show\n");
                Assert.Contains(typeof(IGreeter).ToString() + " [User Opened]", output);
                Assert.Contains("Address \"" + address + "\"", output);
            }
        }
    }

    [Fact]
    public void AuthenticationKeyNeedsTheRightPasswordAndAnAcceptedSubscriber()
    {
        // An address the network database does not hold, so it is in no network group of ours.
        const string ipAddress = "127.0.0.2";
        var database = AuthenticationDatabase.Instance;
        Assert.True(database.IsPasswordNeeded(ipAddress, NetworkComponentType.LiveFrontPanel));

        string output = Type("Network AUthDatabase ACcept 127.0.0.2LiveFrontPanel\n");
        Assert.Contains("Accepted subscriber with key \"127.0.0.2LiveFrontPanel\"", output);

        Assert.False(database.CheckPasswordValidity(ipAddress, NetworkComponentType.LiveFrontPanel, database.Password + "x"));
        Assert.Null(database.GetKeyForIpAddressWithPassword(ipAddress, NetworkComponentType.LiveFrontPanel, database.Password + "x"));

        int? key = database.GetKeyForIpAddressWithPassword(ipAddress, NetworkComponentType.LiveFrontPanel, database.Password);
        Assert.NotNull(key);
        Assert.True(database.CheckKeyValidity(ipAddress, NetworkComponentType.LiveFrontPanel, key.Value));
    }

    [Fact]
    public void AnEmptyPasswordIsStillEmptyAfterARestart()
    {
        if (!SystemFilePaths.ProductFileStructureKnown)
        {
            SystemFilePaths.SetProductFileStructure("NetworkIOUpdater");
        }
        var database = AuthenticationDatabase.Instance;
        string password = database.Password;
        try
        {
            Type("Network AUthDatabase Password \"\"\n");
            // A new database loads the saved password as the next start of the program does.
            Assert.Equal(string.Empty, new AuthenticationDatabase().Password);
        }
        finally
        {
            database.Password = password;
        }
    }

    [Fact]
    public void AuthClientPasswordCommandKeepsTheDiagPassword()
    {
        NetworkAuthenticationClient.Instance.AddTerminalCommands();
        string output = Type("Network AuthClient Password secret\nNetwork AuthClient ClearPassword\n");
        Assert.Contains("Diag password set to \"secret\"", output);
        Assert.Contains("Diag password cleared.", output);
    }

    [Fact]
    public void ConnectionsMachinesCommandReportsNoPermanentMachines()
    {
        Assert.NotNull(PRIRORA.NetworkConnectionManagerLib.NetworkConnectionManager.Instance);
        string output = Type("Network CONnections Machines\n");
        Assert.Contains("No permanent machines configured.", output);
    }

    /// <summary>
    /// WS-Discovery's UDP transport lives in System.ServiceModel.Channels, which Mono lacks, so the
    /// component is registered through the database's local discovery pass instead: its information
    /// service hosted as MakeDiscoverable hosts it (without the UDP discovery endpoint) and handed to
    /// the pass by a DeliverLocalEndpoints subscriber, as the program does.
    /// </summary>
    [Fact]
    public void DatabaseListsThisMachinesComponentFoundByLocalDiscovery()
    {
        var database = PRIRORA.NetworkDatabaseLib.NetworkDatabase.Instance;
        try
        {
            database.StartDiscovering(NetworkComponentType.LiveTestHarness);
        }
        catch (FileNotFoundException)
        {
            // Mono: no UDP announcement listener. The component type was set before it is built.
        }
        Assert.Equal(NetworkComponentType.LiveTestHarness, database.ComponentType);

        using (var information = new SingletonManagedService<IInformationService>(new InformationService(), new[] { DefaultBindings.MakeDefaultTcpBinding() }, null))
        {
            information.OpenService();
            database.DeliverLocalEndpoints += (sender, e) => database.InformLocalEndpoints(information.BaseAddresses.ToList());
            database.StartLocalDiscovery();

            var watch = Stopwatch.StartNew();
            while (database.GetMachineName("127.0.0.1") == "127.0.0.1" && watch.ElapsedMilliseconds < 20000)
            {
                Thread.Sleep(200);
            }

            string output = Type("Network Database My\n");
            Assert.Contains("IP Address: 127.0.0.1", output);
            Assert.Contains("LiveTestHarness", output);
            Assert.Equal(information.BaseAddresses.Single(), database.FindEndpoint(typeof(IInformationService).ToString(), Uri.UriSchemeNetTcp, NetworkComponentType.LiveTestHarness, "127.0.0.1")?.ToString());
        }
    }
}
