/*
 * WCF service contract, extending IKeepAlive, through which a machine answers remote queries about
 * itself. It reports its identity, IP address, component type, user, network group settings,
 * software version and rank, and lists the services it exposes. Rank and component type are
 * returned as strings, not enum values. KnowsAboutThisMachineAndComponent lets a caller ask the
 * remote side about a given IP and component type pair.
 */
using System.Collections.Generic;
using System.ServiceModel;

using PRIRORA.NetworkUtils;


namespace PRIRORA.NetworkDatabaseLib
{
    [ServiceContract(Namespace = "http://PRIRORA.InformationService")]
    public interface IInformationService : IKeepAlive
    {
        [OperationContract]
        int InformationVersion();

        [OperationContract]
        string MachineName();

        [OperationContract]
        string IpAddress();

        [OperationContract]
        string ComponentType();

        [OperationContract]
        List<ServiceInformation> AvailableServices();

        [OperationContract]
        string UserName();

        [OperationContract]
        string NetworkGroup();

        [OperationContract]
        int NetworkIndex();

        [OperationContract]
        bool PartOfMainControlSurface();

        [OperationContract]
        string SoftwareVersion();

        [OperationContract]
        string MachineRank();

        [OperationContract]
        bool KnowsAboutThisMachineAndComponent(string machineIp, string componentType);
    }
}
