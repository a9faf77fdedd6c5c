/*
 * Holds connection details for one server location, with console dump methods that indent nested
 * details. AssignerServiceDetails is a data contract whose two properties are serialized.
 * ServiceConnectionInfo creates an empty server-details object and takes the client details from
 * the caller.
 */
using System;
using System.Runtime.Serialization;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    [DataContract]
    public class AssignerServiceDetails
    {
        [DataMember]
        public string EndpointMacAddress { get; set; }
        [DataMember]
        public string EndpointMachineName { get; set; }

        public void Show(string preamble)
        {
            Console.WriteLine("{0}EndpointMacAddress {1}", preamble, EndpointMacAddress);
            Console.WriteLine("{0}EndpointMachineName {1}", preamble, EndpointMachineName);
        }
    }

    public class ServiceConnectionInfo
    {
        public ServiceConnectionInfo(EndpointConnectionData clientDetails, ServerLocation serverLocation)
        {
            // Starts empty; the property cannot be replaced, but its fields can be set later.
            ServerDetails = new AssignerServiceDetails();
            ClientDetails = clientDetails;
            ServerLocation = serverLocation;
        }


        public ServerLocation ServerLocation { get; }
        public ServerConnectionStatus ServerStatus { get; set; }
        public string ServerMessage { get; set; }
        public AssignerServiceDetails ServerDetails { get; }

        public EndpointConnectionData ClientDetails { get; }

        public void Show(string preamble)
        {
            Console.WriteLine("{0}Server location {1}", preamble, ServerLocation);
            Console.WriteLine("{0}Server connection status {1}", preamble, ServerStatus);
            Console.WriteLine("{0}Server message \"{1}\"", preamble, ServerMessage);
            Console.WriteLine("{0}Server details:", preamble);
            // Nested details are indented by two more spaces; for example, a preamble of two
            // spaces prints the MAC line with four.
            ServerDetails.Show(preamble + "  ");
            Console.WriteLine("{0}Client details:", preamble);
            // The clientDetails given to the constructor must be non-null for Show to work.
            ClientDetails.Show(preamble + "  ");
        }
    }
    }
