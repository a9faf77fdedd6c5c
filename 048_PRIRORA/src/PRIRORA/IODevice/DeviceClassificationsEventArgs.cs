using System;
using System.Runtime.Serialization;
using PRIRORA.NetworkTypes.IODevice;

namespace PRIRORA.IODevice
{
	/// <summary>
	///	<para>
    ///  Event arguments carrying a list of device classifications.</para>
	///</summary>
    [DataContract]
    public class DeviceClassificationsEventArgs : EventArgs
	{
        /// <summary>
        /// Device Classifications.
        /// </summary>
        [DataMember]
        private readonly Classification[] m_classifications;

        /// <summary>
        /// Constructor.
        /// </summary>
        public DeviceClassificationsEventArgs( Classification[] classifications )
        {
            // The array reference is stored without a copy, so the caller's later edits are still
            // visible here.
            m_classifications = classifications;
        }

        /// <summary>
		///	Returns a copy of the classifications.
		///	</summary>
        public Classification[] Classifications
        {
            // Clone is a shallow copy: callers can reorder the result freely, but its elements are
            // shared. A null array throws here.
            get { return (Classification[]) m_classifications.Clone(); }
        }
	}
}
