/*
 * Serves as the base for hardware detectors. Each subclass fills DetectionActions with a handler
 * for every adapter role it can find. DetectAdapter runs the handler for a requested role over a
 * list of WMI adapter objects. A handler can narrow that list by a PnP ID substring and order the
 * matches by PCI bus number or by USB port number. It then passes the chosen object to AddAdapter,
 * which raises NetAdapterFound when the object carries a GUID.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using Microsoft.Win32;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkUtils
{
    public abstract class AdapterDetection
    {
        protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource("AdapterDetection", SourceLevels.Error);
        /// <summary>
        /// Lets only one handler run at a time on the same instance.
        /// </summary>
        private readonly object m_lock = new object();

        /// <summary>
        /// Stays null until a subclass constructor assigns it, and both DetectableAdapterIds and
        /// DetectAdapter dereference it.
        /// </summary>
        private Dictionary<NetAdapterId,Action<List<ManagementObject>>> m_actions;
        protected Dictionary<NetAdapterId,Action<List<ManagementObject>>> DetectionActions
        {
            get { return m_actions; }
            set { m_actions = value; }
        }

        public IEnumerable<NetAdapterId> DetectableAdapterIds()
        {
            // Returns the live key collection of the dictionary, not a copy.
            return DetectionActions.Keys;
        }

        public void DetectAdapter(NetAdapterId idToDetect, List<ManagementObject> infoObs)
        {
            lock (m_lock)
            {
                // An id with no registered handler is traced and ignored, so the caller gets no
                // exception.
                if (DetectionActions.ContainsKey(idToDetect))
                    DetectionActions[idToDetect](infoObs);
                else
                    s_trace.TraceEvent(TraceEventType.Error, 0, "DetectAdapter called for invalid id {0}", idToDetect);
            }
        }

        public void AddAdapter(NetAdapterId newId, ManagementObject adapterMob)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "AddAdapter called for {0}", newId);
            try
            {
                if (adapterMob != null)
                {
                    // Subscribers receive a clone, not the caller's WMI object.
                    ManagementObject na = adapterMob.Clone() as ManagementObject;

                    string guid = AdapterWmiUtils.GetGuidStr(na);
                    string name = AdapterWmiUtils.GetNetConnectionIDName(na);
                    string macAddr = AdapterWmiUtils.GetMacAddress(na);
                    string pnpId = AdapterWmiUtils.GetPnpDeviceId(na);
                    // Only the GUID is required. The name, MAC address and PnP ID are passed on
                    // even when they are empty.
                    if (!string.IsNullOrWhiteSpace(guid))
                    {
                        // Copying the handler to a local first avoids a race with another thread
                        // unsubscribing between the null check and the call.
                        var handler = NetAdapterFound;
                        if (handler != null) handler(this, new NetAdapterHwDetectionDataEventArgs(newId, na, guid, name, macAddr, pnpId));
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

        internal event EventHandler<NetAdapterHwDetectionDataEventArgs> NetAdapterFound;

        protected ManagementObject[] GetIndexedAdaptersWithPnpId(IEnumerable<ManagementObject> mobs, string pnpIdRoot)
        {
            return GetPciEnumeratedAdapterMobs(FindAdaptersInSet(mobs, pnpIdRoot));
        }

        protected ManagementObject[] GetIndexedAdaptersWithUsbPnpId(IEnumerable<ManagementObject> mobs, string pnpIdRoot)
        {
            return GetUsbPortEnumeratedAdapterMobs(FindAdaptersInSet(mobs, pnpIdRoot));
        }

        /// <summary>
        /// The match is an ordinal substring test on PNPDeviceID. The MAC address is read only so
        /// it can be traced.
        /// </summary>
        private List<ManagementObject> FindAdaptersInSet(IEnumerable<ManagementObject> mobs, string pnpIdRoot)
        {
            List<ManagementObject> relevantAdapters = new List<ManagementObject>();
            foreach (ManagementObject na in mobs)
            {
                string pnpid = (string)na.GetPropertyValue("PNPDeviceID");
                string macAddr = AdapterWmiUtils.GetMacAddress(na);
                if (!string.IsNullOrWhiteSpace(pnpid) && pnpid.Contains(pnpIdRoot))
                {
                    s_trace.TraceEvent(TraceEventType.Information, 0, "Found adapter with PnP ID {0} => MAC {1}", pnpid, macAddr);
                    relevantAdapters.Add(na);
                }
            }
            return relevantAdapters;
        }

        /// <summary>
        /// Queries every Win32_DeviceBus association once and keys each adapter by its PCI bus
        /// number. The SortedDictionary returns adapters in ascending bus order. Adapters whose bus
        /// number is negative are dropped, and only the first adapter found on a given bus is kept.
        /// For example, adapters on buses 3, 1 and 1 give two results: the first bus-1 adapter,
        /// then the bus-3 adapter. Any exception gives an empty array.
        /// </summary>
        private ManagementObject[] GetPciEnumeratedAdapterMobs(List<ManagementObject> foundMobs)
        {
            try
            {
                SortedDictionary<int, ManagementObject> netAdapterDict = new SortedDictionary<int, ManagementObject>();
                using (WmiQuery Q = new WmiQuery("SELECT * FROM Win32_DeviceBus", s_trace))
                {
                    Q.Run();
                    List<ManagementObject> MOBs = Q.ResultsList;
                    foreach (ManagementObject mob in foundMobs)
                    {
                        int id = FindPciBusIdOfAdapterMob(mob, MOBs);
                        if (id >= 0 && !netAdapterDict.ContainsKey(id))
                        {
                            netAdapterDict[id] = mob;
                            s_trace.TraceEvent(TraceEventType.Information, 0, "GetPciEnumeratedAdapterMobs added PCI ID {0} => {1}", id, mob.GetPropertyValue("MACAddress"));
                        }
                    }
                    return netAdapterDict.Values.ToArray();
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "GetPciEnumeratedAdapterMobs exception {0}", e);
                return new ManagementObject[0];
            }
        }

        /// <summary>
        /// Does the same as the PCI version, but the sort key is the USB port number parsed from
        /// each device's registry LocationInformation.
        /// </summary>
        private ManagementObject[] GetUsbPortEnumeratedAdapterMobs(List<ManagementObject> foundMobs)
        {
            try
            {
                SortedDictionary<int, ManagementObject> netAdapterDict = new SortedDictionary<int, ManagementObject>();
                foreach (ManagementObject mob in foundMobs)
                {
                    string pnpdeviceid = (string)mob.GetPropertyValue("PNPDeviceID");

                    // Returns null when the device key is absent. The parser below then returns
                    // -1, so that adapter is skipped.
                    string keyResult = ReadRegistryLocationInfo(pnpdeviceid);

                    int id = FindPortNumberFromLocationInformation(keyResult);
                    if (id >= 0 && !netAdapterDict.ContainsKey(id))
                    {
                        netAdapterDict[id] = mob;
                        s_trace.TraceEvent(TraceEventType.Information, 0, "GetUsbPortEnumeratedAdapterMobs added USB Port {0} => {1}", id, mob.GetPropertyValue("MACAddress"));
                    }
                }
                return netAdapterDict.Values.ToArray();
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "GetUsbPortEnumeratedAdapterMobs exception {0}", e);
                return new ManagementObject[0];
            }
        }

        /// <summary>
        /// Removes every backslash from both strings so that differences in path escaping do not
        /// stop the substring match. When several associations match, the last one wins because the
        /// loop does not stop early.
        /// </summary>
        private int FindPciBusIdOfAdapterMob(ManagementObject na, List<ManagementObject> relevantBuses)
        {
            try
            {
                int retVal = -1;
                string pnpid = (string)na.GetPropertyValue("PNPDeviceID");
                pnpid = pnpid.Replace(@"\", "");
                foreach (ManagementObject dev in relevantBuses)
                {
                    var prop = (string)dev.GetPropertyValue("Dependent");
                    if (prop.Replace(@"\", "").Contains(pnpid))
                    {
                        retVal = ReadPciBusIndexFromDeviceBusMob(dev);
                    }
                }
                return retVal;
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "FindPciBusIdOfAdapterMob Exception {0}", e);
                return -1;
            }
        }

        private string ReadRegistryLocationInfo(string pnpDeviceId)
        {
            string retStr;
            string keyname = @"SYSTEM\CurrentControlSet\Enum\" + pnpDeviceId;
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyname))
            {
                if (key == null) return null;
                try
                {
                    // A value that is not a string throws on the cast and falls through to null.
                    retStr = (string)key.GetValue("LocationInformation");
                }
                catch (Exception)
                {
                    retStr = null;
                }
            }
            return retStr;
        }

        /// <summary>
        /// Takes the text before the first dot and removes "Port_#" from it. For example,
        /// "Port_#0003.Hub_#0001" yields 3. Text with no dot, or a null string, yields -1.
        /// </summary>
        private int FindPortNumberFromLocationInformation(string locationInfo)
        {
            try
            {
                string[] splitUp = locationInfo.Split('.');
                if (splitUp.Length > 1)
                {
                    string splitup = splitUp[0].Replace("Port_#", "");
                    int numberFieldVal = -1;
                    int.TryParse(splitup, out numberFieldVal);
                    return numberFieldVal;
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "GetPortNumberFromLocationInfo Exception {0}", e);
            }
            return -1;
        }

        /// <summary>
        /// Parses the number after "PCI_BUS_" in the Antecedent path once the quotes are removed.
        /// For example, Win32_Bus.DeviceID="PCI_BUS_2" becomes ...PCI_BUS_2 and yields 2. A missing
        /// or blank property yields -1.
        /// </summary>
        private static int ReadPciBusIndexFromDeviceBusMob(ManagementObject dev)
        {
            int retVal = -1;
            var prop = dev.GetPropertyValue("Antecedent") as string;
            if (!string.IsNullOrWhiteSpace(prop))
            {
                try
                {
                    prop = prop.Replace("\"", "");
                    int iPciIndex = prop.IndexOf("PCI_BUS_");
                    int.TryParse(prop.Substring(iPciIndex + "PCI_BUS_".Count()), out retVal);
                }
                catch (Exception e)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "ReadPciBusIndexFromDeviceBusMob Exception {0}", e);
                }
            }
            return retVal;
        }

    }
}
