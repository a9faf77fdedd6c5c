using System;
using System.Linq;
using System.ServiceModel;
using PRIRORA.NetworkClientManagerLib;
using PRIRORA.NetworkServiceManagerLib;
using PRIRORA.NetworkUtils;
using Xunit;

/// <summary>
/// A service hosted by the service manager on its net.tcp address (loopback: no host network
/// provider is set in tests), reached through the client manager's simplex client.
/// </summary>
public class ManagedServiceTests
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

    [Fact]
    public void HostedServiceAnswersThroughTheManagedClient()
    {
        PRIRORA.NetworkServiceManagerLib.NetworkServiceManager.Instance.SetComponentTypePart("Tests");
        using (var service = new SingletonManagedService<IGreeter>(new Greeter(), new[] { DefaultBindings.MakeDefaultTcpBinding() }, null))
        {
            service.OpenService();
            Assert.True(service.ServiceAvailable);
            Assert.Contains(service, PRIRORA.NetworkServiceManagerLib.NetworkServiceManager.Instance.GetServiceList());
            var address = new Uri(service.BaseAddresses.Single());
            Assert.Equal("127.0.0.1", address.Host);

            using (var client = new SimplexManagedClient<IGreeter>(address, true, DefaultBindings.MakeDefaultTcpBinding()))
            {
                Assert.True(client.ConnectedOk);
                Assert.Equal("Hello world", client.Client.Greet("world"));
            }
        }
    }
}
