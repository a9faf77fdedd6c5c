using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Description;
using ProtoBuf.ServiceModel;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils;
using Xunit;

/// <summary>
/// A WCF call over the default net.tcp binding on loopback, with the protobuf behaviour swapped
/// in on both ends as the managed clients and services do.
/// </summary>
public class ProtoBufBindingTests
{
    [ServiceContract]
    public interface IEchoValue
    {
        [OperationContract]
        ValueEventArgs Echo(ValueEventArgs value);
    }

    public class EchoValue : IEchoValue
    {
        public ValueEventArgs Echo(ValueEventArgs value)
        {
            return value;
        }
    }

    /// <summary>
    /// .NET Framework gives each operation a DataContractSerializerOperationBehavior when it
    /// builds the contract; Mono does not, so the test adds it as the framework would.
    /// </summary>
    private static ContractDescription WithDefaultSerializer(ContractDescription contract)
    {
        foreach (var operation in contract.Operations)
        {
            if (operation.Behaviors.Find<DataContractSerializerOperationBehavior>() == null)
                operation.Behaviors.Add(new DataContractSerializerOperationBehavior(operation));
        }
        return contract;
    }

    [Fact]
    public void ValueEventArgsCrossesTheDefaultTcpBindingAsItsSubtype()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        var address = new Uri("net.tcp://127.0.0.1:" + port + "/Echo");

        using (var host = new ServiceHost(typeof(EchoValue)))
        {
            var endpoint = host.AddServiceEndpoint(typeof(IEchoValue), DefaultBindings.MakeDefaultTcpBinding(), address);
            new ProtoBufBehaviourReplacer().ReplaceOperationContractBehavior(WithDefaultSerializer(endpoint.Contract));
            host.Open();

            var factory = new ChannelFactory<IEchoValue>(DefaultBindings.MakeDefaultTcpBinding(), new EndpointAddress(address));
            new ProtoBufBehaviourReplacer().ReplaceOperationContractBehavior(WithDefaultSerializer(factory.Endpoint.Contract));
            try
            {
                var received = factory.CreateChannel().Echo(new IntValueEventArgs(42));

                Assert.Equal(42, Assert.IsType<IntValueEventArgs>(received).IntValue);
                // Both ends carried it with protobuf-net, not the data contract serializer.
                foreach (var contract in new[] { endpoint.Contract, factory.Endpoint.Contract })
                {
                    Assert.IsType<ProtoOperationBehavior>(contract.Operations[0].Behaviors.Find<DataContractSerializerOperationBehavior>());
                }
            }
            finally
            {
                factory.Abort();
            }
        }
    }
}
