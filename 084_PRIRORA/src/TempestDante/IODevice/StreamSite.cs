/*
 * Queues the building of offline device drivers for host domains, gated by a readiness flag.
 * Readiness follows whether a ConMon client has been handed in through UnregisterPane, and each
 * change raises IsReadyChanged. While ready, BuildDeviceDriverFromDomainSchema enqueues an action
 * on the device integration queue. That action skips hosts already hosted and otherwise builds a
 * driver from the host's settings through the imported settings builder.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.IODevice;
using PRIRORA.SolraLor.Domains;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Snapshotting;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace TempestDante.IODevice {
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof (IBuildsDeviceDriversFromDomainSchema))]
    [Export(typeof(PackageHelper))]
    internal sealed class StreamSite : IBuildsDeviceDriversFromDomainSchema, PackageHelper
    {
        #region Instance variables

        private readonly IBuildsDeviceDriversFromSettings settingsBuilder;
        private bool isReady;
        private EventHandler isReadyChanged;
    

        #endregion // Instance variables

        #region Trace.Source

        private static readonly SeverityTraceSource traceSource
            = new SeverityTraceSource("TempestDante.IODevice.Construction.DomainSchemaDeviceDriversBuilder", SourceLevels.Information);

        #endregion // Trace.Source

        #region Constructor & Destructor

        [ImportingConstructor]
        private StreamSite(IBuildsDeviceDriversFromSettings settingsBuilder) {
            this.settingsBuilder = settingsBuilder;
        }

        #endregion // Constructor & Destructor

        #region Instance methods

        public bool IsReady
        {
            get { return isReady; }
            private set {
                // Setting the same value again raises no event.
                if (isReady == value) return;
                
                isReady = value;
                OnIsReadyChanged();
            }
        }

        void PackageHelper.UnregisterPane(Client client)
        {
           // Ready exactly when the client is non-null; handing in null after a client turns
           // readiness off and raises IsReadyChanged.
           IsReady = client != null;
        }
        

        /// <summary>
        /// True means the build was queued, not that it succeeded, and later failures are only
        /// traced. False means not ready, and nothing is queued.
        /// </summary>
        public bool BuildDeviceDriverFromDomainSchema(Host hostDomain) {
            if (!IsReady)
                return false;

            DeviceIntegrationQueue.Instance.EnqueueAction(
                  () => {
                      // Checked when the action runs, not when it is queued, so a second request
                      // for the same host, queued before the first ran, finds the driver the first
                      // one hosted and returns.
                      if (DevicesHost.Instance.HostedDevices.FirstOrDefault( x => x.NetHost == hostDomain) != null) return;

                      traceSource.TraceEvent(TraceEventType.Verbose, 0, "Building IO device driver for host {0}.", new object[] {hostDomain});
                      if (settingsBuilder.BuildDeviceDriverFromSettings(hostDomain.GetSettings()) == null)
                      {
                          traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to build an IO device driver for host {0}.", new object[] {hostDomain});
                      }
                  }
                ); 
            return true;
        }

        #endregion // Instance methods

        #region IBuildsDeviceDriversFromDomainSchema members
        

        /// <summary>
        /// Lock-free add: reads the current delegate, combines, and swaps it in only if the field
        /// is unchanged, retrying otherwise, so concurrent subscribers are not lost.
        /// </summary>
        public event EventHandler IsReadyChanged {
            add {
                var eventHandler = isReadyChanged;
                EventHandler assumed;
                do {
                    assumed = eventHandler;
                    var combined = (EventHandler) Delegate.Combine(assumed, value);
                    eventHandler = Interlocked.CompareExchange(ref isReadyChanged, combined, assumed);
                } while (eventHandler != assumed);
            }
            // The same compare-and-swap loop for removal; removing a handler that is not
            // subscribed leaves the list unchanged.
            remove {
                var eventHandler = isReadyChanged;
                EventHandler assumed;
                do {
                    assumed = eventHandler;
                    var combined = (EventHandler) Delegate.Remove(assumed, value);
                    eventHandler = Interlocked.CompareExchange(ref isReadyChanged, combined, assumed);
                } while (eventHandler != assumed);
            }
        }

        private void OnIsReadyChanged()
        {
            // The null-conditional call reads the field once, so a concurrent removal of the last
            // handler cannot cause a call on null.
            isReadyChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion
    }
}
