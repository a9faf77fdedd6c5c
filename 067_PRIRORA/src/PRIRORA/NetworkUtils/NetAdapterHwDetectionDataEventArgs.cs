/*
 * Carries one detected network adapter's identifier, GUID text, connection name, MAC address, PnP
 * ID and source WMI object as event data. The constructor sets each value once through private
 * setters, so subscribers can read the values but not replace them; ToString turns them into a
 * single log line.
 */
using PRIRORA.NetworkUtils.Platform;
using System;
using System.Management;

namespace PRIRORA.NetworkUtils
{
    /// <summary>
    /// Event data for one detected adapter. A null PnP ID is stored as the text "null" so ToString
    /// and logging never see null.
    /// </summary>
    public class NetAdapterHwDetectionDataEventArgs : EventArgs
    {
        private NetAdapterId m_id;
        private string m_guid;
        private string m_name;
        private string m_mac;
        private string m_pnpId;
        private ManagementObject m_mob;

        public NetAdapterHwDetectionDataEventArgs(NetAdapterId id, ManagementObject mob, string guid, string name, string macAddr, string pnpId)
        {
            Id = id;
            GuidStr = guid;
            NetConnectionIdName = name;
            WmiManagementObject = mob;
            MacAddress = macAddr;
            PnpId = pnpId ?? "null";
        }

        public NetAdapterId Id { get { return m_id; } private set { m_id = value; } }
        public string GuidStr { get { return m_guid; } private set { m_guid = value; } }
        public string NetConnectionIdName { get { return m_name; } private set { m_name = value; } }
        public string MacAddress { get { return m_mac; } private set {m_mac = value; } }
        public string PnpId { get { return m_pnpId; } private set { m_pnpId = value; } }
        public ManagementObject WmiManagementObject { get { return m_mob; } private set { m_mob = value; } }

        public override string ToString()
        {
            // MAC and PnP ID are quoted, so an empty MAC prints as MAC="" instead of vanishing.
            // The GUID and WMI object are left out of the line.
            return string.Format(@"Id={0} Name={1} MAC=""{2}"" PnpId=""{3}""",Id,NetConnectionIdName,MacAddress,PnpId);
        }
    }
}
