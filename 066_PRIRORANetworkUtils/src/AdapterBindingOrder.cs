/*
 * Reads the operating system's TCP/IP binding order from the registry and moves an adapter's
 * binding to the bottom of that order. GetAdaptersBindingInfo turns the registry's ordered "Bind"
 * list into Info records, where each record's position is its list index.
 * MoveAdapterBindingToBottom runs a helper tool from the application's Utils\Tools folder and
 * blocks until that tool exits.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using PRIRORA.Severity;

namespace PRIRORA.NetworkUtils
{
    public class AdapterBindingOrder
    {
        public AdapterBindingOrder() { }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("AdapterBindingOrder", SourceLevels.Error);
        /// <summary>
        /// Pairs an adapter's GUID string with its zero-based position in the binding list.
        /// </summary>
        public class Info
        {
            int m_order;
            string m_guid;

            public Info() { }
            public int BindingOrder { get { return m_order; } set { m_order = value; } }
            public string GuidStr { get { return m_guid; } set { m_guid = value; } }
        }
        /// <summary>
        /// Keeps a running index so that consecutive ToInfo calls number the entries 0, 1, 2 and so
        /// on in the order they are visited. For example, the entries "\Device\{A}" and
        /// "\Device\{B}" become ({A}, 0) and ({B}, 1).
        /// </summary>
        private sealed class OrderCounter
        {
            public int m_orderInit;
            internal AdapterBindingOrder.Info ToInfo(string adapterInfo)
            {
                return new Info()
                {
                    BindingOrder = m_orderInit++,
                    GuidStr = adapterInfo.Replace(@"\Device\", string.Empty)
                };
            }
        }

        public static List<Info> GetAdaptersBindingInfo()
        {
            List<Info> info = new List<Info>();
            try
            {
                // If the key or its "Bind" multi-string value is missing, the method returns an
                // empty list without raising an error.
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\services\Tcpip\Linkage"))
                {
                    if (key != null)
                    {
                        OrderCounter counter = new OrderCounter();
                        string[] bindInfo = key.GetValue("Bind") as string[];
                        counter.m_orderInit = 0;
                        if (bindInfo != null)
                        {
                            // Select is lazy, so the counter advances only while AddRange
                            // enumerates the array, and that happens in array order.
                            info.AddRange(bindInfo.Select<string, Info>(counter.ToInfo));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // On failure the error is traced and the list is still returned to the caller.
                s_trace.TraceEvent(TraceEventType.Error, 0, "GetAdaptersBindingInfo threw {0}", e);
            }
            return info;
        }

        public static void MoveAdapterBindingToBottom(string adapterName)
        {
            try
            {
                // A null name becomes empty. Quotes are removed and trailing backslashes are
                // trimmed so the name can be wrapped in quotes, because a backslash just before
                // the closing quote would escape it under Windows argument parsing.
                string safeName = (adapterName ?? string.Empty).Replace("\"", string.Empty).TrimEnd('\\');
                Process proc = new Process
                {
                    StartInfo = { FileName = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + @"\Utils\Tools\nvspbind.exe", Arguments = @"/-- """ + safeName + @""" ms_tcpip", UseShellExecute = true, WindowStyle = ProcessWindowStyle.Hidden, RedirectStandardOutput = false, RedirectStandardError = false }
                };
                proc.Start();
                // Polls once a second with no timeout, so the caller is blocked for as long as the
                // tool runs.
                while (!proc.HasExited)
                {
                    System.Threading.Thread.Sleep(1000);
                }
                proc.Close();
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "MoveAdapterBindingToBottom threw {0}", e);
            }
         }
    }
}
