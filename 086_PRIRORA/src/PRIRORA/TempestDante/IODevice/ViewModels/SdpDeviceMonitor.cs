/*
 * Keeps a table of SDP device view models, keyed by container number, in step with the device list
 * delivered through the assigner. Initialise must be called to subscribe. After that, each
 * DisplayChanged update reconciles the table by updating, adding and removing entries, and raises
 * SdpDevicesChanged only when something differed. Lookups by name take the same lock as the
 * reconciliation, so they never see a half-applied update.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using global::PRIRORA.AssignerLib;

using global::PRIRORA.NetworkTypes;
using global::PRIRORA.NetworkTypes.IODevice;

namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    public class SdpDeviceMonitor
    {
        /// <summary>
        /// Created on first access of Instance, and Lazy's default mode makes that creation
        /// thread-safe. The public constructor still allows separate instances that share no table
        /// with it.
        /// </summary>
        private static readonly Lazy<SdpDeviceMonitor> lazyInstance = new Lazy<SdpDeviceMonitor>(() => new SdpDeviceMonitor());

        /// <summary>
        /// Only lookups carrying this classification are answered by GetMatchingSdpDeviceViewModel.
        /// </summary>
        private static readonly Classification SdpDeviceListClassification = new Classification("RTP SDP", false);

        public static SdpDeviceMonitor Instance => lazyInstance.Value;

        public event EventHandler SdpDevicesChanged;

        /// <summary>
        /// Also serves as the lock object for every read and write of the table.
        /// </summary>
        private readonly Dictionary<int, SdpDeviceViewModel> sdpDevices = new Dictionary<int, SdpDeviceViewModel>();

        public SdpDeviceMonitor()
        {
        }

        /// <summary>
        /// Until this runs, nothing feeds SetSdpDevices, so the table stays empty and every lookup
        /// returns null.
        /// </summary>
        public void Initialise()
        {
            AutoEventAssignerControl assignerControl = new AutoEventAssignerControl("SdpDeviceListMonitor");
            assignerControl.DisplayChanged += SetSdpDevices;
            Assigner.TheAssigner.AssignById(assignerControl, new FunctionId("SdpDeviceList", AssignerRegularity.PerAssigner, AssignerRegularityHelper.Min(AssignerRegularity.PerAssigner), 0), AssignerFunctionLocation.Here);
        }

        /// <summary>
        /// Returns null for any other classification, or when no device has exactly that name.
        /// Name.Equals is an ordinal, case-sensitive match, and if names repeat, an unspecified one
        /// of them is returned.
        /// </summary>
        public SdpDeviceViewModel GetMatchingSdpDeviceViewModel(Classification classification, string name)
        {
            if (!classification.Equals(SdpDeviceListClassification))
            {
                return null;
            }

            lock (sdpDevices)
            {
                return sdpDevices.Values.FirstOrDefault(x => x.Name.Equals(name));
            }
        }

        /// <summary>
        /// Ignores other event-argument types and a null list. Example: the table holds 1, 2 and 3
        /// and the update lists 2 and 4. Entry 2 is updated and counts as a change only if its
        /// fields differ; 4 is created and counts; 1 and 3 are removed, which also counts. A number
        /// listed twice is created once and then updated, so Add never meets a duplicate key.
        /// </summary>
        private void SetSdpDevices(object originator, ValueEventArgs valueEventArgs)
        {
            if (valueEventArgs is SdpDeviceListValueEventArgs sdpDeviceListValueEventArgs)
            {
                bool hasChanged = false;
                var sdpDevicesProperties = sdpDeviceListValueEventArgs.SdpDeviceInformationValue;
                if (sdpDevicesProperties != null)
                {
                    lock (sdpDevices)
                    {
                        foreach ((int containerNumber, SdpDeviceInformation sdpDeviceInformation) in sdpDevicesProperties)
                        {
                            if (sdpDevices.TryGetValue(containerNumber, out var sdpDeviceViewModel))
                            {
                                hasChanged |= sdpDeviceViewModel.Update(sdpDeviceInformation);
                            }
                            else
                            {
                                sdpDeviceViewModel = new SdpDeviceViewModel();
                                sdpDeviceViewModel.Update(sdpDeviceInformation);
                                sdpDevices.Add(containerNumber, sdpDeviceViewModel);
                                hasChanged = true;
                            }
                        }

                        var deviceNumbers = sdpDevicesProperties.Select(tuple => tuple.Item1);
                        // ToArray copies the keys first, because removing from the dictionary
                        // while enumerating its Keys would throw.
                        var containersToBeRemoved = sdpDevices.Keys.Except(deviceNumbers).ToArray();
                        foreach (int containerNumber in containersToBeRemoved)
                        {
                            sdpDevices.Remove(containerNumber);
                        }

                        hasChanged |= containersToBeRemoved.Length > 0;
                    }
                }

                // Raised after the lock is released, so handlers run without holding it.
                if (hasChanged)
                {
                    NotifyModelChanged();
                }
            }
        }

        private void NotifyModelChanged()
        {
            SdpDevicesChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
