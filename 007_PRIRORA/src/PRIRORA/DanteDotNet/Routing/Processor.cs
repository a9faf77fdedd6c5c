using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using DanteFacade.Routing;

namespace PRIRORA.DanteDotNet.Routing
{
    /// <summary>
    /// Processes router state and routing commands.
    /// </summary>
    public sealed class Processor : IDisposable
    {
        private readonly DeviceFactory DeviceFactoryBacker;
        private readonly global::DanteDotNet.RegistrySite RegistrySiteBackerfield;                

        /// <summary>
        /// Initializes an instance of the <see cref="Processor"/>
        /// </summary>
        /// <param name="dapiEnvironment">
        /// DAPI environment this processor is working under.
        /// </param>
        /// <param name="traceSource">
        /// Trace source for logging.
        /// </param>
        public Processor(DapiEnvironment dapiEnvironment, TraceSource traceSource)
        {
            // The registry site is built first because the device factory is constructed around
            // it.
            RegistrySiteBackerfield = new global::DanteDotNet.RegistrySite(dapiEnvironment, traceSource);
            DeviceFactoryBacker = new DeviceFactory(RegistrySiteBackerfield, traceSource);
        }        

        /// <summary>
        /// Gets the device factory.
        /// </summary>
        public DeviceFactory DeviceFactory => DeviceFactoryBacker;

        /// <summary>
        /// Set interface indices.
        /// Setting it to null will set all of them to default network interface.
        /// </summary>
        /// <param name="interfaceIndices">
        /// Interface indices.
        /// </param>
        public void SetNetworkInterfaces(PerNetworkResources<int> interfaceIndices)
        {
            // Passing null hands the null straight to the factory, which per the summary falls
            // back to the default interface.
            DeviceFactoryBacker.InterfaceIndices = interfaceIndices;
        }

        /// <summary>
        /// Gets an enumeration of Subscriptions
        /// for the Device with given name.
        /// </summary>
        /// <param name="deviceName">
        /// Device Name.
        /// </param>
        /// <returns>
        /// Enumeration of Device's subscriptions.
        /// </returns>
        public IEnumerable<string> GetDanteSubscriptions(string deviceName)
        {            
            // Matches on DebugName with ordinal, case-sensitive Equals; a device whose DebugName
            // is null throws here rather than being skipped.
            var device = RoutingDevice.All.FirstOrDefault(routingDevice => routingDevice.DebugName.Equals(deviceName));
            // Returns null, not an empty sequence, when no device matches. Channels without a
            // subscription yield an empty string so the sequence keeps one entry per channel.
            return device?.DeviceRxChannels.AllChannels.Select(channel => channel.SubscriptionName ?? string.Empty);
        }

        /// <summary>
        /// Gets a value indicating whether there are any async work that
        /// needs to be completed.
        /// </summary>
        public bool AsyncWorkComplete => RegistrySiteBackerfield.UnregisterBookmark;

        /// <summary>
        /// Dispose of resources.
        /// </summary>
        public void Dispose()
        {
        }        
    }
}
