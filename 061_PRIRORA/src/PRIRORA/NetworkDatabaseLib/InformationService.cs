/*
 * Exposes this process's identity and service list over WCF so peers running the network database
 * can query it. Every operation follows the same shape. It tags the current thread with a debug
 * name and reads one value from a process-wide source. On any exception it logs and returns a
 * sentinel ("Failed", 0, false or null) instead of faulting the call, and a finally block clears
 * the debug name. CurrentVersion tells callers which operations exist, and the querying side in
 * NetworkDatabase calls later operations only when the reported version is high enough.
 * DiscoveryCompleteEventArgs tells subscribers whether a network or a local pass just finished.
 */
namespace PRIRORA.NetworkDatabaseLib
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.ServiceModel;
    using NetworkServiceManagerLib;
    using NetworkUtils;
    using UtilsLib;

    /// <summary>
    /// Network DB arguments when it's done completing a discovery pass.
    /// </summary>
    public class DiscoveryCompleteEventArgs : EventArgs
    {
        /// <summary>
        /// Which kind of pass completed; it is set once in the constructor and only read
        /// afterwards.
        /// </summary>
        readonly DiscoveryPassType discoveryPassType;


        public DiscoveryCompleteEventArgs(DiscoveryPassType discoveryPassType)
        {
            this.discoveryPassType = discoveryPassType;
        }


        public DiscoveryPassType DiscoveryPassType
        {
            get => discoveryPassType;
        }
    }
    

    /// <summary>
    /// This is the class that is providing the information service for the network database. Update this version number whenever the service is updated
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single,
        AddressFilterMode = AddressFilterMode.Any)] // needed to allow announcements to network db
    public class InformationService : KeepAliveService, IInformationService
    {
        /// <summary>
        /// Callers gate operations on this value. Version 2 adds UserName; 5 adds NetworkGroup; 6
        /// adds NetworkIndex, PartOfMainControlSurface and SoftwareVersion; 7 adds MachineRank; 8
        /// adds KnowsAboutThisMachineAndComponent. A new operation therefore needs a higher value
        /// here and a matching gate on the querying side.
        /// </summary>
        public const int CurrentVersion = 8;


        public InformationService()
        {
        }


        private static readonly PRIRORA.Severity.SeverityTraceSource SeverityTraceSource =
            new PRIRORA.Severity.SeverityTraceSource("InformationService");


        /// <summary>
        /// Returns 0 on failure, and the querying side treats any version below 1 as no information
        /// and gives up on that endpoint for now.
        /// </summary>
        public int InformationVersion()
        {
            try
            {
                ThreadManager.AddAndSetDebugName(
                    $"InformationService.InformationVersion");

                return CurrentVersion;
            }
            catch (Exception e)
            {
                SeverityTraceSource.TraceEvent(TraceEventType.Error, 0, 
                    $"InformationVersion: Failed with exception {e}");
                return 0;
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }


        public string MachineName()
        {
            try
            {
                ThreadManager.AddAndSetDebugName(
                    $"InformationService.MachineName");

                // Peers store whatever this returns as our machine name without checking it,
                // including "Failed".
                return ProcessUtil.MachineName;
            }
            catch (Exception e)
            {
                SeverityTraceSource.TraceEvent(TraceEventType.Error, 0, 
                    $"MachineName: Failed with exception {e}");
                return "Failed";
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }


        public string IpAddress()
        {
            try
            {
                ThreadManager.AddAndSetDebugName(
                    $"InformationService.IpAddress");

                // Reports the host's main IP address. Peers use the returned text as the key of
                // this machine's database entry, not the address they connected through.
                return Singleton<HostNetworkInfo>.Instance.GetMainIpAddress();
            }
            catch (Exception e)
            {
                SeverityTraceSource.TraceEvent(TraceEventType.Error, 0, 
                    $"IpAddress: Failed with exception {e}");
                return "Failed";
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }


        public string ComponentType()
        {
            try
            {
                ThreadManager.AddAndSetDebugName(
                    $"InformationService.ComponentType");

                // Reads the database singleton's ComponentType, so the answer is meaningful only
                // after StartDiscovering has set it; before that, the getter logs an error.
                var nct = NetworkDatabase.Instance.ComponentType;
                return nct.ToString();
            }
            catch (Exception e)
            {
                SeverityTraceSource.TraceEvent(TraceEventType.Error, 0, 
                    $"ComponentType: Failed with exception {e}");
                return "Failed";
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        public List<ServiceInformation> AvailableServices()
        {
            try
            {
                ThreadManager.AddAndSetDebugName(
                    $"InformationService.AvailableServices");

                // Lists only services whose ServiceAvailable flag is set, copying just the type
                // name and base addresses. It returns an empty list when nothing is available and
                // null on failure.
                var retVal = new List<ServiceInformation>();
                foreach (var mgService in NetworkServiceManagerLib.NetworkServiceManager.Instance.GetServiceList())
                {
                    if (mgService.ServiceAvailable)
                    {
                        var iisService = new ServiceInformation
                        {
                            ServiceTypeName = mgService.ServiceTypeName,
                            BaseAddresses = mgService.BaseAddresses
                        };

                        retVal.Add(iisService);
                    }
                }

                return retVal;
            }
            catch (Exception e)
            {
                SeverityTraceSource.TraceEvent(TraceEventType.Error, 0, 
                    $"AvailableServices: Failed with exception {e}");
                return null;
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        public string UserName()
        {
            try
            {
                ThreadManager.AddAndSetDebugName(
                    $"InformationService.UserName");

                // Environment.UserName of the account running this process.
                return Environment.UserName;
            }
            catch (Exception e)
            {
                SeverityTraceSource.TraceEvent(TraceEventType.Error, 0, 
                    $"UserName: Failed with exception {e}");
                return "Failed";
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        public string NetworkGroup()
        {
            try
            {
                ThreadManager.AddAndSetDebugName(
                    $"InformationService.NetworkGroup");

                // Empty or whitespace text from here does not overwrite a group already stored for
                // this machine by peers, but "Failed" does.
                return NetworkGroupManager.Instance.GetNetworkGroup();
            }
            catch (Exception e)
            {
                SeverityTraceSource.TraceEvent(TraceEventType.Error, 0, 
                    $"NetworkGroup: Failed with exception {e}");
                return "Failed";
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        public int NetworkIndex()
        {
            try
            {
                ThreadManager.AddAndSetDebugName(
                    $"InformationService.NetworkIndex");

                // Failure maps to 0, which is also what NetworkDatabase.GetNetworkIndex reports
                // for an unknown machine.
                return NetworkGroupManager.Instance.GetNetworkIndex();
            }
            catch (Exception e)
            {
                SeverityTraceSource.TraceEvent(TraceEventType.Error, 0, 
                    $"NetworkIndex: Failed with exception {e}");
                return 0;
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        public bool PartOfMainControlSurface()
        {
            try
            {
                ThreadManager.AddAndSetDebugName(
                    $"InformationService.PartOfMainControlSurface");

                return NetworkGroupManager.Instance.GetPartOfMainControlSurface();
            }
            catch (Exception e)
            {
                SeverityTraceSource.TraceEvent(TraceEventType.Error, 0, 
                    $"PartOfMainControlSurface: Failed with exception {e}");
                return false;
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        public string SoftwareVersion()
        {
            try
            {
                ThreadManager.AddAndSetDebugName(
                    $"InformationService.SoftwareVersion");

                // Product version followed by the file version in parentheses, both taken from the
                // executable's version info.
                return ProcessUtil.ExecutableVersionInfo.ProductVersion + " (" +
                       ProcessUtil.ExecutableVersionInfo.FileVersion + ")";
            }
            catch (Exception e)
            {
                SeverityTraceSource.TraceEvent(TraceEventType.Error, 0, 
                    $"SoftwareVersion: Failed with exception {e}");
                return "Failed";
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        public string MachineRank()
        {
            try
            {
                ThreadManager.AddAndSetDebugName(
                    $"InformationService.MachineRank");

                // Sent as the enum name; the querying side parses it back with Enum.TryParse and
                // only traces text it cannot parse.
                var machineRank = NetworkGroupManager.Instance.GetMachineRank();
                return machineRank.ToString();
            }
            catch (Exception e)
            {
                SeverityTraceSource.TraceEvent(TraceEventType.Error, 0, 
                    $"MachineRank: Failed with exception {e}");
                return "Failed";
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// A peer calls this with its own main IP and component type. It answers whether our
        /// database holds that component for that machine, and the peer stores the result as
        /// KnowsAboutUs.
        /// </summary>
        public bool KnowsAboutThisMachineAndComponent(string machineIp, string componentType)
        {
            try
            {
                ThreadManager.AddAndSetDebugName(
                    $"InformationService.KnowsKnowsAboutThisMachineAndComponentAboutUs");

                return NetworkDatabase.Instance.DoWeKnowAboutMachineAndComponent(machineIp, componentType);
            }
            catch (Exception e)
            {
                SeverityTraceSource.TraceEvent(TraceEventType.Error, 0, 
                    $"KnowsAboutUs: Failed with exception {e}");
                return false;
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }
    }
}
