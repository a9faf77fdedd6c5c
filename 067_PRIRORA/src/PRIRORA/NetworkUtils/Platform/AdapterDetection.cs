using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Management;
using PRIRORA.Severity;
using PRIRORA.UtilsLib.Platform;

namespace PRIRORA.NetworkUtils.Platform
{
	/// <summary>
	/// AdapterDetection - contains an interface for the adapter management functions.
	/// </summary>
	public abstract class AdapterDetection
	{
		/// <summary>
		/// DetectionActions maps each adapter id to the action that detects it
		/// </summary>
		protected Dictionary<NetAdapterId, Action<List<ManagementObject>>> DetectionActions { get; set; }
		/// <summary>
		/// raised when an adapter's hardware has been detected.
		/// </summary>
		internal event EventHandler<NetAdapterHwDetectionDataEventArgs> NetAdapterDetected;

		/// <summary>
		/// This is the AdapterDetection tracing source.
		/// </summary>
		protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource("AdapterDetection", SourceLevels.Information);

		private readonly object AdapterDetectionLockTokens = new object();

		/// <summary>
		/// Constructor
		/// </summary>
		protected AdapterDetection()
		{
		}

		/// <summary>
		/// Returns the list of adapter ids that this function can detect, as defined in DetectionActions
		/// </summary>
		/// <returns></returns>
		public IEnumerable<NetAdapterId> DetectableAdapterIds()
		{
			return DetectionActions.Keys;
		}

		/// <summary>
		/// Detect the adapter based on the provided (NetAdapterId)
		/// </summary>
		/// <param name="idToDetect"></param>
		/// <param name="infoObs"></param>
		public void DetectAdapter(NetAdapterId idToDetect, List<ManagementObject> infoObs)
		{
			// Detection actions run one at a time per instance, so an action may change shared
			// state without further locking.
			lock (AdapterDetectionLockTokens)
			{
				if (DetectionActions.ContainsKey(idToDetect))
				{
					DetectionActions[idToDetect].Invoke(infoObs);
				}
				else
				{
					s_trace.TraceEvent(TraceEventType.Error, 0, "DetectAdapter called for invalid id {0}", idToDetect);
				}
			}
		}

