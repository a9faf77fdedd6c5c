/*
 * Holds a subscription target as a channel name and a device name, and exposes each one both as a
 * managed string and as a native char pointer. RxChannel.SetSubscription hands the char pointers
 * to the native subscribe call.
 */
using System;
using System.Linq;
using System.Text;

using msclr.interop;



namespace DanteFacade.Routing
{
    public partial class DanteSubscription
    {
        marshal_context m_marshalContext = new marshal_context();
        String m_deviceName;

        unsafe SByte* m_deviceNameChars = null;

        String m_channelName;
        unsafe SByte* m_channelNameChars = null;

        public String DeviceName
        {
            get
            {
                return m_deviceName;
            }
        }

        public unsafe SByte* DeviceNameChars
        {
            get
            {
                return m_deviceNameChars;
            }
        }

        public String ChannelName
        {
            get
            {
                return m_channelName;
            }
        }

        public unsafe SByte* ChannelNameChars
        {
            get
            {
                return m_channelNameChars;
            }
        }

        public override String ToString()
        {
            StringBuilder sb = new StringBuilder();
            // A null name is printed as "none", so the blank subscription renders as none@none.
            String deviceName = (null != m_deviceName) ? m_deviceName : "none";
            String channelName = (null != m_channelName) ? m_channelName : "none";

            return sb.Append(channelName).Append("@").Append(deviceName).ToString();
        }

        /// <summary>
        /// A single shared instance with both names null, and it is used for every caller that
        /// needs an empty subscription.
        /// </summary>
        public static DanteSubscription Blank = new DanteSubscription(null, null);
    }
}
