using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System;
using System.Diagnostics;
using System.Net;

namespace PRIRORA.NetworkUtils
{
    /// <summary>
    /// Class to hold IP address of the Windows host machine.
    /// </summary>
    /// <remarks>
    /// This is used to seed some other classes with the known IP address of the PC that the application is running
    /// on, because automatic detection via <see cref="System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces"/>
    /// and
    /// <see cref="System.Net.NetworkInformation.NetworkInterface.OperationalStatus"/>
    /// no longer works on at least Windows 10.
    /// </remarks>
    public class HostNetworkInfo : Singleton<HostNetworkInfo>
    {
        /// <summary>
        /// Stays null until InitialiseFromHostProvider is called; every getter below falls back to
        /// loopback or a fixed MAC while it is null.
        /// </summary>
        private IHostNetworkInfoProvider hostNetworkInfoProvider;

        public HostNetworkInfo()
        {
        }

        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("HostNetworkInfo", SourceLevels.Information);

        /// <summary>
        /// Initialise the LAN adapter data, e.g. from the main application.
        /// </summary>
        /// <param name="mainNetworkInterfaceInfoProvider">The IP address of the PC with the (production) telephone switch,
        /// as configured in the main UI.</param>
        public void InitialiseFromHostProvider(IHostNetworkInfoProvider mainNetworkInterfaceInfoProvider)
        {
            // Only a second call with a non-null provider trips this; a call that passes null
            // leaves the field null, so a later call is still allowed.
            PriroraAssert.Assert(this.hostNetworkInfoProvider == null, "HostNetworkInfo.Initialise() cannot be called more than once!");

            this.hostNetworkInfoProvider = mainNetworkInterfaceInfoProvider;

            // A null provider is logged but accepted; the getters then use their fallback values
            // instead of throwing.
            if (this.hostNetworkInfoProvider == null)
            {
                // This is not expected for real-life systems, only in cases
                // where an emulation is created without correct arguments.

                ((TraceSource)traceSource).TraceEvent(TraceEventType.Critical,
                    0,
                    "Initialise: no host system network adapter information!");
            }
        }

        /// <summary>
        /// Get the IP address for the LAN adapter we are using, or the loopback interface if there is no live LAN adapter.
        /// </summary>
        /// <returns>The LAN adapter address or loopback.</returns>
        /// <remarks>
        /// In the case of the loopback interface, this must be "127.0.0.1" (ignoring IPv6, of course)
        /// as the uniq code needs this magic number to tell it to only try to connect on the loopback interface.
        /// </remarks>
        public string GetMainIpAddress()
        {
            if (this.hostNetworkInfoProvider != null)
            {
                return this.hostNetworkInfoProvider.IpAddress;
            }

            ((TraceSource)traceSource).TraceEvent(TraceEventType.Error,
                0,
                "GetMainIpAddress: no LAN adapter config available!");
            return IPAddress.Loopback.ToString();
        }

        /// <summary>
        /// The parameter is a handler, not event data; it is passed on to the provider, and the
        /// provider's current address is returned.
        /// </summary>
        public string RegisterAndGetCurrentIpAddress(EventHandler<IpAddressChangeEventArgs> args)
        {
            if (this.hostNetworkInfoProvider != null)
            {
                return this.hostNetworkInfoProvider.RegisterForIpAddressChanges(args);
            }

            ((TraceSource)traceSource).TraceEvent(TraceEventType.Error,
                0,
                "RegisterAndGetCurrentIpAddress: no LAN adapter config available!");
            // Without a provider the handler is never registered, so the caller will get no change
            // notifications.
            return IPAddress.Loopback.ToString();
        }

        /// <summary>
        /// Get the machine name of the PC the application is running on.
        /// </summary>
        public string GetMachineName()
        {
            return ProcessUtil.MachineName;
        }

        /// <summary>
        /// Get the MAC address associated with the main IP address provider.
        /// </summary>
        /// <returns>The MAC address.</returns>
        public string GetMainMacAddress()
        {
            if (this.hostNetworkInfoProvider == null)
            {
                // Fixed fallback MAC used only when no provider has been set.
                return "001122334455";
            }

            return this.hostNetworkInfoProvider.MacAddress;
        }
    }
}