		/// <summary>
		/// Sends up an message that an adapter's hardware has been detected.
		/// </summary>
		/// <param name="newId"></param>
		/// <param name="adapterMob"></param>
		public void AddAdapter(NetAdapterId newId, ManagementObject adapterMob)
		{
			s_trace.TraceEvent(TraceEventType.Information, 0, "AddAdapter called for {0}", newId);
			try
			{
				if (adapterMob != null)
				{
					// The event handler gets a clone, so later changes to the caller's object
					// don't affect the data passed on.
					var managementObject = (ManagementObject) adapterMob.Clone();
					var guidStr = AdapterWmiUtils.GetGuidStr(managementObject);
					var netConnectionId = AdapterWmiUtils.GetNetConnectionIDName(managementObject);
					var macAddress = AdapterWmiUtils.GetMacAddress(managementObject);
					var associatedPnpDeviceId = AdapterWmiUtils.GetPnpDeviceId(managementObject);

					// A detection with no GUID is not raised, since receivers are keyed by GUID.
					if (!string.IsNullOrWhiteSpace(guidStr))
					{
						NetAdapterDetected?.Invoke(this, new NetAdapterHwDetectionDataEventArgs(newId, managementObject, guidStr, netConnectionId, macAddress, associatedPnpDeviceId));
					}
					else
					{
						s_trace.TraceEvent(TraceEventType.Error, 0, "Adapter {0} did not have valid GUID.", newId);
					}
				}
				else
				{
					s_trace.TraceEvent(TraceEventType.Error, 0, "Adapter ID {0} had null WMI info!", newId);
				}
			}
			catch (Exception e)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "AddAdapter trying to add {0} threw {1}", newId, e);
			}
		}

		/// <summary>
		/// GetIndexedAdaptersWithPnpId - looks through ManagementObjects for those that match the pnp Id root provided,
		/// ordered by PCI bus number.
		/// </summary>
		/// <param name="mobs"></param>
		/// <param name="pnpIdRoot"></param>
		/// <returns></returns>
		protected ManagementObject[] GetIndexedAdaptersWithPnpId(IEnumerable<ManagementObject> mobs, string pnpIdRoot)
		{
			return GetPciEnumeratedAdapterMobs(GetMatchingDevicesForDeviceId(mobs, pnpIdRoot));
		}

		protected ManagementObject[] GetIndexedAdaptersWithUsbPnpId(IEnumerable<ManagementObject> mobs, string pnpIdRoot)
		{
			return GetUsbPortEnumeratedAdapterMobs(GetMatchingDevicesForDeviceId(mobs, pnpIdRoot));
		}

		protected List<ManagementObject> GetMatchingDevicesForDeviceId(IEnumerable<ManagementObject> mobs, string pnpIdRoot)
		{
			var matchedDevices = new List<ManagementObject>();
			foreach (ManagementObject mob in mobs)
			{
				var pnpId = (string) mob.GetPropertyValue("PNPDeviceID");
				var macAddress = AdapterWmiUtils.GetMacAddress(mob);
				var description = AdapterWmiUtils.GetDescription(mob);
				// The match is a substring test, so a root can match more than one device. Devices
				// with no PnP ID are skipped.
				if (!string.IsNullOrWhiteSpace(pnpId))
				{
					if (pnpId.Contains(pnpIdRoot))
					{
						s_trace.TraceEvent(TraceEventType.Verbose, 0, $"Found Device \"{description}\" with PnP ID {pnpId} {(string.IsNullOrWhiteSpace(macAddress) ? "" : macAddress)}");
						matchedDevices.Add(mob);
					}
				}
			}
			return matchedDevices;
		}

		/// <summary>
		/// GetPciBusNumberForAdapterMob - queries the WMI device buses to find the PCI bus number for the given adapter MOB.
		/// </summary>
		/// <param name="adapterManagementObject"></param>
		/// <returns></returns>
		protected int GetPciBusNumberForAdapterMob(ManagementObject adapterManagementObject)
		{
			using (var mobQuery = new WmiQuery("SELECT * FROM Win32_DeviceBus", s_trace))
			{
				mobQuery.Run();
				int adapterBus = FindPciBusNumberOfAdapterMob(adapterManagementObject, mobQuery.ResultsList);
				var description = adapterManagementObject.GetPropertyValue("Description");
				s_trace.TraceEvent(TraceEventType.Verbose, 0, $"Got bus number {adapterBus} for {description}");
				return adapterBus;
			}
		}

		/// <summary>
		/// Gets whether a GPU is installed at the given PnP ID.
		/// </summary>
		protected bool GpuDeviceWithPnpIdExists(string gpuPnpId)
		{
			using (var mobQuery = new WmiQuery("SELECT * FROM Win32_VideoController", s_trace))
			{
				mobQuery.Run();

				foreach (var mob in mobQuery.ResultsList)
				{
					var pnpId = (string) mob.GetPropertyValue("PNPDeviceID");
					var description = AdapterWmiUtils.GetDescription(mob);

					// A video controller with a null PNPDeviceID would throw here.
					if (pnpId.Contains(gpuPnpId))
					{
						s_trace.TraceEvent(TraceEventType.Information, 0, "Found Device \"" + description + "\" with PnP ID " + gpuPnpId);
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// GetPciEnumeratedAdapterMobs - returns the given network adapter MOBs ordered by PCI bus number. Adapters whose bus
		/// number is unknown or already taken are skipped.
		/// </summary>
		/// <param name="mobs"></param>
		/// <returns></returns>
		private ManagementObject[] GetPciEnumeratedAdapterMobs(List<ManagementObject> mobs)
		{
			try
			{
				var pciTargetedAdapters = new SortedDictionary<int, ManagementObject>();
				using (var mobQuery = new WmiQuery("SELECT * FROM Win32_DeviceBus", s_trace))
				{
					mobQuery.Run();
					var busMobs = mobQuery.ResultsList;
					foreach (ManagementObject mob in mobs)
					{
						var adapterBus = FindPciBusNumberOfAdapterMob(mob, busMobs);
						// When two adapters map to the same bus, only the first in input order is
						// kept; a bus of -1 is dropped. The SortedDictionary then returns adapters
						// in ascending bus order.
						if ((adapterBus >= 0) && !pciTargetedAdapters.ContainsKey(adapterBus))
						{
							pciTargetedAdapters[adapterBus] = mob;
							s_trace.TraceEvent(TraceEventType.Verbose, 0, "GetPciEnumeratedAdapterMobs added PCI ID {0} => {1}", adapterBus, mob.GetPropertyValue("MACAddress"));
						}
					}
					return pciTargetedAdapters.Values.ToArray();
				}
			}
			catch (Exception e)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "GetPciEnumeratedAdapterMobs exception {0}", e);
				return new ManagementObject[0];
			}
		}

		private ManagementObject[] GetUsbPortEnumeratedAdapterMobs(List<ManagementObject> mobs)
		{
			try
			{
				var usbTargetedAdapters = new SortedDictionary<int, ManagementObject>();
				foreach (ManagementObject mob in mobs)
				{
					var pnpId = (string) mob.GetPropertyValue("PNPDeviceID");
					var locationInfo = GetLocationInformationFromPnPID(pnpId);
					var portId = GetPortNumberFromLocationInfo(locationInfo);

					// Ports are ordered the same way, ascending and first one wins. A
					// LocationInformation value with no '.' gives -1 and is skipped.
					if ((portId >= 0) && !usbTargetedAdapters.ContainsKey(portId))
					{
						usbTargetedAdapters[portId] = mob;
						s_trace.TraceEvent(TraceEventType.Verbose, 0, "GetUsbPortEnumeratedAdapterMobs added USB Port {0} => {1}", portId, mob.GetPropertyValue("MACAddress"));
					}
				}

				return usbTargetedAdapters.Values.ToArray();
			}
			catch (Exception e)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "GetUsbPortEnumeratedAdapterMobs exception {0}", e);
				return new ManagementObject[0];
			}
		}

		/// <summary>
		/// FindPciBusNumberOfAdapterMob - searches the WMI device bus results for the PCI bus number of the given adapter.
		/// Compares the devicebus windows device Id's to find the proper bus number
		/// </summary>
		/// <param name="mob"></param>
		/// <param name="deviceBusResults"></param>
		/// <returns></returns>
		private int FindPciBusNumberOfAdapterMob(ManagementObject mob, List<ManagementObject> deviceBusResults)
		{
			int pciBusNumber = -1;
			try
			{
				var nicDeviceId = (string) mob.GetPropertyValue("PNPDeviceID");
				// Backslashes are removed from both sides because WMI escapes them in the
				// Dependent reference path, so raw and escaped forms would not otherwise match.
				nicDeviceId = nicDeviceId.Replace("\\", "");
				foreach (var deviceBusMob in deviceBusResults)
				{
					var dependent = ((string) deviceBusMob.GetPropertyValue("Dependent")).Replace("\\", "");
					if (dependent.Contains(nicDeviceId))
					{
						// Every matching bus entry overwrites the result, so the last match wins.
						pciBusNumber = ReadPciBusNumberFromDeviceBusMob(deviceBusMob);
					}
				}
			}
			catch (Exception e)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "FindPciBusNumberOfAdapterMob Exception {0}", e);
			}
			if (pciBusNumber == -1)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "FindPciBusNumberOfAdapterMob returning invalid value (-1)");
			}
			return pciBusNumber;
		}

		private string GetLocationInformationFromPnPID(string pnpId)
		{
			using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\" + pnpId))
			{
				if (key == null)
					return null;

				try
				{
					return (string) key.GetValue("LocationInformation");
				}
				catch (Exception)
				{
					return null;
				}
			}
		}

		private int GetPortNumberFromLocationInfo(string locationInformation)
		{
			try
			{
				string[] locInfoList = locationInformation.Split('.');
				if (locInfoList.Length > 1)
				{
					// A failed parse returns 0, not -1, so an unparsable port is still kept as
					// port 0.
					int.TryParse(locInfoList[0].Replace("Port_#", ""), out int portNum);
					return portNum;
				}
			}
			catch (Exception e)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "GetPortNumberFromLocationInfo Exception {0}", e);
			}
			return -1;
		}

		/// <summary>
		/// ReadPciBusNumberFromDeviceBusMob
		/// </summary>
		/// <param name="deviceBusMob"></param>
		/// <returns></returns>
		private static int ReadPciBusNumberFromDeviceBusMob(ManagementObject deviceBusMob)
		{
			int pciBus = -1;
			var antecedent = deviceBusMob.GetPropertyValue("Antecedent") as string;
			if (!string.IsNullOrWhiteSpace(antecedent))
			{
				try
				{
					antecedent = antecedent.Replace("\"", "");
					// If "PCI_BUS_" is absent, IndexOf gives -1 and the substring starts at offset
					// 7, so TryParse then usually fails and returns 0.
					int indexOfBus = antecedent.IndexOf("PCI_BUS_");
					int.TryParse(antecedent.Substring(indexOfBus + "PCI_BUS_".Length), out pciBus);
				}
				catch (Exception e)
				{
					s_trace.TraceEvent(TraceEventType.Error, 0, "ReadPciBusNumberFromDeviceBusMob Exception {0}", e);
				}
			}
			return pciBus;
		}
	}
}
