/*
 * Persists one network connection name to an XML file in the configuration directory and caches
 * the last name loaded or saved. The cache lets SaveConnectionName skip writing a name it already
 * holds. SavedAdapterName stays empty until LoadConnectionName or a save succeeds.
 */
using PRIRORA.NetworkUtils.Platform;
using System;
using System.IO;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkUtils
{
    public class SavedSolsaAdapter
    {
        /// <summary>
        /// SaveConnectionName always writes GuidStr as the empty GUID's string.
        /// </summary>
        public class ConnectionInfoMemento : FileSerializableObject<ConnectionInfoMemento>
        {
            public ConnectionInfoMemento() { }
            public string ConnectionName { get; set; }
            public string GuidStr { get; set; }
        }
        private readonly SeverityTraceSource m_tsTrace;
        private const string s_strNodeName = @"Northwind Saved NIC Name Data";
        private readonly string m_strFileName = Path.Combine(SystemFilePaths.ConfigFileDir, @"SavedSolsaAdapter.xml");
        /// <summary>
        /// Reset to empty after a failed save, so the next save of the same name tries to write
        /// again.
        /// </summary>
        private string m_lastSavedConnectionName = @"";


        public SavedSolsaAdapter(SeverityTraceSource trace)
        {
            m_tsTrace = trace;
        }

        
        public string SavedAdapterName { get { return m_lastSavedConnectionName; } }

        /// <summary>
        /// Returns false when the file is missing or cannot be read, and the cached name is left
        /// unchanged in that case.
        /// </summary>
        public bool LoadConnectionName()
        {
            return null != LoadConnectionNameMemento();
        }

        public void SaveConnectionName(string connectionName)
        {
            // A blank name, or one equal to the cache, writes nothing. For example, saving
            // "Ethernet 2" twice writes the file once.
            if (false == m_lastSavedConnectionName.Equals(connectionName) && false==string.IsNullOrWhiteSpace(connectionName))
            {
                ConnectionInfoMemento saved = new ConnectionInfoMemento 
                {
                    ConnectionName = connectionName,
                    GuidStr = System.Guid.Empty.ToString()
                };
                SaveConnectionNameMemento(saved);
                m_tsTrace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Saved LAN adapter \"{0}\" for use next startup", saved.ConnectionName);
            }
        }

        private ConnectionInfoMemento LoadConnectionNameMemento()
        {
            try
            {
                ConnectionInfoMemento val = null;
                if (File.Exists(m_strFileName))
                {
                    val = FileSerializableObject<ConnectionInfoMemento>.DeserializeViaXmlSerializer(m_strFileName);
                    m_lastSavedConnectionName = val.ConnectionName;
                }
                else
                {
                    m_tsTrace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, string.Format(@"{0}: the file path ""{1}"" was not found", "ConnectionNameMemento", m_strFileName));
                }
                return val;
            }
            catch (Exception e)
            {
                m_tsTrace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, @"ConnectionNameMemento: failed to load from file {0}", e);
                return null;
            }
        }

        private void SaveConnectionNameMemento(ConnectionInfoMemento memento)
        {
            try
            {
                FileSerializableObject<ConnectionInfoMemento>.SerializeViaXmlSerializer(memento, m_strFileName);
                // The cache changes only after the write succeeds.
                m_lastSavedConnectionName = memento.ConnectionName;
            }
            catch (Exception e)
            {
                m_tsTrace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, @"SaveConnectionNameMemento: failed to save {0}", e);
                m_lastSavedConnectionName = "";
            }
        }
    }
}
