/*
 * Keeps the two OCP adapters at the end of the OS binding order, with the secondary second to last
 * and the primary last. It also forces a fixed IPv4 address on the primary. Binding positions come
 * from AdapterBindingOrder, and each move shells out through MoveAdapterBindingToBottom.
 */
using PRIRORA.NetworkUtils.Platform;
using System;
using System.Linq;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System.Management;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Diagnostics;

namespace PRIRORA.NetworkUtils
{
    public class OcpAdapterUtils
    {
        private readonly SeverityTraceSource m_tsTrace;
        public OcpAdapterUtils(SeverityTraceSource trace)
        {
            m_tsTrace = trace;
        }


        /// <summary>
        /// Example with five bindings, where endIndex is 4: the secondary is at 1, so it is moved
        /// to the bottom and the primary is then moved below it. If the secondary is already at 3
        /// and the primary at 4, nothing moves. Null configs, undetected hardware and GUIDs missing
        /// from the list are all skipped.
        /// </summary>
        public void CheckOcpAdaptersBindingOrder(AdapterConfig pri, AdapterConfig sec)
        {
            try
            {
                List<AdapterBindingOrder.Info> bindingInfo = AdapterBindingOrder.GetAdaptersBindingInfo();
                // The index is computed once from the snapshot taken before any move, so once the
                // secondary has been moved the primary is moved after it whatever its old place.
                Int32 endIndex = bindingInfo.Count - 1;
                bool secondaryMoved = false;
                //Check OCP Secondary
                if ((sec != null) && (sec.HardwareDetected))
                {
                    // The GUID strings are compared with case-sensitive Equals against the entries
                    // with "\Device\" removed.
                    var BKS = bindingInfo.FirstOrDefault((x) => (x.GuidStr.Equals(sec.GuidStr)));
                    if ((BKS != null) && (BKS.BindingOrder != endIndex - 1))
                    {
                        m_tsTrace.TraceEvent(TraceEventType.Warning, 0, "Moving OCP secondary adapter to 2nd lowest in OS binding order");
                        AdapterBindingOrder.MoveAdapterBindingToBottom(sec.ConnectionName);
                        secondaryMoved = true;
                    }
                }
                if ((pri != null) && (pri.HardwareDetected))
                {
                    var primaryInfo = bindingInfo.FirstOrDefault((x) => (x.GuidStr.Equals(pri.GuidStr)));
                    if ((primaryInfo != null) && (secondaryMoved || primaryInfo.BindingOrder != endIndex))
                    {
                        m_tsTrace.TraceEvent(TraceEventType.Warning, 0, "Moving OCP primary adapter to lowest in OS binding order");
                        AdapterBindingOrder.MoveAdapterBindingToBottom(pri.ConnectionName);
                    }
                }
            }
            catch (Exception e)
            {
                m_tsTrace.TraceEvent(TraceEventType.Error, 0, "CheckOcpAdaptersBindingOrder {0}", e);
            }
        }


        /// <summary>
        /// Any one difference triggers a reset to the fixed address and mask: a different address
        /// or mask, DHCP being on, or a gateway other than 0.0.0.0. Exceptions are not caught here
        /// and reach the caller.
        /// </summary>
        public void CheckOcpPrimaryFixedMode(AdapterConfig ocpConfig)
        {
            IpSettings ipSettings = ocpConfig.CurrentIpSettings;
            if ((false == System.String.Equals(ipSettings.IpAddr, @"198.51.100.0")) || (false == System.String.Equals(ipSettings.NetMask, @"255.255.0.0")) || (ipSettings.DhcpMode) || (false == ipSettings.Gateway.Equals(@"0.0.0.0")))
            {
                ocpConfig.SetFixedMode(@"198.51.100.0", @"255.255.0.0");
            }
        }
    }
}
