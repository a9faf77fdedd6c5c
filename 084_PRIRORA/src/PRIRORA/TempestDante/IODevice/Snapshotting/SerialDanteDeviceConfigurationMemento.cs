/*
 * Extends the Dante device configuration snapshot with a serial connection's address and port.
 * Each is guarded so it is meant to be set once, with null and zero taken as unset. Equality and
 * hashing combine the base snapshot's result with both fields, so two snapshots match only when
 * inherited state, address and port all agree.
 */
using System;

namespace PRIRORA.TempestDante.IODevice.Snapshotting
{
    public class SerialDanteDeviceConfigurationMemento : DanteDeviceConfigurationMemento, IEquatable<SerialDanteDeviceConfigurationMemento>
    {
        public const int CurrentVersion = 1;

        public SerialDanteDeviceConfigurationMemento()
        {
        }

        #region members

        /// <summary>
        /// Connection Address we have connected to, or trying to connect to
        /// </summary>
        public string ConnectionAddress
        {
            get { return m_connectionAddress; }
            set
            {
                // Null counts as unset, so assigning null leaves the address open to a later
                // assignment without tripping the assert.
                PRIRORA.UtilsLib.PriroraAssert.Assert(m_connectionAddress == null, "ConnectionAddress has already been set.");
                m_connectionAddress = value;
            }
        }

        /// <summary>
        /// Port number we have connected on, or trying to connect to
        /// </summary>
        public int ConnectionPort
        {
            get { return m_connectionPort; }
            set
            {
                // Zero counts as unset: setting 0 and then 5 passes, while setting 5 and then 7
                // trips the assert.
                PRIRORA.UtilsLib.PriroraAssert.Assert(m_connectionPort == 0, "ConnectionPort has already been set.");
                m_connectionPort = value;
            }
        }

        #endregion
        #region utils

        public bool Equals(SerialDanteDeviceConfigurationMemento other)
        {
            if (other == null)
            {
                return false;
            }
            // The static string.Equals treats two null addresses as equal.
            if ((base.Equals(other))
                && (string.Equals(ConnectionAddress, other.ConnectionAddress))
                && (ConnectionPort.Equals(other.ConnectionPort))
                )

                return true;
            return false;
        }

        public override bool Equals(object obj)
        {
            SerialDanteDeviceConfigurationMemento other = obj as SerialDanteDeviceConfigurationMemento;
            if (other == null)
            {
                return false;
            }
            return this.Equals(other);
        }

        public override int GetHashCode()
        {
            // A null address contributes 0 to the XOR.
            return base.GetHashCode() ^ (ConnectionAddress?.GetHashCode() ?? 0) ^ ConnectionPort.GetHashCode();
        }
        #endregion

        private string m_connectionAddress;
        private int m_connectionPort;
    }
}
