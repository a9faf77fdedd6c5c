/*
 * Asks the ConMon manager to make the interfaces named by a NICs specification active, using the
 * connection inherited from CmmQuery, then reports which of them it now lists. A connection
 * failure, a rejected request or an ArgumentException each yield null. Any other exception is
 * traced as critical and rethrown.
 */
namespace TempestDante
{
    using System;
    using System.Diagnostics;
    using System.Linq;
    using DanteFacade.ConMon;
    using PRIRORA.DanteDotNet;
    using PRIRORA.TempestDante.NetworkConfig;
    using PRIRORA.UtilsLib;

    internal sealed class CmmNicConfigurator : CmmQuery
    {
        private const string ClientName = "TempestDante NIC config";

        public CmmNicConfigurator(
            DapiEnvironment environment)
            : base(environment, ClientName)
        {
        }

        public PerNetworkResources<ManagerInterface> ConfigureInterfaces(NicsSpecification specification)
        {
            if (!Connect())
            {
                return null;
            }

            try
            {
                // The names are materialised once, so the same ordered list is both sent to the
                // manager and used to look up the result.
                var interfaceNames = specification.InConMonManagerOrder.ToArray();

                if (!Client.SetActiveInterfaces(interfaceNames))
                {
                    CmmTrace.TraceEvent(
                        TraceEventType.Error,
                        0,
                        "Failed requesting that CMM Client configure NICs: {0}.");
                    return null;
                }

                CmmTrace.TraceEvent(
                    TraceEventType.Verbose,
                    0,
                    "Successfully configured NICs for Dante via CMM client: {0}",
                    specification);

                var availableInterfaces = Client.AvailableInterfaces;

                // Each requested name maps to the first available interface with an exactly equal
                // name. Names the manager does not list are dropped, so asking for two NICs where
                // only one exists returns a single entry.
                return
                    PerNetworkResources<ManagerInterface>.BuildFrom(
                        interfaceNames
                            .Select(name => availableInterfaces.FirstOrDefault(networkInterface => networkInterface.Name.Equals(name)))
                            .WhereNotNull()
                            .ToArray());
            }
            catch (ArgumentException e)
            {
                CmmTrace.TraceEvent(
                    TraceEventType.Error,
                    0,
                    "Failed requesting that CMM Client configure NICs: {0}",
                    e.Message);
                return null;
            }
            catch (Exception e)
            {
                CmmTrace.TraceEvent(
                    TraceEventType.Critical,
                    0,
                    "Unexpected exception configuring NICs for Dante via CMM client: {0}",
                    e.Message);
                throw;
            }
        }
    }
}
