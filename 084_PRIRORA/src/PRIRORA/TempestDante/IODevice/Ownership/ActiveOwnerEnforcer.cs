/*
 * Marks device parameters read-only whenever this instance is not the active owner, and writable
 * when it is. Initialise hooks hosted-device changes and both ownership-change events. Each event
 * starts a background pass that reads IsActiveOwner once and pushes the result to every accessible
 * parameter of each hosted driver, its inputs and its outputs. Nothing happens at all when shared
 * ownership is not supported.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using PRIRORA.IODevice.Parameter;
using PRIRORA.Severity;
using PRIRORA.TempestDante.Ownership;
using PRIRORA.UtilsLib;

namespace PRIRORA.TempestDante.IODevice.Ownership
{
    public class ActiveOwnerEnforcer
    {
        private static readonly TraceSource traceSource = new SeverityTraceSource("TempestDante.IODevice.Ownership.ActiveOwnerEnforcer");

        private static readonly Lazy<ActiveOwnerEnforcer> lazyInstance = new(() => new ActiveOwnerEnforcer());

        private ActiveOwnerEnforcer()
        {
        }

        public static ActiveOwnerEnforcer Instance
        {
            get { return lazyInstance.Value; }
        }

        /// <summary>
        /// Each call adds another set of subscriptions, so calling it twice makes every event start
        /// two passes.
        /// </summary>
        public void Initialise()
        {
            DanteDevicesHost.Instance.HostedDevices.CollectionChanged += OnHostedDevicesChanged;

            ConfiguredOwnershipProvider.Instance.IsOwnershipSharedChanged += OnOwnershipChanged;
            ConfiguredOwnershipProvider.Instance.IsActiveOwnerChanged += OnOwnershipChanged;
        }

        /// <summary>
        /// The task is discarded, so ApplyParameterReadOnlyStates catches and logs its own
        /// exceptions. Nothing serialises passes, so rapid events can run several passes at once.
        /// </summary>
        private void UpdateParameterReadOnlyStates()
        {
            if (!ConfiguredOwnershipProvider.Instance.IsSharedOwnershipSupported)
            {
                return;
            }

            // Updating parameter states to read-only may take a long time.
            _ = Task.Run(ApplyParameterReadOnlyStates);
        }

        private void OnHostedDevicesChanged(object sender, EventArgs e)
        {
            UpdateParameterReadOnlyStates();
        }

        private void OnOwnershipChanged(object sender, EventArgs e)
        {
            UpdateParameterReadOnlyStates();
        }

        private void ApplyParameterReadOnlyStates()
        {
            try
            {
                ThreadManager.AddAndSetDebugName("ActiveOwnerEnforcer_UpdateParameterReadOnlyStates");

                // Read once, so the whole pass applies a single ownership value even if ownership
                // changes partway through.
                bool isActiveOwner = ConfiguredOwnershipProvider.Instance.IsActiveOwner;

                // Passes this instance as the source of the change, and read-only exactly when
                // this instance is not the active owner.
                void updateReadOnly(DeviceParameter parameter) => parameter.UpdateReadOnly(this, !isActiveOwner, false);
                
                Func<DeviceParameter, bool> includeAll = _ => true;

                // The snapshot lets the pass run on a worker thread while HostedDevices keeps
                // changing. Cast throws if a hosted device is not a DanteDeviceDriver, which ends
                // the pass through the catch below.
                foreach (DanteDeviceDriver deviceDriver in DanteDevicesHost.Instance.HostedDevices.Cast<DanteDeviceDriver>().ToArray())
                {
                    // Gathers the inputs and outputs of every IO collection that expose adjustable
                    // parameters.
                    IEnumerable<IHostsAccessibleDeviceParameters> provideAccessToDeviceParametersAndEvents = deviceDriver.DeviceIOCollections.SelectMany(collection => collection.Inputs).OfType<IHostsAccessibleDeviceParameters>()
                        .Concat(deviceDriver.DeviceIOCollections.SelectMany(collection => collection.Outputs).OfType<IHostsAccessibleDeviceParameters>());

                    // The driver itself is included when it exposes parameters too.
                    if (deviceDriver is IHostsAccessibleDeviceParameters driverWithAdjustableParameters)
                    {
                        provideAccessToDeviceParametersAndEvents = provideAccessToDeviceParametersAndEvents.Concat(new[] { driverWithAdjustableParameters });
                    }

                    provideAccessToDeviceParametersAndEvents.ForEach(item => item.PerformActionOnDeviceParameters(updateReadOnly, includeAll));
                }
            }
            catch (Exception ex)
            {
                // One failure stops the pass, so devices after the failing one keep their previous
                // read-only state until the next event.
                traceSource.TraceEvent(TraceEventType.Error, 0, "ActiveOwnerEnforcer_UpdateParameterReadOnlyStates: exception {0}", ex);
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }
    }
}
