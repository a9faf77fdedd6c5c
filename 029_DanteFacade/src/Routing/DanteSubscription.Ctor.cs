using System;

namespace DanteFacade.Routing
{
    public partial class DanteSubscription
    {
        /// <summary>
        /// A subscription to a channel of a device; null names stand for no subscription.
        /// </summary>
        public unsafe DanteSubscription(String deviceName, String channelName)
        {
            m_deviceName = deviceName;
            m_channelName = channelName;
            if (deviceName != null) m_deviceNameChars = m_marshalContext.marshal_as(deviceName);
            if (channelName != null) m_channelNameChars = m_marshalContext.marshal_as(channelName);
        }
    }
}
